// Stands in for DevExpress WinForms: DevExpress.XtraBars' bar manager, bars and pop-up menus, on ToolStrips.
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.StandIn;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarCanDockStyle { Top }

    public enum BarDockStyle { None, Left, Top, Right, Bottom }

    /// <summary>
    /// Holds the bars and their items. When its initialisation ends, each bar becomes a ToolStrip in the
    /// dock control on the bar's side.
    /// </summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container)
        {
            container.Add(this);
        }

        public bool AllowCustomization { get; set; } = true;

        public NotifyingList<Bar> Bars { get; } = new NotifyingList<Bar>();

        public NotifyingList<BarDockControl> DockControls { get; } = new NotifyingList<BarDockControl>();

        /// <summary>The form or control whose edges the dock controls sit on.</summary>
        public Control Form { get; set; }

        public NotifyingList<BarItem> Items { get; } = new NotifyingList<BarItem>();

        public int MaxItemId { get; set; }

        public NotifyingList<RepositoryItem> RepositoryItems { get; } = new NotifyingList<RepositoryItem>();

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit()
        {
            foreach (Bar bar in Bars.OrderBy(b => b.DockRow).ThenBy(b => b.DockCol))
                DockControls.FirstOrDefault(d => d.Dock.ToString() == bar.DockStyle.ToString())?.AddBar(bar.CreateToolStrip());
        }
    }

    /// <summary>One edge of the form that bars dock on; it is as high (or wide) as the bars it holds.</summary>
    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }

        internal void AddBar(ToolStrip strip)
        {
            bool across = Dock == DockStyle.Top || Dock == DockStyle.Bottom;
            strip.Dock = across ? DockStyle.Top : DockStyle.Left;
            if (!across)
                strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            Controls.Add(strip);
            if (across)
                Height = Controls.Cast<Control>().Sum(c => c.PreferredSize.Height);
            else
                Width = Controls.Cast<Control>().Sum(c => c.PreferredSize.Width);
        }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;

        /// <summary>False hides the bar's drag grip.</summary>
        public bool DrawDragBorder { get; set; } = true;
    }

    /// <summary>A toolbar: its items' links, shown as a ToolStrip.</summary>
    public class Bar
    {
        public string BarName { get; set; }

        public string Text { get; set; }

        public BarCanDockStyle CanDockStyle { get; set; }

        public BarDockStyle DockStyle { get; set; }

        public int DockCol { get; set; }

        public int DockRow { get; set; }

        public NotifyingList<LinkPersistInfo> LinksPersistInfo { get; } = new NotifyingList<LinkPersistInfo>();

        public BarOptions OptionsBar { get; } = new BarOptions();

        internal ToolStrip CreateToolStrip()
        {
            var strip = new ToolStrip { Text = Text, GripStyle = OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden };
            LinkPersistInfo.Fill(strip.Items, LinksPersistInfo, false);
            return strip;
        }
    }

    /// <summary>An item's place on a bar or menu; BeginGroup puts a separator before it.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false)
        {
        }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        internal BarItem Item { get; }

        internal bool BeginGroup { get; }

        internal static void Fill(ToolStripItemCollection items, NotifyingList<LinkPersistInfo> links, bool inMenu)
        {
            foreach (LinkPersistInfo link in links)
            {
                if (link.BeginGroup && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                items.AddRange(link.Item.CreateToolStripItems(inMenu));
            }
        }
    }

    /// <summary>A menu of item links, shown as a ContextMenuStrip (the drop-down of a BarButtonItem).</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip m_menu;

        public PopupMenu(IContainer container)
        {
            container.Add(this);
        }

        public NotifyingList<LinkPersistInfo> LinksPersistInfo { get; } = new NotifyingList<LinkPersistInfo>();

        public BarManager Manager { get; set; }

        public string Name { get; set; }

        internal ToolStripDropDown Menu
        {
            get
            {
                if (m_menu == null)
                {
                    m_menu = new ContextMenuStrip();
                    LinkPersistInfo.Fill(m_menu.Items, LinksPersistInfo, true);
                }
                return m_menu;
            }
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_menu?.Dispose();
            base.Dispose(disposing);
        }
    }
}
