/*
 * Draws a progress bar straight onto the canvas as one filled rectangle inside a four-line frame,
 * instead of through child controls. Every change to these canvas objects is passed to
 * Application2.InvokeAction. The objects start on the invisible layer, are added to the canvas on
 * a layer derived from the control's own when it becomes visible, and are removed when it is
 * hidden. They are removed and disposed together with the control. Each layout pass moves the
 * frame to the control's screen position and sizes the fill from Value.
 */
using Intermec.Printer;
using Intermec.Printer.UI;
using static Intermec.Printer.UI.Canvas;

namespace GuiLib
{
    public class ProgressBar : Control
    {
        private int m_value;

        public ProgressBar()
        {
            // The canvas fields are initialised before this body runs, even though they are
            // declared further down, so the queued action can use them.
            Application2.InvokeAction(() =>
            {
                m_progress.Color = Application2.Theme.Foreground;
                m_progress.Layer = Application2.INVISIBLE_LAYER;

                m_leftLine.Color = Application2.Theme.Foreground;
                m_leftLine.Layer = Application2.INVISIBLE_LAYER;

                m_rightLine.Color = Application2.Theme.Foreground;
                m_rightLine.Layer = Application2.INVISIBLE_LAYER;

                m_topLine.Color = Application2.Theme.Foreground;
                m_topLine.Layer = Application2.INVISIBLE_LAYER;

                m_bottomLine.Color = Application2.Theme.Foreground;
                m_bottomLine.Layer = Application2.INVISIBLE_LAYER;
            });
        }

        /// <summary>
        /// Base disposal runs first, and each canvas object is removed from the canvas before it is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Application2.InvokeAction(() =>
                {
                    Application2.Canvas.RemoveObject(m_progress);
                    m_progress.Dispose();

                    Application2.Canvas.RemoveObject(m_leftLine);
                    m_leftLine.Dispose();

                    Application2.Canvas.RemoveObject(m_rightLine);
                    m_rightLine.Dispose();

                    Application2.Canvas.RemoveObject(m_topLine);
                    m_topLine.Dispose();

                    Application2.Canvas.RemoveObject(m_bottomLine);
                    m_bottomLine.Dispose();
                });
            }
        }
        
        /// <summary>
        /// Percentage of the bar to fill. A change queues a relayout and raises a Value property
        /// change, while an equal value does neither.
        /// </summary>
        public int Value
        {

            get
            {
                return m_value;
            }
            set
            {
                if (m_value == value)
                    return;

                m_value = value;

                Application2.InvokeAction(UpdateLayout);

                OnPropertyChanged("Value");
            }
        }

        #region Events

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();

            Application2.InvokeAction(() =>
            {
                // All five objects share one layer: VISIBLE_BASE_LAYER plus the control's layer
                // while it is visible.
                m_progress.Layer =
                m_bottomLine.Layer =
                m_topLine.Layer =
                m_rightLine.Layer =
                m_leftLine.Layer =
                    (Visible ? Application2.VISIBLE_BASE_LAYER + this.GetLayer() : Application2.INVISIBLE_LAYER);

                if (Visible)
                {
                    Application2.Canvas.AddObject(m_progress);
                    Application2.Canvas.AddObject(m_leftLine);
                    Application2.Canvas.AddObject(m_rightLine);
                    Application2.Canvas.AddObject(m_topLine);
                    Application2.Canvas.AddObject(m_bottomLine);
                }
                else
                {
                    Application2.Canvas.RemoveObject(m_progress);
                    Application2.Canvas.RemoveObject(m_leftLine);
                    Application2.Canvas.RemoveObject(m_rightLine);
                    Application2.Canvas.RemoveObject(m_topLine);
                    Application2.Canvas.RemoveObject(m_bottomLine);
                }
            });
        }

        protected override void UpdateLayoutProtected()
        {
            base.UpdateLayoutProtected();

            Application2.InvokeAction(() =>
            {
                // The lines use screen coordinates, because the canvas objects are not children of
                // any control.
                var point = PointToScreen(Location);
                var size = Size;

                m_leftLine.Point = point;
                m_leftLine.EndPoint = new Point(point.X, point.Y + size.Height);

                m_rightLine.Point = new Point(point.X + size.Width, point.Y);
                m_rightLine.EndPoint = new Point(point.X + size.Width, point.Y + size.Height);

                m_topLine.Point = point;
                m_topLine.EndPoint = new Point(point.X + size.Width, point.Y);

                m_bottomLine.Point = new Point(point.X, point.Y + size.Height);
                m_bottomLine.EndPoint = new Point(point.X + size.Width, point.Y + size.Height);

                // The fill sits 1 pixel inside the frame on each side. With a width of 102 and a
                // Value of 50, the bar area is 100 wide and the fill is 50; integer division
                // rounds a partial pixel down.
                var barWidth = size.Width - 2;

                var newSize = new Size((m_value == 0) ? 0 : m_value * barWidth / 100, size.Height - 2);
                var newPoint = new Point(point.X + 1, point.Y + 1);

                m_progress.Size = newSize;
                m_progress.Point = newPoint;
            });
        }

        #endregion

        private Rectangle m_progress = new Rectangle(0, 0, 0, 0);

        private Line m_leftLine = new Line(0, 0, 0, 0);

        private Line m_rightLine = new Line(0, 0, 0, 0);

        private Line m_topLine = new Line(0, 0, 0, 0);

        private Line m_bottomLine = new Line(0, 0, 0, 0);
    }
}
