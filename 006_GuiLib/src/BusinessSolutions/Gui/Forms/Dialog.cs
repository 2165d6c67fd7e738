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
            bool twoChoices = buttons == DialogButtons.OkCancel || buttons == DialogButtons.YesNo;
            using (var messageBox = new GuiLib.MessageBox(text, twoChoices ? GuiLib.MessageBox.NO : 0))
            {
                GuiLib.Application2.ExecDialog(messageBox);
                if (buttons == DialogButtons.YesNo)
                    return messageBox.DialogResult == GuiLib.MessageBox.NO ? DialogResult.No : DialogResult.Yes;
                return messageBox.DialogResult == GuiLib.MessageBox.NO ? DialogResult.Cancel : DialogResult.Ok;
            }
        }
    }
}
