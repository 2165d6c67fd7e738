using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Common;
using SimplePacking.Clipboard;

namespace SimplePacking.DataBase
{
    /// <summary>
    /// The project's tables in a DataGridViewEx, one table at a time. Its edits are undo steps of
    /// the main window; Copy and Paste go through the in-app buffer.
    /// </summary>
    public class DataBaseForm : Form
    {
        private readonly Project m_project;
        private readonly ToolStripComboBox m_tables = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DataGridViewEx m_grid = new DataGridViewEx { Dock = DockStyle.Fill, AutoGenerateColumns = false };

        public DataBaseForm(Project project)
        {
            m_project = project;
            Text = "База данных";
            Width = 900;
            Height = 500;
            var toolStrip = new ToolStrip();
            toolStrip.Items.Add(m_tables);
            toolStrip.Items.Add("Копировать", null, (sender, e) => InAppBuffer.Instanse.Copy());
            toolStrip.Items.Add("Вставить", null, (sender, e) => InAppBuffer.Instanse.Paste());
            Controls.Add(m_grid);
            Controls.Add(toolStrip);
            FluentMainForm.HistoryManager.Watch(m_grid.DataSetChangedNotifyObj);
            m_tables.SelectedIndexChanged += (sender, e) => ShowTable((string)m_tables.SelectedItem);
            m_tables.Items.AddRange(project.DataSet.Tables.Cast<DataTable>().Select(table => (object)table.TableName).ToArray());
            if (m_tables.Items.Count > 0)
                m_tables.SelectedIndex = 0;
        }

        private void ShowTable(string tableName)
        {
            m_grid.DataSource = null;
            m_grid.Columns.Clear();
            var table = m_project.DataSet.Tables[tableName];
            m_grid.DataSource = new BindingSource(m_project.DataSet, tableName);
            foreach (DataColumn column in table.Columns)
                m_grid.Columns.Add(DataGridViewEx.CreateDataGridViewColumn(column));
        }
    }
}
