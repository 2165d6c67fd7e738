// Stands in for the Intermec printer SDK (a device): the namespace Intermec.DataCollection, which the code imports
// but takes nothing from.
namespace Intermec.DataCollection
{
    internal static class NamespaceHolder
    {
    }
}
