/*
 * Modal message with a text label above a row of buttons. A yes button is always present, and a no
 * button is added only when the buttons value has the NO bit set. Each button stores its constant
 * in DialogResult and closes the dialog. The dialog sizes itself around the layout's preferred
 * size, and focus goes to the button row once the dialog is loaded.
 */
using Intermec.Printer;
using Intermec.Printer.UI;

namespace GuiLib
{
    public class MessageBox : Dialog
    {
        /// <summary>
        /// YES and OK are both 0, so a result of 0 does not tell them apart. NO also serves as the
        /// flag bit tested in the constructor.
        /// </summary>
        public const int YES = 0;
        public const int NO = 2;

        public const int OK = 0;

        private readonly Button m_buttonNo;
        private readonly Button m_buttonYes;

        private readonly Label m_labelText;

        private readonly HBoxLayout m_hBoxLayout;

        public MessageBox(string text)
            : this(text, NO)
        {
        }

        public MessageBox(string text, int buttons)
        {
            var vBoxLayout = new VBoxLayout();

            m_hBoxLayout = new HBoxLayout();
            m_labelText = new Label();

            m_labelText.SuspendLayout();
            m_labelText.Text = text;
            m_labelText.ResumeLayout();

            m_buttonYes = new Button();
            m_buttonYes.Text = "ДА";

            m_buttonYes.Click += (sender, args) =>
            {
                DialogResult = YES;
                Application2.ExitDialog();
            };

            m_hBoxLayout.Controls.Add(m_buttonYes);

            // Bit test: a value of 2 or 3 shows both buttons, while OK (0) shows only the yes
            // button.
            if ((buttons & NO) == NO)
            {
                m_buttonNo = new Button();
                m_buttonNo.Text = "НЕТ";
                m_buttonNo.Click += (sender, args) =>
                {
                    DialogResult = NO;
                    Application2.ExitDialog();
                };
                m_hBoxLayout.Controls.Add(m_buttonNo);
            }

            vBoxLayout.Controls.Add(m_labelText);
            vBoxLayout.Controls.Add(m_hBoxLayout);

            vBoxLayout.Location = new Point(Application2.Theme.Margin, Application2.Theme.Margin);
            vBoxLayout.Size = vBoxLayout.PreferredSize();

            Controls.Add(vBoxLayout);

            // The dialog takes the layout's preferred size and one margin on each side, as the
            // layout is offset by one margin.
            Size = new Size(vBoxLayout.Size.Width + Application2.Theme.Margin * 2, vBoxLayout.Size.Height + Application2.Theme.Margin * 2);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            SelectControl(m_hBoxLayout);
        }
    }
}
