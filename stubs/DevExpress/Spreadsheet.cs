// Stands in for DevExpress WinForms: the DevExpress.Spreadsheet namespaces, which the designer imports but uses nothing from.
namespace DevExpress.Spreadsheet
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.Spreadsheet.Charts
{
    internal static class NamespaceMarker { }
}
