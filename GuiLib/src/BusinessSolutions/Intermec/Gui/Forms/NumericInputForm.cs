using System.Globalization;

namespace BusinessSolutions.Intermec.Gui.Forms
{
    /// <summary>
    /// Number entry on GuiLib's InputNumberForm.
    /// </summary>
    public static class NumericInputForm
    {
        /// <summary>
        /// The number format of the entry ("." as the separator).
        /// </summary>
        public static NumberFormatInfo FormatInfo
        {
            get { return GuiLib.InputNumberForm.NumberFormatInfo; }
        }

        /// <summary>
        /// The number entered, or value when the entry is cancelled.
        /// </summary>
        public static decimal GetDecimal(ICanvasProvider owner, string caption, decimal value)
        {
            using (var form = new GuiLib.InputNumberForm(value))
            {
                form.Caption = caption;
                Form.ShownCount++;
                GuiLib.Application2.ExecForm(form);
                return form.Result == GuiLib.InputNumberForm.OK ? form.Value : value;
            }
        }
    }
}
