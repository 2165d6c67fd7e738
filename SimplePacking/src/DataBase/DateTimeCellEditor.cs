/*
 * A date-time picker that acts as a grid cell editor and exchanges its date with the grid as text
 * in its custom format. The cell style's format, when set, replaces the default day.month.year
 * 24-hour pattern. Every value change marks the grid's current cell dirty so that the edit gets
 * committed.
 */
using System;
using System.Windows.Forms;

namespace SimplePacking.DataBase
{
    public class DateTimeCellEditor : DateTimePicker, IDataGridViewEditingControl
    {
        public const string DefaultFormat = "dd.MM.yyyy HH:mm:ss";

        #region IDataGridViewEditingControl implementation

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            string format = DefaultFormat;
            if (!string.IsNullOrEmpty(dataGridViewCellStyle.Format))
            {
                format = dataGridViewCellStyle.Format;
            }

            // The picker uses CustomFormat only when Format is Custom.
            Format = DateTimePickerFormat.Custom;
            CustomFormat = format;
            BackColor = dataGridViewCellStyle.BackColor;
            ForeColor = dataGridViewCellStyle.ForeColor;
            Font = dataGridViewCellStyle.Font;
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get { return Value.ToString(CustomFormat); }
            set
            {
                // Null sets the earliest date, MinDate, because the picker always holds a date.
                if (value == null)
                {
                    Value = MinDate;
                }
                else
                {
                    DateTime d;
                    // Text is read in CustomFormat, as the getter writes it; text that does not
                    // parse is ignored and the previous date is kept.
                    if (DateTime.TryParseExact((string) value, CustomFormat, null, System.Globalization.DateTimeStyles.None, out d))
                    {
                        Value = d;
                    }
                }
            }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Arrow keys stay with the picker, so they step its date fields instead of moving the
            // grid's current cell.
            return keyData.HasFlag(Keys.Left) || keyData.HasFlag(Keys.Right) ||
                   keyData.HasFlag(Keys.Up) || keyData.HasFlag(Keys.Down);
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursor; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// Nothing to prepare; selectAll is ignored.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Flags the change and tells the grid its current cell is dirty, so the grid takes the
        /// picker's value when editing ends. EditingControlDataGridView must be set before the
        /// value changes.
        /// </summary>
        protected override void OnValueChanged(EventArgs eventargs)
        {
            EditingControlValueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }
    }
}
