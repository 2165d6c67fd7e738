/*
 * The constructor places its own controls: a framed one-line label for the text and a 4x4 button
 * grid. BuildLayout is not overridden, so the base form adds no grid. Each character, whether from
 * a grid button or from the keypad, goes through Type, which appends it only if the new text still
 * passes IsAddressStart; the C button removes the last character. Enter closes the form only on
 * four non-empty groups and sets m_entered. GetIPAddress runs the form modally and reads the text
 * afterwards.
 */
using System;
using System.Linq;
using BusinessSolutions.Intermec.Gui.Events;

namespace BusinessSolutions.Intermec.Gui.Forms
{
    /// <summary>
    /// IPv4 address entry, laid out as GuiLib's InputNumberForm: the text over a 4x4 grid of keys
    /// (digits, ".", C and Ok); the keypad's digits and "." type too. Only a text that stays a
    /// valid start of an address is kept, and Ok takes only a whole address.
    /// </summary>
    public class IPAddressInputForm : Form
    {
        private readonly GuiLib.Label m_text = new GuiLib.Label();
        private bool m_entered;

        private IPAddressInputForm(string caption, string value)
        {
            Caption = caption;
            int margin = GuiLib.Application2.Theme.Margin;
            int lineHeight = GuiLib.Application2.MeasureString("X", true).Height;

            var frame = new GuiLib.Frame();
            frame.Location = new global::Intermec.Printer.Point(margin, ClientRect.Y + margin);
            frame.Size = new global::Intermec.Printer.Size(ClientRect.Width - margin * 2, lineHeight + 2);
            m_text.Location = new global::Intermec.Printer.Point(1, 1);
            m_text.Size = new global::Intermec.Printer.Size(frame.Size.Width - 2, lineHeight);
            frame.Controls.Add(m_text);
            // An initial value that is not a valid start, for example "1.2.3.4.5" with its five
            // groups, is replaced by empty text.
            m_text.Text = IsAddressStart(value ?? string.Empty) ? value : string.Empty;

            var grid = new GuiLib.GridLayout(4, 4);
            grid.SuspendLayout();
            // Button i goes to column i % 4 and row i / 4, giving the rows "789C", "456." and
            // "1230". Row 3 is left for Ok, which spans all four columns.
            string keys = "789C456.1230";
            for (int i = 0; i < keys.Length; i++)
            {
                var key = new GuiLib.Button { Text = keys[i].ToString(), TextAlignment = GuiLib.Button.ButtonTextAlignment.Center };
                key.Click += OnKey_Click;
                grid.AddControl(key, i % 4, i / 4);
            }
            var ok = new GuiLib.Button { Text = "Ok", TextAlignment = GuiLib.Button.ButtonTextAlignment.Center };
            ok.Click += (sender, args) => Enter();
            grid.AddControl(ok, 0, 3, 4, 1);
            int top = frame.Location.Y + frame.Size.Height + margin;
            grid.Location = new global::Intermec.Printer.Point(margin, top);
            // The grid takes the height from below the frame down to the bottom of the client
            // area, less one margin.
            grid.Size = new global::Intermec.Printer.Size(ClientRect.Width - margin * 2, ClientRect.Y + ClientRect.Height - top - margin);
            grid.ResumeLayout();

            Controls.Add(frame);
            Controls.Add(grid);
            SelectControl(grid);
        }

        /// <summary>
        /// The address entered, or value when the entry is cancelled.
        /// </summary>
        public static string GetIPAddress(Form owner, string caption, string value)
        {
            using (var form = new IPAddressInputForm(caption, value))
            {
                Application.ExecLoop(form);
                // Only Enter sets m_entered, so leaving the form by the back key returns the value
                // passed in, unchanged.
                return form.m_entered ? form.m_text.Text : value;
            }
        }

        protected override bool OnInputEvent(InputEvent evt)
        {
            var keyEvent = evt as KeyEvent;
            char key = keyEvent == null ? '\0' : (char)keyEvent.Key;
            // Only presses of digits and "." are typed here. Releases and all other keys go to the
            // base handling.
            if (keyEvent != null && !(keyEvent is KeyUpEvent) && (char.IsDigit(key) || key == '.'))
            {
                Type(key);
                return true;
            }
            return base.OnInputEvent(evt);
        }

        private void OnKey_Click(object sender, EventArgs args)
        {
            string key = ((GuiLib.Button)sender).Text;
            if (key == "C")
            {
                // Pressing C on empty text does nothing.
                if (m_text.Text.Length > 0)
                    m_text.Text = m_text.Text.Remove(m_text.Text.Length - 1);
                return;
            }
            Type(key[0]);
        }

        private void Type(char key)
        {
            // Examples: "192.16" plus "8" gives "192.168" and is kept; "25" plus "6" gives "256",
            // which exceeds 255 and is refused; "1." plus "." gives "1..", which has an empty
            // inner group and is refused.
            if (IsAddressStart(m_text.Text + key))
                m_text.Text += key;
        }

        private void Enter()
        {
            var parts = m_text.Text.Split('.');
            if (parts.Length != 4 || parts.Any(x => x.Length == 0))
                return;
            m_entered = true;
            Close();
        }

        /// <summary>
        /// Up to four groups of up to three digits, each at most 255, e.g. "192.168.", but not
        /// "1..2" or "256".
        /// </summary>
        private static bool IsAddressStart(string text)
        {
            var parts = text.Split('.');
            // "192.168." splits into "192", "168" and "", and the empty last group is the one
            // still being typed.
            if (parts.Length > 4 || parts.Any(x => x.Length > 3 || !x.All(char.IsDigit)))
                return false;
            // Only the last group may be empty, so "1..2" and ".1" fail here.
            if (parts.Take(parts.Length - 1).Any(x => x.Length == 0))
                return false;
            // Each group has at most three digits here, so it fits int.Parse. Leading zeros pass,
            // for example "010" reads as 10.
            return parts.All(x => x.Length == 0 || int.Parse(x) <= 255);
        }
    }
}
