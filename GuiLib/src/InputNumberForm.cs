/*
 * Shows a text line above a 4x4 button grid. Hardware keys in ProcessKeyDown and button clicks
 * both send the next candidate text to Validate, which alone writes an accepted value into m_text.
 * C and the tab key remove the last character. Ok, or tab on non-PM devices, sets Result and calls
 * Application2.ExitForm. Value parses whatever text is shown at the moment it is read.
 */
using System.Globalization;
using static Intermec.Printer.UI.Keypad;

namespace GuiLib
{
    /// <summary>
    /// Modal number entry. Each key press builds a candidate text, and the candidate is kept only
    /// if it parses, fits the decimal-place count and can still reach the min/max range. Result is
    /// CANCEL unless Ok is pressed on a value within that range.
    /// </summary>
    public class InputNumberForm : Form
    {
        /// <summary>
        /// Values of Result. It starts as CANCEL and only OnButtonOk_Click sets OK.
        /// </summary>
        public const int OK = 0;
        public const int CANCEL = 1;

        /// <summary>
        /// Uses "." as the separator for the default text and for every parse, so the "." button
        /// matches the parser whatever the current culture is.
        /// </summary>
        public new static readonly NumberFormatInfo NumberFormatInfo = new NumberFormatInfo {NumberDecimalSeparator = "."};
        private readonly Frame m_labelFrame = new Frame();
        private readonly Label m_text = new Label { Text = string.Empty };
        private readonly decimal m_minValue;
        private readonly decimal m_maxValue;
        private readonly decimal m_defaultValue;
        private readonly int m_decimalCount;
        private readonly Button m_b0 = new Button { Text = "0", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b1 = new Button { Text = "1", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b2 = new Button { Text = "2", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b3 = new Button { Text = "3", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b4 = new Button { Text = "4", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b5 = new Button { Text = "5", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b6 = new Button { Text = "6", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b7 = new Button { Text = "7", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b8 = new Button { Text = "8", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_b9 = new Button { Text = "9", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_bC = new Button { Text = "C", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_bMinus = new Button { Text = "-", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_bDot = new Button { Text = ".", TextAlignment = Button.ButtonTextAlignment.Center };
        private readonly Button m_bOk = new Button { Text = "Ok", TextAlignment = Button.ButtonTextAlignment.Center };

        /// <summary>
        /// The shorter constructors use 3 decimal places and the full decimal range.
        /// </summary>
        public InputNumberForm()
            : this (0, 3, decimal.MinValue, decimal.MaxValue)
        {
        }

        public InputNumberForm (decimal defaulValue)
            : this (defaulValue, 3, decimal.MinValue, decimal.MaxValue)
        {
        }

        public InputNumberForm (decimal defaulValue, int decimalCount)
            : this (defaulValue, decimalCount, decimal.MinValue, decimal.MaxValue)
        {
        }

        public InputNumberForm (decimal defaultValue, int decimalCount, decimal minValue, decimal maxValue)
        {
            Result = CANCEL;
            // Math.Round on a decimal also throws for more than 28 places.
            if (decimalCount < 0)
            {
                throw new System.ArgumentException ("decimalCount can't be < 0!");
            }

            m_decimalCount = decimalCount;
            // The default is rounded to the allowed places, so 1.23456 with 3 places shows as
            // "1.235". Digits are appended to this text.
            m_defaultValue = System.Math.Round (defaultValue, decimalCount);
            m_minValue = minValue;
            m_maxValue = maxValue;

            Intermec.Printer.Size realCharSize = Application2.MeasureString ("X", true);
            int height = realCharSize.Height;
            // The frame is one character line high plus 2. The label is set 1 pixel in on each
            // side.
            m_labelFrame.Size = new Intermec.Printer.Size (ClientRect.Width - Application2.Theme.Margin * 2, height + 2);
            m_labelFrame.Location = new Intermec.Printer.Point (ClientRect.TopLeft.X + Application2.Theme.Margin, ClientRect.TopLeft.Y + Application2.Theme.Margin);
            m_labelFrame.SuspendLayout();
            m_text.Location = new Intermec.Printer.Point (1, 1);
            m_text.Size = new Intermec.Printer.Size (m_labelFrame.Size.Width  - 2, 
                                                            m_labelFrame.Size.Height - 2);

            m_text.Text = m_defaultValue.ToString(NumberFormatInfo);
            m_labelFrame.Controls.Add (m_text);
            m_labelFrame.ResumeLayout();
            Log.Print ("InputNumberForm.ctor: m_text w {0}, h {1}; m_labelFrame w {2}, h {3}", 
                        m_text.Size.Width, m_text.Size.Height, 
                        m_labelFrame.Size.Width, m_labelFrame.Size.Height);
            var grid = new GridLayout(4, 4);
            // This splits the height left below the text into four rows. Height 200, text height
            // 20 and margin 5 give (200 - 20 - 15) / 4 = 41.
            int gridBtnSize = (ClientRect.Height - m_text.PreferredSize().Height - Application2.Theme.Margin*3) / 4;
            var smallSize = new Intermec.Printer.Size((int) (ClientRect.Width*0.9/4) - Application2.Theme.Padding*4,
                                                      gridBtnSize);
            var bigSize = new Intermec.Printer.Size(smallSize.Width*2, gridBtnSize);
            // GridLayout's layout pass sets each control's size from its cell, so these sizes hold
            // only until that pass runs.
            m_bDot.Size = m_b1.Size = m_b2.Size = m_b3.Size = m_bMinus.Size = m_b4.Size = m_b5.Size =
                                                                              m_b6.Size = m_bC.Size = m_b7.Size =
                                                                                                      m_b8.Size =
                                                                                                      m_b9.Size =
                                                                                                      smallSize;
            m_b0.Size = m_bOk.Size = bigSize;
            grid.SuspendLayout();
            grid.AddControl(m_b7, 0, 0);
            grid.AddControl(m_b8, 1, 0);
            grid.AddControl(m_b9, 2, 0);
            grid.AddControl(m_bC, 3, 0);

            grid.AddControl(m_b4, 0, 1);
            grid.AddControl(m_b5, 1, 1);
            grid.AddControl(m_b6, 2, 1);
            grid.AddControl(m_bMinus, 3, 1);

            grid.AddControl(m_b1, 0, 2);
            grid.AddControl(m_b2, 1, 2);
            grid.AddControl(m_b3, 2, 2);
            grid.AddControl(m_bDot, 3, 2);

            // 0 and Ok each span two columns of the bottom row, so all 16 cells are in use and
            // each cell is a quarter of the grid.
            grid.AddControl(m_b0, 0, 3, 2, 1);
            grid.AddControl(m_bOk, 2, 3, 2, 1);
            // The grid takes 90% of the client width and the height left under the text frame
            // after three margins.
            grid.Size = new Intermec.Printer.Size((int) (ClientRect.Width*0.9),
                                                  ClientRect.Height - m_labelFrame.Size.Height - Application2.Theme.Margin*3);
            grid.Location = new Intermec.Printer.Point(Application2.Theme.Margin, 
                                                        m_labelFrame.Location.Y + m_labelFrame.Size.Height + Application2.Theme.Margin);
            grid.ResumeLayout();

            Controls.Add(m_labelFrame);
            Controls.Add(grid);
            // The digit, minus and dot buttons share one handler, which appends the button's own
            // text.
            m_b0.Click += OnButton_Click;
            m_b1.Click += OnButton_Click;
            m_b2.Click += OnButton_Click;
            m_b3.Click += OnButton_Click;
            m_b4.Click += OnButton_Click;
            m_b5.Click += OnButton_Click;
            m_b6.Click += OnButton_Click;
            m_b7.Click += OnButton_Click;
            m_b8.Click += OnButton_Click;
            m_b9.Click += OnButton_Click;
            m_bMinus.Click += OnButton_Click;
            m_bDot.Click += OnButton_Click;
            m_bC.Click += OnButtonC_Click;
            m_bOk.Click += OnButtonOk_Click;
        }

        public int Result { get; private set; } 

        public decimal MinValue 
        {
            get { return m_minValue; }
        }

        public decimal MaxValue
        {
            get { return m_maxValue; }
        }

        public decimal Value 
        {
            get
            {
                decimal value;
                // When parsing fails, for example on "" or a lone "-", value is left at 0 and 0 is
                // returned.
                decimal.TryParse(m_text.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo, out value);
                return value;
            }
            
        }

        protected override void ProcessKeyDown (KeyEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                // PM series devices use tab as backspace, and other devices use it to cancel.
                if (Application2.IsPMSeries)
                {
                    int len = m_text.Text.Length;
                    if (len > 0)
                    {
                        m_text.Text = m_text.Text.Remove(len - 1);
                    }
                }
                else
                {
                    Result = CANCEL;
                    Application2.ExitForm();
                }
            }
            else if ('0' <= e.KeyChar && e.KeyChar <= '9')
            {
                // The digit is an int, so string concatenation appends it. Pressing '7' after "1"
                // gives "17".
                Validate(m_text.Text + (e.KeyChar - '0'));
            }
            else if (e.KeyChar == '=')
            {
                // '=' acts as minus. It only takes effect on empty text, because "5-" fails to
                // parse with a leading-sign-only style.
                Validate(m_text.Text + "-");
            }
        }

        private void OnButtonOk_Click (object sender, System.EventArgs args)
        {
            // Ok is taken only for a number within min and max; the text may be short of the
            // minimum, a lone "-" or an out-of-range default until then.
            decimal value;
            if (!decimal.TryParse(m_text.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo, out value) ||
                value < m_minValue || value > m_maxValue)
            {
                return;
            }
            Result = OK;
            Application2.ExitForm();
        }

        private void OnButtonC_Click (object sender, System.EventArgs args)
        {
            // The text can end up as a lone "-" or "1.". Ok parses "1." as 1 and refuses "-".
            var len = m_text.Text.Length;
            if (len > 0)
            {
                m_text.Text = m_text.Text.Remove (len - 1);
            }

            Log.Print("InputNumberForm.OnButtonC_Click text: \"{0}\"", m_text.Text);
        }

        private void Validate(string newText)
        {
            // A lone minus cannot be parsed, so it is handled here and kept only when negative
            // values are allowed.
            if (newText == "-")
            {
                if (m_minValue < 0)
                {
                    m_text.Text = newText;
                }
                    return;
            }
            // With 2 places, "3.14" passes and "3.141" is refused. A second dot, as in "1.2.",
            // fails to parse below.
            int index = newText.IndexOf('.');
            if (index != -1)
            {
                var realCount = newText.Substring(index + 1).Length;
                if (realCount > m_decimalCount)
                {
                    return;
                }
            }

            decimal value;
            // An intermediate text is refused only once no further key can bring it into range:
            // typing moves a positive number away from zero, so only above max is final, and a
            // negative one only below min. With min 10, typing "1" toward "15" is kept; Ok checks
            // the whole range.
            if (decimal.TryParse(newText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo, out value) &&
                (newText.StartsWith("-") ? m_minValue <= value : value <= m_maxValue))
            {
                m_text.Text = newText;
            }
        }
        private void OnButton_Click(object sender, System.EventArgs args)
        {
            // The sender is always one of the buttons wired to this handler in the constructor.
            var newText = m_text.Text + ((Button)sender).Text;
            Validate(newText);
        }
    }
}
