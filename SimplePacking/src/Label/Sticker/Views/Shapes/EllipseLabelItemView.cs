/*
 * Draws the ellipse inside the Width by Height box at the content origin with the inset pen, so
 * the line width grows inward and the outline stays in the box.
 */
using System.Drawing;
using Common;
using Common.Label;

namespace SimplePacking.Label.Sticker.Views.Shapes
{
    public class EllipseLabelItemView : ShapeLabelItemView
    {
        public EllipseLabelItemView(Project project, EllipseLabelItem ellipseLabelItem) : base(project, ellipseLabelItem)
        {
        }

        protected override void DrawContent(Graphics g)
        {
            using (var pen = OutlinePen(LineWidth))
                g.DrawEllipse(pen, 0, 0, Width, Height);
        }
    }
}
