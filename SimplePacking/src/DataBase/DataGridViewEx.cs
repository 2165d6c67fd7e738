/*
 * Extends the WinForms grid for one table of a DataSet bound through a BindingSource, and reports
 * user changes through the notifier it owns. CellBeginEdit stores the bound row, column and old
 * value in a shared field, and CellEndEdit adds the new value and raises CellChanged_Legacy.
 * Detached rows that appear in the grid are added to their table and reported, and rows the user
 * deletes are reported before the grid removes them. While focused, the grid is the in-app
 * buffer's listener: it offers the current cell's value for copying and takes pasted values
 * through an edit, so they are reported like typing.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SimplePacking.History;
using SimplePacking.Clipboard;

namespace SimplePacking.DataBase
{
    public class DataGridViewEx : DataGridView, IBufferListener
    {
        /// <summary>
        /// Предоставляет функционал для отслеживания изменений данных.
        /// </summary>
        public class DataSetChangedNotify : IDataSetChangedNotify
        {
            /// <summary>
            /// Происходит при изменении ячейки.
            /// </summary>
            public event EventHandler<CellChangedEventArgs_Legacy> CellChanged_Legacy;

            /// <summary>
            /// Происходит при добавлении новой строки.
            /// </summary>
            public event EventHandler<RowEventArgs> RowAdded;

            /// <summary>
            /// Происходит при удалении строки.
            /// </summary>
            public event EventHandler<RowEventArgs> RowDeleted;

            /// <summary>
            /// Occured after column have been add.
            /// </summary>
            public event EventHandler<ColumnAddedEventArgs> ColumnAdded;

            /// <summary>
            /// Происходит при удалении колонки.
            /// </summary>
            public event EventHandler<ColumnDeletedEventArgs> ColumnDeleted;

            /// <summary>
            /// Происходит при изменении свойств колонки.
            /// </summary>
            public event EventHandler<ColumnPropertiesChangedArgs> ColumnPropertiesChanged;

            /// <summary>
            /// Происходит при изменении ячейки.
            /// </summary>
            public event EventHandler<CellChangedEventArgs> CellChanged;

            /// <summary>
            /// Происходит при изменении строки.
            /// </summary>
            public event EventHandler<RowChangedEventArgs> RowChanged;

            /// <summary>
            /// Each raiser checks for null because a field-like event holds no delegate until
            /// something subscribes. The grid calls this one from CellEndEdit and passes itself as
            /// sender.
            /// </summary>
            public void OnCellChanged(object obj, CellChangedEventArgs_Legacy cellChangedEventArgs)
            {
                if (CellChanged_Legacy != null)
                {
                    CellChanged_Legacy(obj, cellChangedEventArgs);
                }
            }

            /// <summary>
            /// Called by OnRowsAdded after a detached row has been added to its table.
            /// </summary>
            public void OnRowAdded(object obj, RowEventArgs cellChangedEventArgs)
            {
                if (RowAdded != null)
                {
                    RowAdded(obj, cellChangedEventArgs);
                }
            }

            /// <summary>
            /// Called by OnUserDeletingRow while the row is still in the grid and in its table.
            /// </summary>
            public void OnRowDeleted(object obj, RowEventArgs cellChangedEventArgs)
            {
                if (RowDeleted != null)
                {
                    RowDeleted(obj, cellChangedEventArgs);
                }
            }

            public void OnColumnAdded(object obj, ColumnAddedEventArgs cellChangedEventArgs)
            {
                if (ColumnAdded != null)
                {
                    ColumnAdded(obj, cellChangedEventArgs);
                }
            }

            public void OnColumnDeleted(object obj, ColumnDeletedEventArgs cellChangedEventArgs)
            {
                if (ColumnDeleted != null)
                {
                    ColumnDeleted(obj, cellChangedEventArgs);
                }
            }

            public void OnColumnChanged(object obj, ColumnPropertiesChangedArgs columnChangedArgs)
            {
                if (ColumnPropertiesChanged != null)
                {
                    ColumnPropertiesChanged(obj, columnChangedArgs);
                }
            }
        }

        /// <summary>
        /// One notifier per grid, created with it and never replaced, so subscriptions made on it
        /// last as long as the grid does.
        /// </summary>
        public readonly DataSetChangedNotify DataSetChangedNotifyObj = new DataSetChangedNotify();

        public DataGridViewEx()
        {
            InitializeComponent();
            // Clicking selects the whole row, yet OnCellClick still opens the clicked cell for
            // editing.
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        /// <summary>
        /// Designer-style setup. The grid's own clipboard copying is turned off, since the class
        /// offers Copy and Paste to the in-app buffer instead. Rows alternate between light yellow
        /// and beige, and the edit and column handlers are hooked here.
        /// </summary>
        private void InitializeComponent()
        {
            var dataGridViewCellStyle = new DataGridViewCellStyle { BackColor = System.Drawing.Color.Beige };
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // dataGridView
            // 
            AlternatingRowsDefaultCellStyle = dataGridViewCellStyle;
            BackgroundColor = System.Drawing.SystemColors.Control;
            ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            RowTemplate.DefaultCellStyle.BackColor = System.Drawing.Color.LightYellow;
            CellBeginEdit += DataGridViewEx_CellBeginEdit;
            CellEndEdit += DataGridViewEx_CellEndEdit;
            ColumnAdded += DataGridViewEx_ColumnAdded;
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
            ResumeLayout(false);

        }

        private void DataGridViewEx_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridViewColumn dataGridColumn = Columns[e.ColumnIndex];
            // Assumes DataSource is a BindingSource over a DataSet whose DataMember names a table;
            // any other source throws InvalidCastException here.
            DataTable dt = ((DataSet) ((BindingSource) DataSource).DataSource).Tables[((BindingSource) DataSource).DataMember];
            // First throws InvalidOperationException when no table column has the grid column's
            // DataPropertyName, which CreateDataGridViewColumn sets to the column name.
            DataColumn dataCol = dt.Columns.OfType<DataColumn>().First(d => d.ColumnName == dataGridColumn.DataPropertyName);


            // The new-row placeholder lies past the table's rows, so it gets no snapshot and its
            // edit is not reported as a cell change.
            // The grid's row is looked up through its bound item: deleted rows stay in the table
            // until changes are accepted, so the indexes of the two part.
            if (0 <= e.RowIndex && e.RowIndex < dt.Rows.Count && Rows[e.RowIndex].DataBoundItem is DataRowView view)
            {
                // The snapshot waits in m_cellChangedEventArgs until CellEndEdit. BeforeValue is
                // read here, before the editor is set up; NumericCellEditor writes to the cell as
                // soon as its value changes.
                m_cellChangedEventArgs = new CellChangedEventArgs_Legacy
                {
                    Cell = this[e.ColumnIndex, e.RowIndex],
                    Column = dataCol,
                    Row = view.Row,
                    BeforeValue = this[e.ColumnIndex, e.RowIndex].Value
                };
            }
            else
            {
                // Cleared so that CellEndEdit does not report an earlier cell's snapshot for this
                // edit.
                m_cellChangedEventArgs = null;
            }
        }

        private void DataGridViewEx_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // With no snapshot, the edit was on the new-row placeholder or on an unbound row, and
            // nothing is reported.
            if (m_cellChangedEventArgs == null)
            {
                return;
            }

            // Read from the cell as the edit ends. The change is raised even when it equals
            // BeforeValue, since nothing compares the two.
            m_cellChangedEventArgs.AfterValue = this[e.ColumnIndex, e.RowIndex].Value;
            DataSetChangedNotifyObj.OnCellChanged(this, m_cellChangedEventArgs);
            // The edit may have turned the value to or from DBNull, and that decides CanCopy.
            UpdateCanCopy();
        }

        private DataTable GetDataTable()
        {
            return ((DataSet) ((BindingSource) DataSource).DataSource).Tables[((BindingSource) DataSource).DataMember];
        }

        private void DataGridViewEx_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            // Runs only for IUserDataGridColumn columns once DataSource is set; columns added
            // before binding are not checked.
            if (DataSource == null ||
                 !(e.Column is IUserDataGridColumn))
            {
                return;
            }
            DataTable dt = GetDataTable();
            // First throws InvalidOperationException when the table has no column named by
            // DataPropertyName.
            DataColumn dataCol = dt.Columns.OfType<DataColumn>().First(
                    c => c.ColumnName == e.Column.DataPropertyName);
        }

        protected override void OnColumnRemoved(DataGridViewColumnEventArgs e)
        {
            // An unbound grid, or a BindingSource with no DataSet, returns before the casts in
            // GetDataTable. base.OnColumnRemoved, and with it the ColumnRemoved event, is then
            // skipped.
            if (DataSource == null || ((BindingSource) DataSource).DataSource == null)
            {
                return;
            }

            DataTable dt = GetDataTable();
            // Matches on either Caption or ColumnName. FirstOrDefault yields null instead of
            // throwing when neither matches.
            DataColumn dataCol = 
                dt.Columns.OfType<DataColumn>().FirstOrDefault(
                    c => c.Caption == e.Column.DataPropertyName || c.ColumnName == e.Column.DataPropertyName);
            
            base.OnColumnRemoved(e);
        }


        /// <summary>
        /// Создает подходящую колонку для отображения данного столбца таблицы.
        /// </summary>
        public static DataGridViewColumn CreateDataGridViewColumn(DataColumn dataColumn)
        {
            DataGridViewColumn newDataColumn; 
            
            if (dataColumn.DataType == typeof (decimal))
            {
                int precision;
                // The property must be a string, because any other type throws
                // InvalidCastException. A missing or unparsable value leaves precision at 0.
                // Example: "2" gives precision 2, so 1.239 shows as 1.23.
                int.TryParse((string)dataColumn.ExtendedProperties["Precision"], out precision);
                
                newDataColumn = new DataGridViewNumericColumn(precision);
            }else if (dataColumn.DataType == typeof (DateTime))
            {
                newDataColumn = new DataGridViewDataTimeColumn();
            }
            else
            {
                newDataColumn = new DataGridViewTextBoxExColumn();
            }


            // Name, DataPropertyName and header text all take the table column's name.
            // CellBeginEdit and the ColumnAdded check find the DataColumn through
            // DataPropertyName.
            newDataColumn.Name = newDataColumn.DataPropertyName = newDataColumn.HeaderText = dataColumn.ColumnName;
            newDataColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            newDataColumn.FillWeight = 70;
            newDataColumn.MinimumWidth = 100;
            // Columns share width by fill weight with a 100-pixel floor. Header clicks do not sort
            // on their own, because the sort mode is programmatic.
            newDataColumn.SortMode = DataGridViewColumnSortMode.Programmatic;

            return newDataColumn;
        }

        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            // base runs first, so RowsAdded handlers see the row before it is attached to its
            // table here.
            base.OnRowsAdded(e);

            if (e.RowIndex == -1)
            {
                return;
            }

            // Rows of an unbound grid have no bound item and are ignored.
            if (Rows[e.RowIndex].DataBoundItem == null)
            {
                return;
            }

            DataRow boundRow = ((DataRowView) Rows[e.RowIndex].DataBoundItem).Row;

            var rowEventArgs = new RowEventArgs(boundRow, boundRow.Table);

            // A new row entered through the binding is still detached from its table. Adding it
            // makes the table hold it, and only then are listeners told. Rows already in the
            // table, such as those shown when the grid is first bound, are not reported.
            if (boundRow.RowState == DataRowState.Detached)
            {
                boundRow.Table.Rows.Add(boundRow);
                DataSetChangedNotifyObj.OnRowAdded(this, rowEventArgs);
            }
        }

        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            base.OnUserDeletingRow(e);

            // Needs a bound row, because the cast to DataRowView fails for a row with no bound
            // item. The row is still in its table when listeners hear of it.
            DataRow deletedRow = ((DataRowView) e.Row.DataBoundItem).Row;
            var rowEventArgs = new RowEventArgs(deletedRow, deletedRow.Table);

            DataSetChangedNotifyObj.OnRowDeleted(this, rowEventArgs);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            HitTestInfo hts = HitTest(e.X, e.Y);
            if (hts.Type == DataGridViewHitTestType.Cell)
            {
                var cell = Rows[hts.RowIndex].Cells[hts.ColumnIndex] as IDataGridViewExCell;
                if (cell != null)
                {
                    // A cell that returns true has handled the click itself, so base.OnMouseClick,
                    // and with it the MouseClick event, is skipped.
                    if (cell.ProcessClick(e))
                    {
                        return;
                    }
                }
            }
            base.OnMouseClick(e);
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            // Header clicks carry index -1. A click on a body cell opens its editor at once, with
            // all of its text selected.
            if (e.ColumnIndex != -1 && e.RowIndex != -1)
            {
                BeginEdit(true);
            }
        }

        /// <summary>
        /// Both events belong to the buffer-listener role. CanCopyChanged fires only when CanCopy
        /// really changes, and AcceptedObjectTypesChanged fires on every selection change.
        /// </summary>
        public event EventHandler CanCopyChanged;
        public event EventHandler AcceptedObjectTypesChanged;

        private bool m_canCopy;

        public bool CanCopy
        {
            get { return m_canCopy; }
            set 
            {
                if (m_canCopy == value)
                {
                    return;
                }

                m_canCopy = value;
                if (CanCopyChanged != null)
                {
                    CanCopyChanged(this, EventArgs.Empty);
                }
            }
        }

        public System.Collections.Generic.IEnumerable<Type> AcceptedObjectTypes
        {
            // Gives the current cell's value type, for example decimal for a numeric cell or
            // string for a text cell; it is empty when there is no current cell.
            get { return CurrentCell == null ? new Type[0] : new [] {CurrentCell.ValueType}; }
        }

        public bool AcceptAnyObjectType
        {
            get { return false; }
        }

        public object Copy()
        {
            // Needs a current cell. Returns the raw value rather than its display text, and that
            // value may be DBNull when CanCopy is false.
            return CurrentCell.Value;
        }

        public void Paste(object value)
        {
            object val = value;

            // A data object is asked for data in the current cell's value type; any other value is
            // pasted as given.
            IDataObject dataObject = value as IDataObject;
            if (dataObject != null)
            {
                val = dataObject.GetData(CurrentCell.ValueType);
            }

            // While editing, the editor is refreshed to show the value (editors take formatted
            // text, not a date or a number), so it is committed with the edit; otherwise a short
            // edit is opened, set and committed so CellEndEdit reports the change.
            if (IsCurrentCellInEditMode)
            {
                CurrentCell.Value = val;
                RefreshEdit();
            }
            else
            {
                BeginEdit(false);
                CurrentCell.Value = val;
                // The editor shows the new value, so ending the edit keeps it (Mono's grid commits
                // the editor's text whether it changed or not).
                RefreshEdit();
                EndEdit();
            }
        }


        /// <summary>
        /// The current cell may have moved, so accepted types and CanCopy are refreshed before base
        /// raises SelectionChanged.
        /// </summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            if (AcceptedObjectTypesChanged != null)
            {
                AcceptedObjectTypesChanged(this, EventArgs.Empty);
            }

            UpdateCanCopy();
            base.OnSelectionChanged(e);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            // Keeps CanCopy in step with writes made outside CellEndEdit, such as
            // NumericCellEditor writing the cell directly.
            UpdateCanCopy();
            base.OnCellValueChanged(e);
        }

        private void UpdateCanCopy()
        {
            // Both null and DBNull count as empty; a blank cell bound to a DataTable holds DBNull.
            CanCopy = CurrentCell != null && CurrentCell.Value != null && CurrentCell.Value != DBNull.Value;
        }

        protected override void OnEnter(EventArgs e)
        {
            // Makes the grid the buffer's listener when it gains focus; OnLeave sets the listener
            // back to null.
            InAppBuffer.Instanse.Listener = this;

            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            InAppBuffer.Instanse.Listener = null;

            base.OnLeave(e);
        }

        /// <summary>
        /// The snapshot taken by CellBeginEdit for CellEndEdit to complete. It is null when the
        /// edited row is not a table row.
        /// </summary>
        private CellChangedEventArgs_Legacy m_cellChangedEventArgs;
    }
}
