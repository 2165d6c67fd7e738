/*
 * Shows a list of button items split into pages that fit the control's height, with an optional
 * pager row pinned to the bottom that holds previous and next buttons and a page label. Changes to
 * the Items collection add or remove the buttons as children, hook their clicks and then start a
 * layout pass. That pass rebuilds every page from scratch, places each item and returns to the
 * first page. UpdatePage then hides the items on the other pages and shows the current ones.
 * Keypad input moves between pages or items, and item clicks or the confirm key raise ItemSelected
 * with the chosen item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intermec.Printer;
using Intermec.Printer.UI;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using KeypadKeyEventArgs = Intermec.Printer.UI.Keypad.KeyEventArgs;

namespace GuiLib
{
    public class ListView : Frame, IFocusable
    {
        /// <summary>
        /// Carries the item that was clicked or confirmed with the keypad.
        /// </summary>
        public class ItemSelectedEventArgs : EventArgs
        {
            public readonly ListViewItem Item;
            public ItemSelectedEventArgs(ListViewItem item)
            {
                Item = item;
            }
        }
        public class ListViewItem : Button
        {
            public ListViewItem(string text)
            {
                Text = text;
            }
        }

        /// <summary>
        /// Pager row with a previous button, a label and a next button from left to right. The
        /// buttons only forward their clicks as PrevClicked and NextClicked; the list view decides
        /// what a page step means.
        /// </summary>
        private class ListViewItemControls : Frame
        {
            public event EventHandler<EventArgs> PrevClicked;

            public event EventHandler<EventArgs> NextClicked;

            private readonly Button m_prevButton = new Button();
            private readonly Button m_nextButton = new Button();
            private readonly Label m_pagerLabel = new Label();

            public ListViewItemControls()
            {
                m_prevButton.Text = "<";
                m_prevButton.Click += OnPrevButton_Click;

                m_nextButton.Text = ">";
                m_nextButton.Click += OnNextButton_Click;

                m_pagerLabel.Text = String.Empty;

                Controls.Add(m_prevButton);
                Controls.Add(m_nextButton);
                Controls.Add(m_pagerLabel);
            }

            public string Text
            {
                get
                {
                    return m_pagerLabel.Text;
                }
                set
                {
                    m_pagerLabel.Text = value;
                }
            }

            private void OnPrevButton_Click(object sender, EventArgs e)
            {
                if (PrevClicked != null)
                    PrevClicked(this, EventArgs.Empty);
            }

            private void OnNextButton_Click(object sender, EventArgs e)
            {
                if (NextClicked != null)
                    NextClicked(this, EventArgs.Empty);
            }

            /// <summary>
            /// Width is the three preferred widths plus one margin between each pair, and height is
            /// the tallest of the three. With buttons 20 wide, a label 60 wide and a margin of 6,
            /// this gives 112.
            /// </summary>
            public override Size PreferredSize()
            {
                var prevSize = m_prevButton.PreferredSize();
                var labelSize = m_pagerLabel.PreferredSize();
                var nextSize = m_nextButton.PreferredSize();

                return new Size(prevSize.Width + Application2.Theme.Margin + labelSize.Width + Application2.Theme.Margin + nextSize.Width,
                    new[] {prevSize.Height, labelSize.Height, nextSize.Height}.Max());
            }

            /// <summary>
            /// The buttons keep their preferred widths and the label takes what is left. With a
            /// width of 200, buttons 20 wide and a margin of 6, the label gets 148 pixels at x 26
            /// and the next button sits at x 180.
            /// </summary>
            protected override void UpdateLayoutProtected()
            {
                base.UpdateLayoutProtected();

                m_prevButton.Size = new Size(m_prevButton.PreferredSize().Width, Size.Height);
                m_nextButton.Size = new Size(m_nextButton.PreferredSize().Width, Size.Height);
                m_pagerLabel.Size = new Size(Size.Width - m_prevButton.Size.Width - Application2.Theme.Margin - m_nextButton.Size.Width - Application2.Theme.Margin, Size.Height);

                m_prevButton.Location = new Point(0, 0);
                m_pagerLabel.Location = new Point(m_prevButton.Size.Width + Application2.Theme.Margin, 0);
                m_nextButton.Location = new Point(m_pagerLabel.Location.X + m_pagerLabel.Size.Width + Application2.Theme.Margin, 0);
            }
        }

        public event EventHandler<EventArgs> CurrentItemChanged;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>
        /// Source of truth for the items; its CollectionChanged handler keeps the child controls
        /// and click handlers in step with it.
        /// </summary>
        private readonly ObservableCollection<ListViewItem> m_items = new ObservableCollection<ListViewItem>();

        /// <summary>
        /// Null when the list was built with showControls false; every use checks for that.
        /// </summary>
        private readonly ListViewItemControls m_controls;

        #region Paging

        /// <summary>
        /// One page of items. Page membership is rebuilt on each layout pass, so a page object only
        /// holds until the next pass.
        /// </summary>
        private class Page
        {
            public readonly List<ListViewItem> Items = new List<ListViewItem>();
        }

        private readonly List<Page> m_pages = new List<Page>();
        /// <summary>
        /// The page now shown; null until the first layout pass, so CurrentPage reports -1 until
        /// then.
        /// </summary>
        private Page m_currentPage;

        #endregion

        /// <summary>
        /// The default constructor always shows the pager row.
        /// </summary>
        public ListView()
        {
            m_items.CollectionChanged += OnItemsCollectionChanged;
            m_controls = new ListViewItemControls();
            m_controls.NextClicked += OnItemControls_NextClicked;
            m_controls.PrevClicked += OnItemControls_PrevClicked;
            Controls.Add(m_controls);
        }

        public ListView(bool showControls)
        {
            m_items.CollectionChanged += OnItemsCollectionChanged;
            if (showControls)
            {
                m_controls = new ListViewItemControls();
                m_controls.NextClicked += OnItemControls_NextClicked;
                m_controls.PrevClicked += OnItemControls_PrevClicked;
                Controls.Add(m_controls);
            }
        }

        #region Current Item

        ListViewItem m_focusedListViewItem;

        public ListViewItem CurrentItem
        {
            get
            {
                return m_focusedListViewItem;
            }
            set
            {
                // Assigning the same item does nothing and raises no event. Otherwise the old item
                // is told it lost focus before the new one is told it got focus.
                if (m_focusedListViewItem == value)
                    return;
                if (m_focusedListViewItem != null)
                    m_focusedListViewItem.OnLeaveFocus();
                m_focusedListViewItem = value;
                if (m_focusedListViewItem != null)
                    m_focusedListViewItem.OnGotFocus();
                OnCurrentItemChanged();
            }
        }

        private void OnCurrentItemChanged()
        {
            if (CurrentItemChanged != null)
                CurrentItemChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Controls

        public int CurrentPage
        {
            get
            {
                if (m_currentPage == null)
                    return -1;
                return m_pages.IndexOf(m_currentPage);
            }
            set
            {
                // Setting the page already shown is ignored. Any other value must be a valid index
                // into m_pages, because the list indexer below throws for anything else.
                var page = CurrentPage;
                if (page == value)
                    return;
                m_currentPage = m_pages[value];
                UpdatePage();
            }
        }

        public int PageCount
        {
            get
            {
                return m_pages.Count;
            }
        }

        #endregion

        #region Events
        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            UpdatePage();
        }
        #endregion

        /// <summary>
        /// Item visibility is only switched while the list is visible and a page exists. The pager
        /// label is refreshed either way with the 1-based page number and the page count, so page
        /// index 1 of three pages shows 2 and 3.
        /// </summary>
        private void UpdatePage()
        {
            if (this.Visible && m_currentPage != null)
            {
                // Hides every item that is not on the current page before the current page's items
                // are shown.
                var pageList = m_pages.Except(new[] {m_currentPage}).SelectMany(page => page.Items).ToList();
                pageList.ForEach(i => { i.Visible = false; });
                m_currentPage.Items.ForEach(i => { i.Visible = true; });
            }

            if (m_controls != null)
            {
                m_controls.Text = String.Format("{0} из {1}", CurrentPage + 1, PageCount);
            }
        }

        /// <summary>
        /// Items get the full width less a 2 pixel inset on each side and their preferred height.
        /// They are stacked from y 2 with a margin between them, and a new page starts when the
        /// next item would reach the page height, which leaves out the pager row.
        /// </summary>
        protected override void UpdateLayoutProtected()
        {
            m_pages.Clear();

            var pageHeight = Size.Height - ((m_controls == null) ? 0 : m_controls.Size.Height);
            var prevItemY = 2;

            // A first page always exists, so after layout PageCount is at least 1, even with no
            // items.
            var currentPage = new Page();
            m_pages.Add(currentPage);

            for (var i = 0; i < m_items.Count; i++)
            {
                var item = m_items[i];
                item.Size = new Size(this.Size.Width - 4, item.PreferredSize().Height);
                // With a page height of 100, a margin of 6 and items 30 high, the first item goes
                // at y 2 and the second at 38. The third would end at 110, so it starts a new page
                // at y 2. An item that fits no page still opens a new page; if it is the first
                // item, page 0 stays empty.
                if (prevItemY + item.Size.Height + Application2.Theme.Margin < pageHeight)
                {
                    item.Location = new Point(2, prevItemY);
                    prevItemY += item.Size.Height + Application2.Theme.Margin;
                }
                else
                {
                    currentPage = new Page();
                    m_pages.Add(currentPage);

                    prevItemY = 2;
                    item.Location = new Point(2, prevItemY);
                    prevItemY += item.Size.Height + Application2.Theme.Margin;
                }
                currentPage.Items.Add(item);
            }

            // Every layout pass returns to the first page, whatever page was shown before.
            m_currentPage = m_pages[0];
            UpdatePage();
        }

        private void OnItemControls_PrevClicked(object sender, EventArgs e)
        {
            PrevPage();
        }

        private void OnItemControls_NextClicked(object sender, EventArgs e)
        {
            NextPage();
        }

        /// <summary>
        /// Add, Remove, Replace (both) and Reset (Clear) add or remove child controls and click
        /// handlers; a removed item is hidden and stops being the current item. Move only changes
        /// the order, which the next layout pass takes.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace runs both this branch and the one below, so two layout passes run.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                (from x in e.NewItems.OfType<ListViewItem>() select x).ToList().ForEach(x =>
                {
                    Controls.Add(x);
                    x.Click += OnItemClick;
                });
                UpdateLayout();
            }
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace ||
                e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Clear names no old items: every item control still among the children was one.
                (from x in (e.OldItems ?? Controls.ToList()).OfType<ListViewItem>() select x).ToList().ForEach(x =>
                {
                    // On Reset the pager row is among the children, but it is not a ListViewItem,
                    // so the type filter keeps it. Clearing the current item first gives it its
                    // leave-focus call and raises CurrentItemChanged.
                    if (x == CurrentItem)
                        CurrentItem = null;
                    x.Visible = false;
                    Controls.Remove(x);
                    x.Click -= OnItemClick;
                });
                UpdateLayout();
            }
        }

        /// <summary>
        /// The sender is always a ListViewItem, because only items get this handler.
        /// </summary>
        private void OnItemClick(object sender, EventArgs e)
        {
            if (ItemSelected != null)
                ItemSelected(this, new ItemSelectedEventArgs((ListViewItem) sender));
        }

        public ObservableCollection<ListViewItem> Items
        {
            get
            {
                return m_items;
            }
        }

        /// <summary>
        /// Pins the pager row to the bottom with a 2 pixel inset before the layout pass, because
        /// the page height is computed from the pager's height.
        /// </summary>
        protected override void OnSizeChanged()
        {
            base.OnSizeChanged();
            if (m_controls != null)
            {
                m_controls.Size = new Size(this.Size.Width - 4, m_controls.PreferredSize().Height);
                m_controls.Location = new Point(2, Size.Height - m_controls.Size.Height - 2);
            }
            UpdateLayout();
        }

        #region IFocusable Members

        /// <summary>
        /// The border colour shows whether the list itself has focus; this is separate from the
        /// focus of its current item.
        /// </summary>
        public void OnGotFocus()
        {
            this.BorderColor = Application2.Theme.Focused;
        }

        public void OnLeaveFocus()
        {
            this.BorderColor = Application2.Theme.Foreground;
        }

        /// <summary>
        /// Steps back one page and wraps from the first page, or from no page, to the last.
        /// </summary>
        void PrevPage()
        {
            var pageNum = CurrentPage;
            if (pageNum <= 0)
                CurrentPage = PageCount - 1;
            else
                CurrentPage = pageNum - 1;
        }

        /// <summary>
        /// Steps forward one page and wraps from the last page to the first.
        /// </summary>
        void NextPage()
        {
            var pageNum = CurrentPage;
            if (pageNum == (PageCount - 1))
                CurrentPage = 0;
            else
                CurrentPage = pageNum + 1;
        }

        /// <summary>
        /// Returns true when the key was handled. An item step on an empty list returns false, so
        /// the key can go elsewhere.
        /// </summary>
        public bool OnKeyDown(KeypadKeyEventArgs keyArgs)
        {
            if (keyArgs.KeyChar == '\r')
            {
                PrevPage();
                return true;
            }
            if (keyArgs.KeyChar == (char) 14)
            {
                NextPage();
                return true;
            }
            // Moves to the previous item and wraps to the last one, starting from the last when no
            // item is current. The item's page is shown first and then the item takes focus, so
            // from item 0 of 5 it goes to item 4 on its page.
            if (keyArgs.KeyChar == (char)15)
            {
                if (m_items.Count == 0)
                    return false;
                var index = -1;
                if (CurrentItem != null)
                    index = m_items.IndexOf(CurrentItem);
                if (index == -1)
                    index = m_items.Count - 1;
                else
                    index--;
                if (index < 0)
                    index = m_items.Count - 1;
                var ctrl = m_items[index];
                var currPage = m_pages.FirstOrDefault(p => p.Items.Contains(ctrl));
                CurrentPage = m_pages.IndexOf(currPage);
                CurrentItem = ctrl;
                return true;
            }
            // Mirror of the branch above: moves to the next item, wraps to the first, and takes
            // the first when no item is current.
            if (keyArgs.KeyChar == (char)16)
            {
                if (m_items.Count == 0)
                    return false;
                var index = -1;
                if (CurrentItem != null)
                    index = m_items.IndexOf(CurrentItem);
                if (index == -1)
                    index = 0;
                else
                    index++;
                if (index == m_items.Count)
                    index = 0;
                var ctrl = m_items[index];
                var currPage = m_pages.FirstOrDefault(p => p.Items.Contains(ctrl));
                CurrentPage = m_pages.IndexOf(currPage);
                CurrentItem = ctrl;
                return true;
            }
            // Confirms the current item as a selection. The key counts as handled even when no
            // item is current.
            if (keyArgs.KeyChar == '\n')
            {
                if ((CurrentItem != null) && (ItemSelected != null))
                    ItemSelected(this, new ItemSelectedEventArgs(CurrentItem));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Key releases are never handled.
        /// </summary>
        public bool OnKeyUp(KeypadKeyEventArgs keyArgs)
        {
            return false;
        }

        public int TabIndex { get; set; }
        #endregion
    }
}
