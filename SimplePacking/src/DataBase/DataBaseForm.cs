using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Common;
using SimplePacking.Clipboard;
using SimplePacking.History;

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
            toolStrip.Items.Add("Добавить строку", null, (sender, e) => AddRow());
            toolStrip.Items.Add("Удалить строку", null, (sender, e) => DeleteRow());
            // Mono's grid adds and deletes rows without telling (and adds an empty row on the way),
            // so rows are added and deleted by the commands above, which tell the history.
            m_grid.AllowUserToAddRows = m_grid.AllowUserToDeleteRows = false;
            Controls.Add(m_grid);
            Controls.Add(toolStrip);
            FluentMainForm.HistoryManager.Watch(m_grid.DataSetChangedNotifyObj);
            m_tables.SelectedIndexChanged += (sender, e) => ShowTable((string)m_tables.SelectedItem);
            m_tables.Items.AddRange(project.DataSet.Tables.Cast<DataTable>().Select(table => (object)table.TableName).ToArray());
            if (m_tables.Items.Count > 0)
                m_tables.SelectedIndex = 0;
        }

        /// <summary>
        /// The product columns that name a row of another table by its Id; -1 names none.
        /// </summary>
        private static readonly Dictionary<string, string> ReferencedTables = new Dictionary<string, string>
        {
            { "IdProductType", Project.ProductTypesTableName }, { "IdContainerPortion", Project.ContaintersTableName },
            { "IdContainerBox", Project.ContaintersTableName }, { "IdContainerPallet", Project.ContaintersTableName }
        };

        private void ShowTable(string tableName)
        {
            m_grid.DataSource = null;
            m_grid.Columns.Clear();
            var table = m_project.DataSet.Tables[tableName];
            m_grid.DataSource = new BindingSource(m_project.DataSet, tableName);
            foreach (DataColumn column in table.Columns)
                m_grid.Columns.Add(CreateColumn(column));
        }

        private void AddRow()
        {
            var table = m_project.DataSet.Tables[(string)m_tables.SelectedItem];
            var row = table.NewRow();
            table.Rows.Add(row);
            m_grid.DataSetChangedNotifyObj.OnRowAdded(m_grid, new RowEventArgs(row, table));
        }

        private void DeleteRow()
        {
            if (!(m_grid.CurrentRow?.DataBoundItem is DataRowView view))
                return;
            m_grid.DataSetChangedNotifyObj.OnRowDeleted(m_grid, new RowEventArgs(view.Row, view.Row.Table));
            // A row the table has not accepted yet (a loaded project's rows are such) would be
            // dropped with its values; accepted first, it is only marked deleted and undo restores it.
            view.Row.AcceptChanges();
            view.Row.Delete();
        }

        /// <summary>
        /// A reference is chosen from the referenced table's names; other whole-number columns
        /// (ids, counts) are the program's own and are not edited.
        /// </summary>
        private DataGridViewColumn CreateColumn(DataColumn column)
        {
            if (ReferencedTables.TryGetValue(column.ColumnName, out var referenced) && m_project.DataSet.Tables.Contains(referenced))
            {
                return new DataGridViewComboBoxResetableColumn
                {
                    Name = column.ColumnName, DataPropertyName = column.ColumnName, HeaderText = column.ColumnName,
                    DataSource = m_project.DataSet.Tables[referenced], ValueMember = "Id", DisplayMember = "Name",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, FillWeight = 70, MinimumWidth = 100
                };
            }
            var gridColumn = DataGridViewEx.CreateDataGridViewColumn(column);
            gridColumn.ReadOnly = column.DataType == typeof(int);
            return gridColumn;
        }
    }
}
