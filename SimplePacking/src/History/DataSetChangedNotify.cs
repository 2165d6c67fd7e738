/*
 * Declares the events a database grid raises for its edits, and the argument types they carry.
 * HistoryManager.Watch subscribes to CellChanged_Legacy, RowAdded and RowDeleted and turns their
 * arguments into undo and redo actions. The column argument classes and the newer cell and row
 * argument classes carry no data.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SimplePacking.History
{
    /// <summary>
    /// The edits a database grid reports for undo and redo.
    /// </summary>
    public interface IDataSetChangedNotify
    {
        event EventHandler<CellChangedEventArgs_Legacy> CellChanged_Legacy;
        event EventHandler<RowEventArgs> RowAdded;
        event EventHandler<RowEventArgs> RowDeleted;
        event EventHandler<ColumnAddedEventArgs> ColumnAdded;
        event EventHandler<ColumnDeletedEventArgs> ColumnDeleted;
        event EventHandler<ColumnPropertiesChangedArgs> ColumnPropertiesChanged;
        event EventHandler<CellChangedEventArgs> CellChanged;
        event EventHandler<RowChangedEventArgs> RowChanged;
    }

    /// <summary>
    /// A cell's value before and after one edit.
    /// </summary>
    public class CellChangedEventArgs_Legacy : EventArgs
    {
        public DataGridViewCell Cell { get; set; }
        public DataColumn Column { get; set; }
        public DataRow Row { get; set; }
        /// <summary>
        /// Either value may be null; the history writes DBNull.Value in its place.
        /// </summary>
        public object BeforeValue { get; set; }
        public object AfterValue { get; set; }
    }

    public class RowEventArgs : EventArgs
    {
        /// <summary>
        /// The table is kept alongside the row because a row taken out of its table has to be added
        /// back to that same table.
        /// </summary>
        public RowEventArgs(DataRow row, DataTable table)
        {
            Row = row;
            Table = table;
        }

        public DataRow Row { get; }
        public DataTable Table { get; }
    }

    public class ColumnAddedEventArgs : EventArgs
    {
    }

    public class ColumnDeletedEventArgs : EventArgs
    {
    }

    public class ColumnPropertiesChangedArgs : EventArgs
    {
    }

    public class CellChangedEventArgs : EventArgs
    {
    }

    public class RowChangedEventArgs : EventArgs
    {
    }
}
