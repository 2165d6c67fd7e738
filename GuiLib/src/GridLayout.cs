/*
 * Places child controls on a fixed grid of cells and moves keyboard focus between them with the
 * arrow keys. Each added control is stored as a ControlLayoutInfo record of cell, span and
 * control; the layout pass and the key handling both read that list. The focused child and its
 * cell are kept in this class's own fields rather than in the base CurrentFocused. Keys go to the
 * focused child first, and only unhandled arrow keys move the focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intermec.Printer;
using static Intermec.Printer.UI.Canvas;
using static Intermec.Printer.UI.Keypad;

namespace GuiLib
{
    public class GridLayout : Layout
    {
        /// <summary>
        /// Placement records in insertion order. Where cells overlap, lookups take the first record
        /// that matches.
        /// </summary>
        private readonly List<ControlLayoutInfo> m_layoutInfo;
        /// <summary>
        /// Arrow navigation changes this field only and never calls SelectControl, so the base
        /// CurrentFocused is not updated by it.
        /// </summary>
        private IFocusable m_currentFocusable;
        /// <summary>
        /// Column and row start at -1, so the first arrow press clamps into cell (0,0). For
        /// example, Right gives GetNextControl(0, -1), which becomes (0,0).
        /// </summary>
        private int m_currentCol = -1;
        private int m_currentRow = -1;

        /// <summary>
        /// The two counts bound positions in CheckPosition and clamp the navigation in
        /// GetNextControl.
        /// </summary>
        public GridLayout (int columnCount, int rowCount)
        {
            ColumnCount = columnCount;
            RowCount = rowCount;
            m_layoutInfo = new List<ControlLayoutInfo>();
        }

        /// <summary>
        /// The position is checked before anything is stored, so a rejected control leaves both
        /// m_layoutInfo and Controls unchanged. Both spans stay at their default of 1.
        /// </summary>
        public void AddControl (Control control, int col, int row)
        {
            var info = new ControlLayoutInfo { Column = col, Row = row, Control = control };
            info.CheckPosition(this);
            m_layoutInfo.Add(info);
            Controls.Add(control);
            UpdateLayout();
        }

        public void AddControl (Control control, int col, int row, int colSpan, int rowSpan)
        {
            // The span setters throw for values of 0 or less while the initializer runs, which is
            // before CheckPosition.
            var info = new ControlLayoutInfo { Column = col, Row = row, Control = control, ColSpan = colSpan, RowSpan = rowSpan };
            info.CheckPosition(this);
            m_layoutInfo.Add(info);
            Controls.Add(control);
            UpdateLayout();
        }

        /// <summary>
        /// Every position is checked before any record is added, so one bad entry throws and
        /// nothing is added. The batch goes in between SuspendLayout and ResumeLayout instead of
        /// calling UpdateLayout for each control.
        /// </summary>
        public void AddControl (IEnumerable<ControlLayoutInfo> controls)
        {
            ControlLayoutInfo[] array = controls.ToArray();
            array.ToList().ForEach(x => x.CheckPosition(this));
            SuspendLayout();
            m_layoutInfo.AddRange(array);
            array.ToList().ForEach(x => Controls.Add(x.Control));
            ResumeLayout();
        }

        public int ColumnCount { get; private set; }

        public int RowCount { get; private set; }


        protected override void UpdateLayoutProtected ()
        {
            base.UpdateLayoutProtected();

            // Cell size comes from the highest used column and row, spans included, not from
            // ColumnCount and RowCount. Example: a 4x4 grid using only columns 0..1 gets cells half
            // the width wide. With no controls added, Max throws InvalidOperationException.
            int maxCol = m_layoutInfo.Select(x => x.Column + x.ColSpan).Max();
            int maxRow = m_layoutInfo.Select(x => x.Row + x.RowSpan).Max();

            // Integer division leaves the remainder unused. A width of 203 with maxCol 4 gives
            // cells 50 wide and 3 spare pixels on the right.
            int cellWidth = Size.Width / maxCol;
            int cellHeight = Size.Height / maxRow;

            foreach (ControlLayoutInfo info in m_layoutInfo)
            {
                // The control sits at its cell corner and is shrunk by twice the theme padding on
                // each axis. With cellWidth 50, ColSpan 2 and padding 3, the width is 94.
                info.Control.Location = new Point(info.Column * cellWidth, info.Row * cellHeight);
                info.Control.Size = new Intermec.Printer.Size(cellWidth * info.ColSpan - Application2.Theme.Padding * 2,
                                                              cellHeight * info.RowSpan - Application2.Theme.Padding * 2);
            }
        }

        public override void OnGotFocus ()
        {
            // Focus entering the grid goes back to the child that was focused last, if there is
            // one.
            if (m_currentFocusable != null)
            {
                m_currentFocusable.OnGotFocus();
            }
        }

        public override void OnLeaveFocus ()
        {
            if (m_currentFocusable != null)
            {
                m_currentFocusable.OnLeaveFocus();
            }
        }

        public override bool OnKeyDown (KeyEventArgs e)
        {
            ThrowIfDisposed();

            // A key the focused child handles never moves the grid focus.
            if (m_currentFocusable != null && m_currentFocusable.OnKeyDown(e))
            {
                return true;
            }

            IFocusable next = null;
            int currentCol = m_currentCol;
            int currentRow = m_currentRow;
            // A move steps over the whole span of the focused control, from its edge, while the
            // current cell lies in it. From a 2-wide control at column 0, Right lands on column 2,
            // not on column 1 inside the same control, and Left from one at column 2 on column 1.
            int spanX = 1;
            int spanY = 1;
            int firstCol = m_currentCol;
            int firstRow = m_currentRow;
            if (m_currentFocusable != null)
            {
                // This only matches while the stored cell lies inside the focused control. After a
                // move onto an empty cell it finds nothing, so the next step counts from that cell
                // with span 1.
                ControlLayoutInfo info = m_layoutInfo.FirstOrDefault(x => x.Control == m_currentFocusable &&
                    (x.Column <= m_currentCol) && (m_currentCol <= x.Column + (x.ColSpan - 1)) && (x.Row <= m_currentRow) && (m_currentRow <= x.Row + (x.RowSpan - 1)));
                if (info != null)
                {
                    spanX = info.ColSpan;
                    spanY = info.RowSpan;
                    firstCol = info.Column;
                    firstRow = info.Row;
                }
            }
            // Left and Right keep the current row, and Up and Down keep the current column. A move
            // out of a tall control therefore stays on the row the user is on.
            switch (e.KeyChar)
            {
                case (int) Keys.Left:
                    // The out arguments write m_currentCol and m_currentRow directly. The position
                    // moves even when the target cell has no focusable control, and focus then
                    // stays where it was.
                    next = GetNextControl(firstCol - 1, m_currentRow, out m_currentCol, out m_currentRow);
                    break;
                case (int) Keys.Right:
                    next = GetNextControl(firstCol + spanX, m_currentRow, out m_currentCol, out m_currentRow);
                    break;
                case (int) Keys.Up:
                    next = GetNextControl(m_currentCol, firstRow - 1, out m_currentCol, out m_currentRow);
                    break;
                case (int) Keys.Down:
                    next = GetNextControl(m_currentCol, firstRow + spanY, out m_currentCol, out m_currentRow);
                    break;
                default:
                    return false;
            }
            // currentCol and currentRow are the copies taken before the move.
            Log.Print("left currentCol {0}, currentRow {1}, currenColRes {2}, currentRowRes {3}, hasFocusable {4}", currentCol, currentRow, m_currentCol, m_currentRow, next != null);
            if (next != null)
            {
                // At a grid edge the clamped cell can fall inside the same control. In that case
                // no leave or got-focus calls are made.
                if (ReferenceEquals(next, m_currentFocusable))
                {
                    return true;
                }

                if (m_currentFocusable != null)
                {
                    m_currentFocusable.OnLeaveFocus();
                }

                next.OnGotFocus();
                m_currentFocusable = next;
                OnCurrentFocusedChanged();
            }
            // Arrow keys count as handled even when focus does not change.
            return true;
        }

        public override bool OnKeyUp (KeyEventArgs e)
        {
            if (m_currentFocusable != null && m_currentFocusable.OnKeyUp(e))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only controls that implement IFocusable can be found, and a cell covered by a span
        /// matches its control.
        /// </summary>
        private IFocusable GetControl(int col, int row)
        {
            var info = m_layoutInfo.Where(x => x.Control is IFocusable)
                .FirstOrDefault(x => (x.Column <= col) && (col <= x.Column + (x.ColSpan - 1)) && (x.Row <= row) && (row <= x.Row + (x.RowSpan - 1)));
            return info != null ? info.Control as IFocusable : null;
        }

        private IFocusable GetNextControl (int col, int row, out int colRes, out int rowRes)
        {
            // Clamps into the grid: -1 becomes 0, and 5 in a 4-column grid becomes 3.
            int _col = (col < 0) ? 0 : (col < ColumnCount) ? col : ColumnCount - 1;
            int _row = (row < 0) ? 0 : (row < RowCount) ? row : RowCount - 1;
            colRes = _col;
            rowRes = _row;
            return GetControl(_col, _row);
        }

        #region ControlLayoutInfo
        /// <summary>
        /// A cell and span for one control. Both spans default to 1 and must stay positive.
        /// </summary>
        public class ControlLayoutInfo
        {
            private int m_rowSpan = 1;
            private int m_colSpan = 1;

            #region Properties
            public int Column { get; set; }

            public int Row { get; set; }

            public int RowSpan
            {
                get { return m_rowSpan; }
                set
                {
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException("RowSpan can't be <= 0!");
                    }
                    m_rowSpan = value;
                }
            }

            public int ColSpan
            {
                get { return m_colSpan; }
                set
                {
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException("ColSpan can't be <= 0!");
                    }
                    m_colSpan = value;
                }
            }

            public Control Control { get; set; }
            #endregion

            /// <summary>
            /// Checks the last row and column the control covers. Column 2 with ColSpan 2 fits a
            /// 4-column grid (3 &lt; 4), but column 3 with ColSpan 2 fails (4 &lt; 4 is false).
            /// </summary>
            public void CheckPosition (GridLayout gridLayout)
            {
                bool rowOk = (Row + (RowSpan - 1)) < gridLayout.RowCount;
                bool colOk = (Column + (ColSpan - 1)) < gridLayout.ColumnCount;

                if (!rowOk || !colOk)
                {
                    string msg = string.Format("Element positon in GridLayout out of Grid! " +
                                               "(Col = {0}, ColSpan = {1}, Row = {2}, RowSpan = {3}, ColumnCount = {4}, RowCount = {5}",
                                               Column, ColSpan, Row, RowSpan, gridLayout.ColumnCount, gridLayout.RowCount);
                    throw new ArgumentOutOfRangeException(msg);
                }
            }
        }
        #endregion
    }
}
