// Stands in for DevExpress WinForms: DevExpress.Data.Mask.NumericMaskManager, the numeric input mask of a TextEdit.
namespace DevExpress.Data.Mask
{
    /// <summary>
    /// Numeric mask. The one mask the designer sets is "d" (whole numbers), so a key is let through
    /// when it is a digit, a control key, or a minus sign typed at the start of a text that has none.
    /// </summary>
    public class NumericMaskManager
    {
        internal static bool Accepts(char key, string text, int caret)
            => char.IsDigit(key) || char.IsControl(key) || (key == '-' && caret == 0 && !text.StartsWith("-"));
    }
}
