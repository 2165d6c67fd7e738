/*
 * Paints a rectangle cut by its diagonal from bottom-left to top-right, with the upper-left
 * triangle labelled "мм" for millimetres and the lower-right one "дюйм" for inches. OnResize
 * rebuilds both triangles in client coordinates, the mouse handlers hit-test them with
 * IsInPolygon, and OnPaint fills the current mode's triangle and, over it, the hovered one. A left
 * click sets Mode, which repaints and raises ModeChanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SimplePacking.Label.Sticker;

namespace SimplePacking.Label
{
    /// <summary>
    /// Контрол, обеспечивающий выбор единиц измерения
    /// </summary>
    public partial class UnitsSelector : UserControl
    {
        public event EventHandler ModeChanged;

        public Ruler.Modes Mode
        {
            get { return m_mode; }
            set
            {
                // Setting the current value again neither repaints nor raises ModeChanged.
                if (m_mode == value)
                    return;
                m_mode = value;
                Invalidate();

                if (ModeChanged != null)
                    ModeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Millimetres is the starting mode, so the upper-left triangle is filled before any click.
        /// </summary>
        private Ruler.Modes m_mode = Ruler.Modes.Millimetres;
        
        private PointF[] m_hoveredPolygon;
        private PointF[] m_mmPolygon;
        private PointF[] m_inchPolygon;

        public UnitsSelector()
        {
            InitializeComponent();
        }
        protected override void OnResize(EventArgs e)
        {
            // Width-1 and Height-1 keep the vertices on the pixels of the drawn border. For a
            // 40×20 control this gives (0,19), (39,0) and (0,0).
            m_mmPolygon = new[]
            {
                new PointF(0,         Height-1), 
                new PointF(Width-1,   0),
                new PointF(0,         0)
            };
            m_inchPolygon = new[] 
            {
                new PointF(0,         Height-1), 
                new PointF(Width-1,   0), 
                new PointF(Width-1,   Height-1)
            };

            base.OnResize(e);
        }
        protected override void OnLoad(EventArgs e)
        {
            // Double buffering removes flicker from the full repaint on each hover change.
            DoubleBuffered = true;
            base.OnLoad(e);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (e.Button == MouseButtons.Left)
            {
                var point = new PointF(e.Location.X, e.Location.Y);
                // The millimetre triangle is tested first, so a point on the shared diagonal
                // selects millimetres.
                if (IsInPolygon(m_mmPolygon, point))
                    Mode = Ruler.Modes.Millimetres;
                else if (IsInPolygon(m_inchPolygon, point))
                    Mode = Ruler.Modes.Inches;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var point = new PointF(e.Location.X, e.Location.Y);
            var oldHoveredPolygon = m_hoveredPolygon;
            if (IsInPolygon(m_mmPolygon, point))
                m_hoveredPolygon = m_mmPolygon;
            else if (IsInPolygon(m_inchPolygon, point))
                m_hoveredPolygon = m_inchPolygon;
            else
                m_hoveredPolygon = null;

            // Repaints only when the hovered triangle changes, not on every mouse move.
            if (oldHoveredPolygon != m_hoveredPolygon)
                Invalidate();

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_hoveredPolygon = null;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Until the first resize builds the triangles, only the base painting is done.
            if (m_mmPolygon == null || m_inchPolygon == null)
                return;

            var gs = e.Graphics.Save();
            var pen = new Pen(ForeColor);
            var textBrush = new SolidBrush(ForeColor);
            var brush = new SolidBrush(Color.Goldenrod);
            var hoveredBrush = new SolidBrush(Color.Gold);
            var backgroundBrush = new SolidBrush(Color.LemonChiffon);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
            // The hovered triangle is filled afterwards in a lighter colour, so hovering the
            // selected triangle hides its selected fill.
            e.Graphics.FillPolygon(brush, m_mode == Ruler.Modes.Inches ? m_inchPolygon : m_mmPolygon);

            if (m_hoveredPolygon != null)
                e.Graphics.FillPolygon(hoveredBrush, m_hoveredPolygon);

            e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            e.Graphics.DrawLine(pen, 0, Height - 1, Width - 1, 0);

            var mmTextSize = e.Graphics.MeasureString("мм", Font);
            // Each label is centred on a fixed fraction of the size, 25% for "мм" and 70% for
            // "дюйм", so both stay inside their triangles.
            e.Graphics.DrawString("мм", Font, textBrush, Width * 0.25f - mmTextSize.Width * 0.5f, Height * 0.25f - mmTextSize.Height * 0.5f);
            var inchTextSize = e.Graphics.MeasureString("дюйм", Font);
            e.Graphics.DrawString("дюйм", Font, textBrush, Width * 0.7f - inchTextSize.Width * 0.5f, Height * 0.7f - inchTextSize.Height * 0.5f);

            e.Graphics.Restore(gs);
            pen.Dispose();
            textBrush.Dispose();
            brush.Dispose();
            hoveredBrush.Dispose();
            backgroundBrush.Dispose();
        }

        private static bool IsInPolygon(PointF[] poly, PointF point)
        {
            // Each value is the cross product of an edge from poly[i] to the next vertex with the
            // vector from poly[i] to the point; its sign tells which side of the edge the point is
            // on. The edge back to the first vertex is not included. Example for 40×20 and point
            // (5,5): the millimetre triangle gives -451 and -195, the same sign, so the point is
            // inside. The inch triangle gives -451 and 646, different signs, so it is outside.
            var list = poly
                .Skip(1)
                .Select((p, i) =>
                    (point.Y - poly[i].Y) * (p.X - poly[i].X) -
                    (point.X - poly[i].X) * (p.Y - poly[i].Y)).ToList();

            // float.Epsilon is the smallest positive float, so this catches only an exact zero, a
            // point on an edge line, which counts as inside.
            if (list.Any(p => Math.Abs(p) < float.Epsilon))
                return true;

            // Any sign change between neighbouring edges means the point is outside.
            for (var i = 1; i < list.Count(); i++)
                if (list[i] * list[i - 1] < 0)
                    return false;


            return true;
        }
    }
}
