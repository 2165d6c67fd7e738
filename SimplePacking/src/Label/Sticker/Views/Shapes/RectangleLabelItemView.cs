/*
 * Draws the rectangle outline over the Width by Height box at the content origin with the inset
 * pen, so a thicker line grows inward rather than past the box.
 */
using System.Drawing;
using Common;
using Common.Label;

namespace SimplePacking.Label.Sticker.Views.Shapes
{
    public class RectangleLabelItemView : ShapeLabelItemView
    {
        public RectangleLabelItemView(Project project, RectangleLabelItem rectangleLabelItem) : base(project, rectangleLabelItem)
        {
        }

        protected override void DrawContent(Graphics g)
        {
            using (var pen = OutlinePen(LineWidth))
                g.DrawRectangle(pen, 0, 0, Width, Height);
        }
    }
}
