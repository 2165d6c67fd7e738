/*
 * Holds a file path for list display, showing just its name without folder or extension.
 */
using System.IO;

namespace SimplePackingPrinter
{
    public class FilelistViewItem
    {
        public string FullFileName { get; set; }
        public override string ToString()
        {
            if (string.IsNullOrEmpty(FullFileName)) return "";
            return Path.GetFileNameWithoutExtension(FullFileName);
        }
    }
}
