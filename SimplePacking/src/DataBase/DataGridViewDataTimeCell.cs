/*
 * A text-box grid cell that holds DateTime values and shows them as text in the style's format, or
 * in DateTimeCellEditor.DefaultFormat when no format is set. The text is read back with the same
 * format in the invariant culture. When the grid's editor is a DateTimeCellEditor, the cell sets
 * its value directly.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class DataGridViewDataTimeCell : DataGridViewTextBoxCell
    {
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue,
                dataGridViewCellStyle);
            DateTimeCellEditor ctl =
                DataGridView.EditingControl as DateTimeCellEditor;
            // Mono's text-box cell always edits with its own shared text box; its text then goes
            // through ParseFormattedValue.
            if (ctl == null)
                return;

            // The bounds are set before Value, so the value below is assigned with these bounds in
            // place.
            ctl.MinDate = DateTime.MinValue;
            ctl.MaxDate = DateTime.MaxValue;
            // An empty cell, whether null or DBNull, opens the editor at the current time; any
            // other value must be a DateTime or the cast throws.
            if (DBNull.Value == Value || Value == null)
            {
                ctl.Value = System.DateTime.Now;
            }
            else
                ctl.Value = (DateTime)this.Value;

        }

        /// <summary>
        /// Tells the grid which editor to create when an edit starts.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(DateTimeCellEditor);
            }
        }

        /// <summary>
        /// Declared as DateTime so edited values are typed as dates.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return typeof(DateTime);
            }
        }
        public override object Clone()
        {
            // Returns a new cell; nothing carries over from this one.
            return new DataGridViewDataTimeCell();
        }
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            // Cleared text leaves the cell empty. Other text is read in the format it is shown in;
            // text that is no date raises a FormatException, which the grid reports as a data error.
            if (string.IsNullOrEmpty((string)formattedValue))
                return cellStyle.DataSourceNullValue;
            return DateTime.ParseExact((string)formattedValue, string.IsNullOrEmpty(cellStyle.Format) ? DateTimeCellEditor.DefaultFormat : cellStyle.Format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // An empty cell shows as empty text, which ParseFormattedValue turns back into the
            // style's null value.
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            // A non-null value that is not a DateTime throws here.
            DateTime date = (DateTime)value;
            return date.ToString(string.IsNullOrEmpty(cellStyle.Format) ? DateTimeCellEditor.DefaultFormat : cellStyle.Format);
        }
    }
}
