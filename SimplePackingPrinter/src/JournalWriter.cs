using System;
using System.IO;
using System.Linq;
using System.Text;

namespace SimplePackingPrinter
{
    /// <summary>
    /// Appends the journal's records to a CSV file (";"-separated, UTF-8, a header line first in a
    /// new file) while it lives. The file is opened for each record only, so it can be uploaded or
    /// deleted between records.
    /// </summary>
    public class JournalWriter : IDisposable
    {
        private readonly string m_fileName;
        private readonly Journal m_journal;

        public JournalWriter(string fileName, Journal journal)
        {
            m_fileName = fileName;
            m_journal = journal;
            m_journal.RecordAdded += Write;
        }

        private void Write(string[] record)
        {
            var text = new StringBuilder();
            if (!File.Exists(m_fileName))
                text.AppendLine(Line(Journal.Columns));
            text.AppendLine(Line(record));
            File.AppendAllText(m_fileName, text.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// A field holding the separator, a quote or a line break is quoted, its quotes doubled.
        /// </summary>
        private static string Line(string[] fields)
        {
            return string.Join(";", fields.Select(x =>
                x.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0 ? x : "\"" + x.Replace("\"", "\"\"") + "\""));
        }

        public void Dispose()
        {
            m_journal.RecordAdded -= Write;
        }
    }
}
