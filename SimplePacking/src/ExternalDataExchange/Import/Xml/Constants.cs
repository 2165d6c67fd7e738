/*
 * Exposes a fixed list of four table names as a static property for the XML import code.
 */
using Common.Log;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using SimplePacking.ContainerCore;
using SimplePacking.ExternalDataExchange.Import.Model;
using SimplePacking.Model.Common;
using SimplePacking.Model.Core;
using System.IO.Compression;
using System.Runtime.ConstrainedExecution;
using System.Xml;

namespace SimplePacking.ExternalDataExchange.Import.Xml
{
    static class Constants
    {
        /// <summary>
        /// The getter builds a new array on every read, so a caller that edits its copy does not
        /// change later reads.
        /// </summary>
        public static string[] SupportedTables => new[] { "Products", "Operators", "ProductTypes", "Containers" };
    }
}
