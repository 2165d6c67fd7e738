/*
 * A NumericUpDown used as a grid cell editor that exchanges values with the grid as '.'-separated
 * text. It writes each value change straight into the grid's current cell and marks the cell
 * dirty. It also raises a value change when typed text parses to a new number, or while the cell
 * is still DBNull. NumberFormat is shared with DataGridViewNumericCell for display and parsing.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class NumericCellEditor : NumericUpDown, IDataGridViewEditingControl
    {
        /// <summary>
        /// Only the decimal separator is set. The other settings keep their culture-independent
        /// defaults, such as ',' for groups.
        /// </summary>
        public static readonly NumberFormatInfo NumberFormat = new NumberFormatInfo
                 {
                     NumberDecimalSeparator = "."
                 };

        public NumericCellEditor()
            : base()
        {
            CausesValidation = true;
            AutoValidate = AutoValidate.Disable;
        }

        #region IDataGridViewEditingControl implementation

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            BackColor = dataGridViewCellStyle.BackColor;
            ForeColor = dataGridViewCellStyle.ForeColor;
        }

        public DataGridView EditingControlDataGridView { get; set; }

        protected override void UpdateEditText()
        {
            decimal d;
            // Typed text is parsed with the current culture. A change is raised when the text
            // parses and the cell still holds DBNull, or when the number differs from Value. So
            // typing 0 into an empty cell still reaches the cell.
            if (decimal.TryParse(Text, out d))
            {
                if (EditingControlDataGridView != null && EditingControlDataGridView.CurrentCell.Value == DBNull.Value || d != Value)
                {
                    OnValueChanged(EventArgs.Empty);
                }
            }
            base.UpdateEditText();
        }

        public object EditingControlFormattedValue
        {
            get { return Value.ToString(NumberFormat); }
            set
            {
                // Null or empty text sets 0.
                if (value == null || string.IsNullOrEmpty((string) value))
                {
                    Value = 0.0m;
                }
                else
                {
                    decimal d;
                    decimal.TryParse((string) value, NumberStyles.Number, NumberFormat, out d);
                    // Parsed text is clamped into Minimum through Maximum, and unparsable text
                    // becomes 0 before clamping. Example: with Minimum 0, "-5" gives 0.
                    Value = Math.Min(Math.Max(Minimum, d), Maximum);
                }
            }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            return keyData.HasFlag(Keys.Left) || keyData.HasFlag(Keys.Right) ||
                   keyData.HasFlag(Keys.Up) || keyData.HasFlag(Keys.Down);
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursor; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return Value.ToString(NumberFormat);
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Selects all the text whatever selectAll says, so typing replaces the number shown.
            Select(0, Text.Length);
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// After base raises ValueChanged, the value is written into the current cell. That write
        /// raises the grid's cell value change, which updates CanCopy in DataGridViewEx. The cell
        /// is then marked dirty.
        /// </summary>
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);

            EditingControlValueChanged = true;
            if (EditingControlDataGridView != null)
            {
                EditingControlDataGridView.CurrentCell.Value = Value;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }
    }
}
