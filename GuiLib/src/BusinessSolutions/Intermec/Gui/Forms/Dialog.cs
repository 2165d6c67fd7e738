using System.Collections.Generic;

namespace BusinessSolutions.Intermec.Gui.Forms
{
    public enum DialogButtons
    {
        Ok,
        OkCancel,
        OKCancel = OkCancel,
        YesNo,
        Continue,
    }

    public enum DialogResult
    {
        Ok,
        OK = Ok,
        Cancel,
        Yes,
        No,
    }

    /// <summary>
    /// Message dialogs shown with GuiLib's MessageBox: its first button ("ДА") answers Ok or Yes,
    /// its second ("НЕТ", shown for two-choice buttons) Cancel or No.
    /// </summary>
    public static class Dialog
    {
        public static DialogResult ShowDialog(ICanvasProvider owner, string text, DialogButtons buttons = DialogButtons.Ok)
        {
            Form.ShownCount++;
            bool twoChoices = buttons == DialogButtons.OkCancel || buttons == DialogButtons.YesNo;
            using (var messageBox = new GuiLib.MessageBox(Wrap(text), twoChoices ? GuiLib.MessageBox.NO : 0))
            {
                GuiLib.Application2.ExecDialog(messageBox);
                if (buttons == DialogButtons.YesNo)
                    return messageBox.DialogResult == GuiLib.MessageBox.NO ? DialogResult.No : DialogResult.Yes;
                return messageBox.DialogResult == GuiLib.MessageBox.NO ? DialogResult.Cancel : DialogResult.Ok;
            }
        }

        /// <summary>
        /// Breaks lines wider than the display between words, so the message and its buttons stay on it.
        /// </summary>
        private static string Wrap(string text)
        {
            int width = GuiLib.Application2.Canvas.Width - GuiLib.Application2.Theme.Margin * 4;
            var lines = new List<string>();
            foreach (var line in (text ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
            {
                string current = null;
                foreach (var word in line.Split(' '))
                {
                    string longer = current == null ? word : current + " " + word;
                    if (current != null && GuiLib.Application2.MeasureString(longer, false).Width > width)
                    {
                        lines.Add(current);
                        longer = word;
                    }
                    current = longer;
                }
                lines.Add(current);
            }
            return string.Join("\r\n", lines);
        }
    }
}
