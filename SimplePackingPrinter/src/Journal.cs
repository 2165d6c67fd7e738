using System;
using System.Globalization;
using Common;

namespace SimplePackingPrinter
{
    /// <summary>
    /// What a journal record tells: a portion, box or pallet registered on the packing screen, a
    /// reprint, a cancelled action (Repair), or a label, box or pallet of batch printing.
    /// </summary>
    public enum JournalRecordStatus
    {
        Portion,
        Box,
        Pallet,
        Reprint,
        Repair,
        Ok,
        CreateBox,
        CreateContainer
    }

    /// <summary>
    /// The journal of one packing session. A record is made of the project's state at the moment
    /// it is added: time, status, product, operator and the box and pallet totals.
    /// </summary>
    public class Journal
    {
        internal static readonly string[] Columns =
        {
            "Дата", "Событие", "Номенклатура", "Оператор",
            "Порций в ящике", "Вес ящика", "Ящиков в палете", "Вес палеты", "Палет"
        };

        private readonly Project m_project;

        /// <summary>
        /// Raised with each record's fields, in the order of Columns.
        /// </summary>
        internal event Action<string[]> RecordAdded;

        public Journal(Project project)
        {
            m_project = project;
        }

        public void AddRecord(JournalRecordStatus status)
        {
            var record = new[]
            {
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                status.ToString(),
                m_project.SelectedProduct?["Name"].ToString() ?? string.Empty,
                m_project.SelectedOperator?["Name"].ToString() ?? string.Empty,
                Format(m_project.PortionCount.Value),
                Format(m_project.BoxWeight.Value),
                Format(m_project.BoxCount.Value),
                Format(m_project.ContainerWeight.Value),
                Format(m_project.ContainerCount.Value)
            };
            RecordAdded?.Invoke(record);
        }

        private static string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
