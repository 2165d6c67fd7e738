// Stands in for DevExpress WinForms: DevExpress.Utils (a three-state flag, the display format of grid columns).
namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    public enum FormatType { None, DateTime }

    /// <summary>How a grid column turns its values into text: FormatString is a .NET format string.</summary>
    public class FormatInfo
    {
        public string FormatString { get; set; } = string.Empty;

        public FormatType FormatType { get; set; }
    }
}
