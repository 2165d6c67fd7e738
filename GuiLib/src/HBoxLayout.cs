/*
 * Lines up child controls left to right, each at its preferred width and stretched to the layout's
 * height less a margin at top and bottom. The layout is rebuilt whenever the size changes.
 */
using System.Linq;

namespace GuiLib
{
    public class HBoxLayout : Layout
    {
        public HBoxLayout ()
        {
        }

        protected override void OnSizeChanged ()
        {
            base.OnSizeChanged();

            int x = Application2.Theme.Margin;
            for (int i = 0; i < Controls.Count; i++)
            {
                Control control = Controls[i];
                control.Location = new Intermec.Printer.Point(x, Application2.Theme.Margin);
                control.Size = new Intermec.Printer.Size(control.PreferredSize().Width, Size.Height - Application2.Theme.Margin * 2);
                x += control.PreferredSize().Width + Application2.Theme.Margin;
            }
        }

        public override Intermec.Printer.Size PreferredSize ()
        {
            // With no children, Max throws InvalidOperationException. For widths 40 and 60 with
            // margin 5, the total width is 5 + 45 + 65 + 5 = 120.
            int height = Application2.Theme.Margin + Controls.Max(c => c.PreferredSize().Height) + Application2.Theme.Margin;
            int width = Application2.Theme.Margin + Controls.Select(c => c.PreferredSize().Width + Application2.Theme.Margin).Sum() + Application2.Theme.Margin;
            return new Intermec.Printer.Size(width, height);
        }
    }
}
