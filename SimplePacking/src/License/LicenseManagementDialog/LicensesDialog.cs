/*
 * Lists the provider's licences and lets a licence code be added, sending every provider call
 * through Run. Run does the action and then fills the list again, and any exception from either
 * step is shown in a message box with the form's title. The Add button is enabled only while the
 * code box reports a valid code.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace SimplePacking.License.LicenseManagementDialog
{
    /// <summary>
    /// The licences the provider lists, and a licence code to add; what the provider refuses is
    /// shown as it says it.
    /// </summary>
    internal class LicensesDialog : Form
    {
        private readonly ILicenseProvider m_provider;
        private readonly ListBox m_licenses = new ListBox { Left = 12, Top = 12, Width = 400, Height = 150 };
        private readonly CodeTextBox m_code = new CodeTextBox { Left = 12, Top = 172, Width = 300 };
        private readonly Button m_add = new Button { Text = "Добавить", Left = 322, Top = 170, Width = 90, Enabled = false };

        public LicensesDialog(ILicenseProvider provider)
        {
            m_provider = provider;
            Text = "Лицензии";
            ClientSize = new System.Drawing.Size(424, 206);
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { m_licenses, m_code, m_add });
            // Re-checked on each property change of the code box, so the button follows what is
            // typed.
            m_code.PropertyChanged += (sender, e) => m_add.Enabled = m_code.CodeValid;
            // The new licence carries only the typed code; after a successful Add, Run lists the
            // licences again, so the new one appears.
            m_add.Click += (sender, e) => Run(() => m_provider.Add(new global::Common.License { LicenseCode = m_code.Text }));
            // An empty action makes Run just fill the list when the form is first shown, with a
            // failure reported the same way as for Add.
            Shown += (sender, e) => Run(() => { });
        }

        /// <summary>
        /// Runs the action, then lists the licences again.
        /// </summary>
        private void Run(Action action)
        {
            try
            {
                action();
                // Each entry shows the licence code, the request code and the binds left,
                // separated by two spaces.
                m_licenses.DataSource = m_provider.Select(license => string.Format("{0}  {1}  осталось привязок: {2}", license.LicenseCode, license.RequestCode, license.BindsLeft)).ToList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
