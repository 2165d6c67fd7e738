/*
 * Gives rectangle and ellipse views their shared Width, Height and LineWidth grid properties, the
 * content size from Width and Height and a resize that changes both. The subclass only draws the
 * outline.
 */
using System.ComponentModel;
using System.Drawing;
using Common;
using Common.Label;

namespace SimplePacking.Label.Sticker.Views.Shapes
{
    /// <summary>
    /// A rectangle or an ellipse: both items have Width, Height and LineWidth of the same meaning.
    /// </summary>
    public abstract class ShapeLabelItemView : BaseView
    {
        /// <summary>
        /// dynamic resolves Width, Height and LineWidth on the item's runtime type, so any item
        /// passed in must have those members as int or the access throws at run time.
        /// </summary>
        private readonly dynamic m_shape;

        protected ShapeLabelItemView(Project project, LabelItem shape) : base(project, shape)
        {
            m_shape = shape;
        }

        [Category("Фигура"), UnitDisplayName("Ширина"), TypeConverter(typeof(PointToUnitTypeConverterX))]
        public int Width
        {
            get => m_shape.Width;
            set => m_shape.Width = value;
        }

        [Category("Фигура"), UnitDisplayName("Высота"), TypeConverter(typeof(PointToUnitTypeConverterY))]
        public int Height
        {
            get => m_shape.Height;
            set => m_shape.Height = value;
        }

        [Category("Фигура"), DisplayName("Толщина линии")]
        public int LineWidth
        {
            get => m_shape.LineWidth;
            set => m_shape.LineWidth = value;
        }

        protected override Size ContentSize => new Size(Width, Height);

        public override void Resize(int dx, int dy)
        {
            // Each side is clamped to 1, so dragging the handle past the opposite edge leaves a
            // one-pixel shape instead of a negative size.
            Width = System.Math.Max(1, Width + dx);
            Height = System.Math.Max(1, Height + dy);
        }
    }
}
