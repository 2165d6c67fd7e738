// Stands in for DevExpress WinForms: DevExpress.XtraBars' bar items, each shown as ToolStrip items (buttons,
// menu items, labels, hosted editors) that follow the item's properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemPaintStyle { Standard, CaptionGlyph }

    public enum BarButtonStyle { Default, DropDown }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public class BarItemImageOptions
    {
        private readonly Action m_changed;
        private SvgImage m_svgImage;

        internal BarItemImageOptions(Action changed)
        {
            m_changed = changed;
        }

        public SvgImage SvgImage
        {
            get => m_svgImage;
            set { m_svgImage = value; m_changed(); }
        }
    }

    /// <summary>
    /// A command that bars and menus link to. Every link is shown by ToolStrip items of its own, and a
    /// change of Caption, Enabled, the glyph or the paint style reaches all of them.
    /// </summary>
    public abstract class BarItem : Component
    {
        private readonly List<ToolStripItem> m_shown = new List<ToolStripItem>();
        private string m_caption;
        private bool m_enabled = true;
        private BarItemPaintStyle m_paintStyle;
        private Image m_glyph;

        protected BarItem()
        {
            ImageOptions = new BarItemImageOptions(() =>
            {
                m_glyph = ImageOptions.SvgImage?.Render(16, 16);
                ShowAll();
            });
        }

        public string Caption { get => m_caption; set { m_caption = value; ShowAll(); } }

        public bool Enabled { get => m_enabled; set { m_enabled = value; ShowAll(); } }

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>CaptionGlyph shows the caption beside the glyph; Standard shows the glyph alone when there is one.</summary>
        public BarItemPaintStyle PaintStyle { get => m_paintStyle; set { m_paintStyle = value; ShowAll(); } }

        public BarItemImageOptions ImageOptions { get; }

        internal ToolStripItem[] CreateToolStripItems(bool inMenu)
        {
            ToolStripItem[] items = NewToolStripItems(inMenu);
            m_shown.AddRange(items);
            ShowAll();
            return items;
        }

        protected abstract ToolStripItem[] NewToolStripItems(bool inMenu);

        protected void ShowAll()
        {
            foreach (ToolStripItem item in m_shown)
                Show(item);
        }

        protected virtual void Show(ToolStripItem item)
        {
            item.Text = Caption;
            item.Enabled = Enabled;
            item.Image = m_glyph;
            item.DisplayStyle = m_glyph == null ? ToolStripItemDisplayStyle.Text
                : PaintStyle == BarItemPaintStyle.CaptionGlyph || item is ToolStripMenuItem ? ToolStripItemDisplayStyle.ImageAndText
                : ToolStripItemDisplayStyle.Image;
        }
    }

    /// <summary>A button; with ButtonStyle DropDown and a DropDownControl, a split button whose arrow opens that menu.</summary>
    public class BarButtonItem : BarItem
    {
        /// <summary>
        /// Border is stored here but nothing reads it, whereas in DevExpress it sets the border
        /// drawn around the item.
        /// </summary>
        public BorderStyles Border { get; set; }

        public BarButtonStyle ButtonStyle { get; set; }

        public PopupMenu DropDownControl { get; set; }

        /// <summary>
        /// ItemClick exists here on BarButtonItem only. DevExpress declares ItemClick on BarItem,
        /// so clicks on every item kind, check items included, raise it.
        /// </summary>
        public event ItemClickEventHandler ItemClick;

        protected override ToolStripItem[] NewToolStripItems(bool inMenu)
        {
            if (!inMenu && ButtonStyle == BarButtonStyle.DropDown && DropDownControl != null)
            {
                var split = new ToolStripSplitButton { DropDown = DropDownControl.Menu };
                split.ButtonClick += OnClick;
                return new ToolStripItem[] { split };
            }
            ToolStripItem item = inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            item.Click += OnClick;
            return new[] { item };
        }

        private void OnClick(object sender, EventArgs e) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }

    /// <summary>A button that stays pressed while Checked; a click flips Checked.</summary>
    public class BarCheckItem : BarItem
    {
        private bool m_checked;

        public bool Checked
        {
            get => m_checked;
            set
            {
                if (m_checked == value)
                    return;
                m_checked = value;
                ShowAll();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this));
            }
        }

        /// <summary>The same as Checked, for data binding.</summary>
        public bool BindableChecked { get => Checked; set => Checked = value; }

        public event ItemClickEventHandler CheckedChanged;

        protected override ToolStripItem[] NewToolStripItems(bool inMenu)
        {
            ToolStripItem item = inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            // A click here only flips Checked and so raises CheckedChanged. A DevExpress
            // BarCheckItem also raises ItemClick on a click, which this stub cannot do.
            item.Click += (s, e) => Checked = !Checked;
            return new[] { item };
        }

        protected override void Show(ToolStripItem item)
        {
            base.Show(item);
            if (item is ToolStripButton button)
                button.Checked = Checked;
            else if (item is ToolStripMenuItem menuItem)
                menuItem.Checked = Checked;
        }
    }

    /// <summary>A caption (CaptionGlyph) and an editor built from Edit, EditWidth wide, that shows and sets EditValue.</summary>
    public class BarEditItem : BarItem
    {
        private readonly List<IEditValue> m_editors = new List<IEditValue>();
        private object m_editValue;
        private bool m_showingValue;

        public RepositoryItem Edit { get; set; }

        public int EditWidth { get; set; }

        public object EditValue
        {
            get => m_editValue;
            set
            {
                if (Equals(m_editValue, value))
                    return;
                m_editValue = value;
                m_showingValue = true;
                m_editors.ForEach(e => e.EditValue = value);
                m_showingValue = false;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler EditValueChanged;

        protected override ToolStripItem[] NewToolStripItems(bool inMenu)
        {
            Control control = Edit.CreateEditor();
            if (EditWidth > 0)
                control.Width = EditWidth;
            var editor = (IEditValue)control;
            m_showingValue = true;
            editor.EditValue = m_editValue;
            m_showingValue = false;
            editor.EditValueChanged += (s, e) =>
            {
                if (!m_showingValue)
                    EditValue = editor.EditValue;
            };
            m_editors.Add(editor);
            var host = new EditorHost(control);
            return PaintStyle == BarItemPaintStyle.CaptionGlyph ? new ToolStripItem[] { new ToolStripLabel(), host } : new ToolStripItem[] { host };
        }

        protected override void Show(ToolStripItem item)
        {
            if (item is ToolStripControlHost)
                item.Enabled = Enabled;
            else
                base.Show(item);
        }
    }

    /// <summary>Hosts an editor at the size it was given (Mono's host would shrink it to its preferred size).</summary>
    internal sealed class EditorHost : ToolStripControlHost
    {
        private readonly Size m_size;

        public EditorHost(Control editor) : base(editor)
        {
            m_size = editor.Size;
        }

        public override Size GetPreferredSize(Size constrainingSize) => m_size;
    }

    /// <summary>A caption that does nothing when clicked.</summary>
    public class BarStaticItem : BarItem
    {
        protected override ToolStripItem[] NewToolStripItems(bool inMenu)
            => new[] { inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripLabel() };
    }
}
