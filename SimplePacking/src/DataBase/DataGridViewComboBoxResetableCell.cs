/*
 * A combo-box grid cell that paints its own combo look and, unless disabled, a 24-pixel "X" button
 * at its right edge. Paint records the cell's bounds in m_cellBounds, and GetButtonBounds,
 * OnMouseMove and ProcessClick all read them, so hit tests and hover states depend on the cell
 * having been painted at least once. A left click on the button, passed in through ProcessClick,
 * stores -1 and clears the open editor. With a data source, values are shown as their entries'
 * display names and read back the same way; -1 or any value no entry has shows as empty text, and
 * empty text reads back as -1. Starting an edit opens the drop-down list at once.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SimplePacking.DataBase
{
    public class DataGridViewComboBoxResetableCell : DataGridViewComboBoxCell, IDataGridViewExCell
    {
        /// <summary>
        /// Bounds from the last Paint call, in the same coordinates the grid passed in; hit tests
        /// use these.
        /// </summary>
        private Rectangle m_cellBounds;
        /// <summary>
        /// Zero when the button is disabled, so the button's rectangle has no width and the combo
        /// text, drop arrow and editor get the full cell width.
        /// </summary>
        private int ButtonWidth
        {
            get
            {
                if (!m_enableResetButton) return 0;
                return 24;
            }
        }
        /// <summary>
        /// Right-aligned strip of the last painted bounds, e.g. a cell at X=100 with width 150
        /// gives a button from X=226, 24 wide.
        /// </summary>
        private Rectangle GetButtonBounds()
        {
            return new Rectangle(m_cellBounds.X + m_cellBounds.Width - ButtonWidth, m_cellBounds.Y, ButtonWidth, m_cellBounds.Height);
        }

        /// <summary>
        /// Hover and press state used by Paint; it is kept per cell, not per mouse position.
        /// </summary>
        private PushButtonState m_buttonState = PushButtonState.Normal;

        protected override void OnMouseLeave(int rowIndex)
        {
            // Leaving the cell always ends any hot or pressed look; the cell is repainted so the
            // button loses it.
            m_buttonState = PushButtonState.Normal;
            if (DataGridView != null)
            {
                DataGridView.InvalidateCell(this);
            }
            base.OnMouseLeave(rowIndex);
        }

        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            var buttonBounds = GetButtonBounds();
            // The event's X and Y are relative to the cell, so the button rectangle is shifted
            // from grid coordinates to cell coordinates before the test.
            buttonBounds.Offset(-m_cellBounds.Left, -m_cellBounds.Top);
            // Inside the button with the left button down it is pressed, inside otherwise it is
            // hot, and outside it is normal.
            PushButtonState btnState = buttonBounds.Contains(e.X, e.Y) ? e.Button == MouseButtons.Left ? PushButtonState.Pressed : PushButtonState.Hot : PushButtonState.Normal;
            // The cell is only repainted when the state changes, not on every mouse move.
            if (btnState != m_buttonState)
            {
                m_buttonState = btnState;
                if (DataGridView != null)
                {
                    DataGridView.InvalidateCell(this);
                }
            }
            base.OnMouseMove(e);
        }
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // Queued rather than run directly, so the list is dropped only after the grid has
            // finished the current start-up of the editor.
            DataGridView.BeginInvoke(new Action(() =>
            {
                DataGridViewComboBoxResetableEdittingControl cbx = DataGridView.EditingControl as DataGridViewComboBoxResetableEdittingControl;
                if (cbx != null)
                {
                    cbx.DroppedDown = true;
                }
            }));
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseClick(e);
        }
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Stored first because GetButtonBounds, and through it the button drawing below, reads
            // these bounds.
            m_cellBounds = cellBounds;

            // The base paint is not called, so the whole cell background is filled here before the
            // combo and button are drawn over it.
            using (SolidBrush b = new SolidBrush(cellStyle.BackColor))
            {
                graphics.FillRectangle(b, cellBounds);
            }
            DrawCombobox(graphics, m_cellBounds, formattedValue == null ? string.Empty : formattedValue.ToString(), elementState, cellStyle);
            if (!m_enableResetButton) return;
            var buttonBounds = GetButtonBounds();
            using (SolidBrush b = new SolidBrush(cellStyle.BackColor))
            {
                graphics.FillRectangle(b, buttonBounds);
            }
            // The cell's selection is passed as the focused flag, so a selected row shows the
            // button with a focus cue.
            ButtonRenderer.DrawButton(graphics, buttonBounds, elementState.HasFlag(DataGridViewElementStates.Selected), m_buttonState);

            SizeF textSize = graphics.MeasureString("X", cellStyle.Font);
            // Centers the glyph. For example, a button 24 by 20 with a glyph of 10 by 14 places it
            // at 7 from the button's left and 3 from its top.
            PointF textLocation = new PointF(buttonBounds.X + (buttonBounds.Width / 2f - textSize.Width / 2f), buttonBounds.Top + (buttonBounds.Height / 2) - (textSize.Height / 2f));

            using (SolidBrush b = new SolidBrush(cellStyle.ForeColor))
            {
                graphics.DrawString("X", cellStyle.Font, b, textLocation);
            }
        }
        private void DrawCombobox(Graphics graphics, Rectangle rect, string text, DataGridViewElementStates state, DataGridViewCellStyle cellStyle)
        {
            // The text area loses the reset button and a scroll-bar-wide drop arrow. For example,
            // width 150, button 24 and arrow 17 leave 109 for the text, and the arrow starts at
            // X+109.
            var textBoxBounds = new Rectangle(rect.Left, rect.Top, rect.Width - ButtonWidth - SystemInformation.VerticalScrollBarWidth, rect.Height);
            var comboButtonBounds = new Rectangle(textBoxBounds.X + textBoxBounds.Width, textBoxBounds.Y, SystemInformation.VerticalScrollBarWidth, textBoxBounds.Height);
            if (ComboBoxRenderer.IsSupported)
            {
                ComboBoxRenderer.DrawTextBox(graphics, textBoxBounds, text, DataGridView.Font, state.HasFlag(DataGridViewElementStates.Selected) ? ComboBoxState.Hot : ComboBoxState.Normal);
                ComboBoxRenderer.DrawDropDownButton(graphics, comboButtonBounds, state.HasFlag(DataGridViewElementStates.Selected) ? ComboBoxState.Hot : ComboBoxState.Normal);
            }
            else
            {
                // Without visual styles, the border, text, arrow and focus cue are drawn by hand;
                // the border is inset by one pixel and the text is centered vertically.
                var textbound = new Rectangle(textBoxBounds.X + 1, textBoxBounds.Y + 1, textBoxBounds.Width, textBoxBounds.Height - 2);
                ControlPaint.DrawBorder(graphics, textbound, SystemColors.WindowFrame, ButtonBorderStyle.Solid);

                SizeF textSize = graphics.MeasureString(text, cellStyle.Font);
                using (SolidBrush b = new SolidBrush(cellStyle.ForeColor))
                {
                    graphics.DrawString(text, cellStyle.Font, b, textbound.X + 1, textbound.Y + textbound.Height / 2 - textSize.Height / 2);
                }
                ControlPaint.DrawComboButton(graphics, comboButtonBounds, ButtonState.Normal);
                if (state.HasFlag(DataGridViewElementStates.Selected))
                {
                    // The focus rectangle sits two pixels inside the text area on each side.
                    textBoxBounds.Width -= 4;
                    textBoxBounds.Height -= 4;
                    textBoxBounds.X += 2;
                    textBoxBounds.Y += 2;
                    ControlPaint.DrawFocusRectangle(graphics, textBoxBounds);
                }
            }
        }
        private bool m_enableResetButton = true;
        public bool EnableResetButton
        {
            get
            {
                return m_enableResetButton;
            }
            set
            {
                // The cell is repainted so the button appears or disappears at once.
                m_enableResetButton = value;
                if (this.DataGridView != null)
                {
                    DataGridView.InvalidateCell(this.ColumnIndex, this.RowIndex);
                }
            }
        }
        public override Type EditType
        {
            get
            {
                return typeof(DataGridViewComboBoxResetableEdittingControl);
            }
        }

        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            if (setSize)
            {
                // The editor is narrowed by the button's width so the X stays visible and
                // clickable beside it; when disabled this subtracts zero.
                cellBounds.Width = cellBounds.Width - GetButtonBounds().Width;
            }
            base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
        }

        /// <summary>
        /// Returns true only when a left click lands on the button and the reset was done. Its X
        /// and Y must be in the same coordinates as the painted cell bounds, not relative to the
        /// cell.
        /// </summary>
        public bool ProcessClick(MouseEventArgs args)
        {
            if (args.Button == MouseButtons.Left)
            {
                if (GetButtonBounds().Contains(args.X, args.Y))
                {
                    // -1 is the reset value; formatting shows it as empty because no entry has it.
                    Value = -1;
                    DataGridView.InvalidateCell(this);
                    DataGridViewComboBoxResetableEdittingControl cbx = DataGridView.EditingControl as DataGridViewComboBoxResetableEdittingControl;
                    if (cbx != null)
                    {
                        // A combo bound to a list goes back to its first entry on the first -1,
                        // so it is set twice.
                        cbx.SelectedIndex = -1;
                        cbx.SelectedIndex = -1;
                        cbx.Invalidate();
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Shows the name of the list's entry that has the value (Mono's combo cell would show the
        /// value itself); a value no entry has, such as a reset's -1, shows as nothing.
        /// </summary>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Without a data source there is no list to look names up in, so base formatting is
            // used.
            if (DataSource == null)
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            // A value with no matching entry, or an entry whose display member is null, shows as
            // an empty string.
            return Lookup(ValueMember, value, DisplayMember)?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Reads a name back as its entry's value (Mono's combo cell would keep the name); the
        /// editor left without a choice after a reset gives -1, the value the reset stored.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            // Any formatted value that is not a non-empty string, not only empty text, gives -1
            // while the button is enabled.
            if (m_enableResetButton && string.IsNullOrEmpty(formattedValue as string))
                return -1;
            // Falls back to base parsing when there is no data source or when no entry has this
            // display name.
            return (DataSource == null ? null : Lookup(DisplayMember, formattedValue, ValueMember))
                ?? base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        /// <summary>
        /// The result member of the first list entry whose member equals wanted; null for none.
        /// </summary>
        private object Lookup(string member, object wanted, string result)
        {
            // The comparison uses object.Equals, so types must match as well as values; a boxed
            // int never equals a boxed long. A member an entry lacks compares as null, and a data
            // source that does not resolve to an IList gives null. For example, entries {Id=1,
            // Name="Box"} and Lookup("Id", 1, "Name") give "Box".
            var entry = (ListBindingHelper.GetList(DataSource) as System.Collections.IList)?.Cast<object>()
                .FirstOrDefault(item => Equals(System.ComponentModel.TypeDescriptor.GetProperties(item)[member]?.GetValue(item), wanted));
            return entry == null ? null : System.ComponentModel.TypeDescriptor.GetProperties(entry)[result]?.GetValue(entry);
        }

        public override object Clone()
        {
            // The reset setting is copied by hand so rows made from the template keep it.
            DataGridViewComboBoxResetableCell cell = (DataGridViewComboBoxResetableCell)base.Clone();
            cell.EnableResetButton = EnableResetButton;
            return cell;
        }
    }
}
