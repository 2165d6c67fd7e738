/*
 * A fixed-size dialog that asks for the licence server login and password. Its OK and Cancel
 * buttons close it with their DialogResult, and the caller reads the entered text through Login
 * and Password.
 */
using System.Windows.Forms;

namespace SimplePacking.License
{
    /// <summary>
    /// Asks for the licence server login when none is saved (used for this session only).
    /// </summary>
    public class RemoteLoginPassDlg : Form
    {
        /// <summary>
        /// Protected so a derived dialog can reach the login box.
        /// </summary>
        protected readonly TextBox m_login = new TextBox { Left = 100, Top = 12, Width = 200 };
        private readonly TextBox m_password = new TextBox { Left = 100, Top = 42, Width = 200, UseSystemPasswordChar = true };

        public RemoteLoginPassDlg()
        {
            Text = "Вход на сервер лицензий";
            ClientSize = new System.Drawing.Size(320, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // Setting DialogResult on the buttons makes a click close the dialog with that result,
            // without a handler.
            var ok = new Button { Text = "OK", Left = 144, Top = 76, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Отмена", Left = 226, Top = 76, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new System.Windows.Forms.Label { Text = "Логин", Left = 12, Top = 15 }, m_login,
                                              new System.Windows.Forms.Label { Text = "Пароль", Left = 12, Top = 45 }, m_password, ok, cancel });
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Login => m_login.Text;

        public string Password => m_password.Text;
    }
}
