/*
 * A grid cell for decimal values. It shows its value cut, not rounded, to Precision decimal places
 * with a '.' separator. It edits through NumericCellEditor with MinValue as the lower bound, and
 * reads typed text back with the same number format. The Precision setter keeps the format string
 * in step, and Clone carries Precision and MinValue to the copy.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class DataGridViewNumericCell : DataGridViewTextBoxCell
    {
        private int m_precision;

        /// <summary>
        /// Matches the default Precision of 3; the Precision setter rewrites it, so 2 gives "N2".
        /// </summary>
        private string m_format = "N3";

        /// <summary>
        /// Shifts the digits to keep left of the decimal point, drops the rest and shifts back. For
        /// 2.3456 with 2 digits: 234.56, then 234, then 2.34.
        /// </summary>
        private static decimal Truncate(decimal value, int digits)
        {
            var steps = (decimal)Math.Pow(10, digits);
            return Math.Truncate(value * steps) / steps;
        }

        public int Precision
        {
            get { return m_precision; }
            set
            {
                m_precision = value;
                m_format = string.Format("N{0}", value);
            }
        }
        
        public decimal MinValue { get; set; }

        /// <summary>
        /// Runs the parameterless constructor first, so precision stays 3.
        /// </summary>
        public DataGridViewNumericCell(decimal minValue)
            : this()
        {
            MinValue = minValue;
        }

        public DataGridViewNumericCell(int precision)
        {
            Precision = precision;
            MinValue = 0.0m;
        }

        public DataGridViewNumericCell()
        {
            Precision = 3;
            MinValue = 0.0m;
        }

        /// <summary>
        /// Used by Clone, so copies keep Precision and MinValue.
        /// </summary>
        private DataGridViewNumericCell(DataGridViewNumericCell dataGridViewNumericCell)
        {
            Precision = dataGridViewNumericCell.Precision;
            MinValue = dataGridViewNumericCell.MinValue;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            var control = DataGridView.EditingControl as NumericCellEditor;
            // Mono's text-box cell always edits with its own shared text box; its text then goes
            // through ParseFormattedValue.
            if (control == null)
                return;
            control.DecimalPlaces = Precision;
            control.Minimum = MinValue;
            control.Maximum = decimal.MaxValue;
            
            // An empty cell, null or DBNull, opens with 0 in the editor.
            if (DBNull.Value == Value || Value == null)
            {
                control.Value = 0.0m;
            }
            else
            {
                control.Value = (decimal) Value;
            }

        }

        public override Type EditType
        {
            get { return typeof (NumericCellEditor); }
        }

        public override Type ValueType
        {
            get { return typeof(decimal); }
        }

        public override object Clone()
        {
            return new DataGridViewNumericCell(this);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            decimal d;
            // Text that does not parse, or null, yields 0. NumberStyles.Number accepts group
            // separators, so "1,234.500" reads back as 1234.5.
            decimal.TryParse((string) formattedValue, NumberStyles.Number, NumericCellEditor.NumberFormat, out d);
            return d;
        }


        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }

            var val = (decimal) value;
            // Example: 1234.5678 with precision 3 shows "1,234.567"; the bare NumberFormatInfo
            // uses ',' for groups.
            return Truncate(val, m_precision).ToString(m_format, NumericCellEditor.NumberFormat);
        }
    }
}
