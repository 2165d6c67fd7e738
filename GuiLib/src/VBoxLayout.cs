using System.Collections.Generic;
using System.Linq;
using Intermec.Printer;

namespace GuiLib
{
    /// <summary>
    /// Stacks child controls top to bottom, each stretched to the layout width minus a margin on
    /// both sides.
    /// </summary>
    public class VBoxLayout : Layout
    {
        public VBoxLayout()
        {
        }

        public VBoxLayout(IEnumerable<Control> items)
        {
            // Children keep the order of the given sequence, which is also their top-to-bottom
            // order on screen.
            items.ToList().ForEach(Controls.Add);
        }

        protected override void UpdateLayoutProtected()
        {
            base.UpdateLayoutProtected();

            // Running top edge: one margin above the first child, then each child's height plus
            // one margin. With margin 4 and heights 20 and 30, children sit at y=4 and y=28.
            int y = Application2.Theme.Margin;
            for (int i = 0; i < Controls.Count; i++)
            {
                var c = Controls[i];
                
                c.Location = new Point(Application2.Theme.Margin, y);
                c.Size = new Size(Size.Width - (Application2.Theme.Margin * 2), c.PreferredSize().Height);
                y += c.PreferredSize().Height + Application2.Theme.Margin;
            }
        }

        public override Size PreferredSize()
        {
            // Max throws on an empty sequence, so this needs at least one child.
            int width = Application2.Theme.Margin + Controls.Max(c => c.PreferredSize().Width) + Application2.Theme.Margin;
            // Each child adds its height plus one margin, and one more margin is added on top, as
            // the layout pass places them. With margin 4 and heights 20 and 30, height is 4+24+34=62.
            int height = Application2.Theme.Margin + Controls.Sum(c => c.PreferredSize().Height + Application2.Theme.Margin);

            return new Size(width, height);
        }
    }
}
