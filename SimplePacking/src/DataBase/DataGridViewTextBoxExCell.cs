/*
 * A text grid cell that edits through DataGridViewTextBoxExEditor and loads the cell's string into
 * it when editing begins.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class DataGridViewTextBoxExCell : DataGridViewTextBoxCell
    {
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            var editor = DataGridView.EditingControl as DataGridViewTextBoxExEditor;
            // Mono's text-box cell always edits with its own shared text box; its text then goes
            // through ParseFormattedValue.
            if (editor == null)
                return;

            // An empty cell clears the editor. Any non-string value makes the cast throw
            // InvalidCastException.
            if (DBNull.Value == Value || Value == null)
            {
                editor.Text = null;
            }
            else
            {
                editor.Text = (string)Value;
            }
        }

        public override Type EditType
        {
            get { return typeof (DataGridViewTextBoxExEditor); }
        }

        public override Type ValueType
        {
            get { return typeof (string); }
        }

        public override object Clone()
        {
            // The clone is a fresh cell; nothing is copied from this one.
            return new DataGridViewTextBoxExCell();
        }
    }
}
