/*
 * A line is drawn straight in label coordinates: its content size is empty and its transform is
 * the identity, so X, Y and X1, Y1 are the two ends as stored. Bounds, Resize and Move are
 * overridden to work on both end points instead of an anchor and a size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Common;
using Common.Label;

namespace SimplePacking.Label.Sticker.Views.Shapes
{
    /// <summary>
    /// A line runs from X, Y to X1, Y1, both in label pixels, so alignment and direction do not
    /// move it.
    /// </summary>
    public class LineLabelItemView : BaseView
    {
        private readonly LineLabelItem m_item;

        public LineLabelItemView(Project project, LineLabelItem lineLabelItem) : base(project, lineLabelItem)
        {
            m_item = lineLabelItem;
        }

        [Category("Линия"), UnitDisplayName("X1"), TypeConverter(typeof(PointToUnitTypeConverterX))]
        public int X1
        {
            get => m_item.X1;
            set => m_item.X1 = value;
        }

        [Category("Линия"), UnitDisplayName("Y1"), TypeConverter(typeof(PointToUnitTypeConverterY))]
        public int Y1
        {
            get => m_item.Y1;
            set => m_item.Y1 = value;
        }

        [Category("Линия"), DisplayName("Толщина линии")]
        public int LineWidth
        {
            get => m_item.LineWidth;
            set => m_item.LineWidth = value;
        }

        /// <summary>
        /// Empty because the line has no box of its own; Bounds is overridden, so the base box is
        /// not used.
        /// </summary>
        protected override Size ContentSize => Size.Empty;

        protected override Matrix GetTransform()
        {
            // The identity transform makes DrawContent's coordinates label coordinates, which is
            // why Alignment and Direction have no effect.
            return new Matrix();
        }

        protected override void DrawContent(Graphics g)
        {
            // Pen width is clamped to at least 1 so a LineWidth of 0 still draws.
            using (var pen = new Pen(Color.Black, Math.Max(1, m_item.LineWidth)))
                g.DrawLine(pen, m_item.X, m_item.Y, m_item.X1, m_item.Y1);
        }

        public override RectangleF Bounds
        {
            get
            {
                var rect = RectangleF.FromLTRB(Math.Min(m_item.X, m_item.X1), Math.Min(m_item.Y, m_item.Y1), Math.Max(m_item.X, m_item.X1), Math.Max(m_item.Y, m_item.Y1));
                // Inflated by half the line width, at least 2, so a thin or axis-parallel line
                // still has an area to hit; LineWidth 10 adds 5 on each side.
                rect.Inflate(Math.Max(2, m_item.LineWidth / 2f), Math.Max(2, m_item.LineWidth / 2f));
                return rect;
            }
        }

        /// <summary>
        /// The handle drags the end X1, Y1 when it is the lower right one, else the start.
        /// </summary>
        public override void Resize(int dx, int dy)
        {
            // For example X 10, X1 50 and dx 5 give X1 55; with X 50 and X1 10 the same dx moves X
            // to 55.
            if (m_item.X1 >= m_item.X)
                m_item.X1 += dx;
            else
                m_item.X += dx;
            if (m_item.Y1 >= m_item.Y)
                m_item.Y1 += dy;
            else
                m_item.Y += dy;
        }

        public override void Move(int dx, int dy)
        {
            // The base moves the start, and the end is moved by the same amount so the line keeps
            // its length and direction.
            base.Move(dx, dy);
            m_item.X1 += dx;
            m_item.Y1 += dy;
        }
    }
}
