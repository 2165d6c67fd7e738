/*
 * Saves the licence server login and password to the user settings when the dialog closes with OK,
 * encrypting the password first. After saving, it sets the static Cred from what was just saved.
 * If saving throws, it shows the error and keeps the dialog open.
 */
using System;
using System.Windows.Forms;
using SimplePacking.License.LicenseManagementDialog;
using SimplePacking.Properties;

namespace SimplePacking.License
{
    /// <summary>
    /// Licence server login and password, kept in the user settings (the password encrypted).
    /// </summary>
    public class SettingsDialog : RemoteLoginPassDlg
    {
        public SettingsDialog()
        {
            Text = "Настройки лицензирования";
            m_login.Text = Settings.Default.Login;
        }

        public static Creds? Cred { get; set; }

        /// <summary>
        /// The saved login; an empty login when none is saved.
        /// </summary>
        public static Creds? GetCreds()
        {
            // Returns the password as stored, still encrypted. This method never returns null
            // despite its nullable type.
            return new Creds { Login = Settings.Default.Login ?? string.Empty, Password = Settings.Default.Password };
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult != DialogResult.OK)
                return;
            try
            {
                Settings.Default.Password = Password.Encrypt();
                Settings.Default.Login = Login;
                Settings.Default.Save();
                // Read back from the saved settings, so Cred holds the encrypted password.
                Cred = GetCreds();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Keeps the dialog open and clears the OK result, so the user can correct the
                // input and try again.
                e.Cancel = true;
                DialogResult = DialogResult.None;
            }
        }
    }
}
