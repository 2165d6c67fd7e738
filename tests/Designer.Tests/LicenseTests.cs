using System;
using System.Linq;
using System.Windows.Forms;
using SimplePacking;
using SimplePacking.Exceptions;
using SimplePacking.License;
using SimplePacking.Properties;
using Xunit;
using RefusingLicenseServer = LicenseServer.RefusingLicenseServer;

namespace Designer.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// The provider the setting names (the licence server's client) asks for a login over the
        /// main window, then the server (the stand-in, which knows no account); the list and the
        /// added licence fail with the provider's messages and the server's answer.
        /// </summary>
        [Fact]
        public void Provider_TheSettingNames_ShowsTheServersRefusals()
        {
            using (var server = new RefusingLicenseServer(Ui.FreePort()))
            using (new Ui(dialog =>
            {
                if (!(dialog is RemoteLoginPassDlg))
                    return false;
                var boxes = dialog.Controls.OfType<TextBox>().ToList();
                boxes[0].Text = "bob";
                boxes[1].Text = "secret";
                ((Button)dialog.AcceptButton).PerformClick();
                return true;
            }))
            using (var form = new Form())
            {
                server.Start();
                Settings.Default.LicenseServer = server.Url;
                try
                {
                    form.Show();
                    var provider = new LicenseProvider();
                    provider.SetParentForm(form);

                    var list = Assert.Throws<LicenseException>(() => provider.ToList());
                    Assert.StartsWith(Resources.RemoteLicenseProvider_CantLoadData, list.Message);
                    Assert.EndsWith("Учётная запись \"bob\" не найдена", list.Message);
                    var add = Assert.Throws<LicenseException>(() => provider.Add(new Common.License { LicenseCode = "22222-33333-44444-55555-66666" }));
                    Assert.StartsWith(Resources.RemoteLicenseProvider_CantBind, add.Message);
                }
                finally
                {
                    Settings.Default.LicenseServer = "";
                }
            }
        }

        /// <summary>
        /// The password can't be saved (Crypto's key is a placeholder): the error shows and the dialog stays; Отмена
        /// then closes it without saving.
        /// </summary>
        [Fact]
        public void SettingsDialog_CancelClosesItAfterAFailedSave()
        {
            var login = Settings.Default.Login;
            var stayed = false;
            using (var ui = new Ui(dialog =>
            {
                if (!(dialog is SettingsDialog))
                    return false;
                dialog.Controls.OfType<TextBox>().First().Text = "bob";
                dialog.Controls.OfType<TextBox>().Last().Text = "secret";
                // clicked after this answer, so that the error's message box is answered too
                dialog.BeginInvoke(new Action(() =>
                {
                    ((Button)dialog.AcceptButton).PerformClick();
                    stayed = dialog.Visible;
                    ((Button)dialog.CancelButton).PerformClick();
                }));
                return true;
            }))
            using (var settings = new SettingsDialog())
            {
                Assert.Equal(DialogResult.Cancel, settings.ShowDialog());
                Assert.True(stayed);
                Assert.Single(ui.Messages);
                Assert.Equal(login, Settings.Default.Login);
            }
        }
    }
}
