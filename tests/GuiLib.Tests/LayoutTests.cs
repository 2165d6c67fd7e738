/*
 * Tests GuiLib layouts and controls directly, without the application loop: how GridLayout sizes
 * cells and spans, checks a batch of places and moves focus with arrow keys; how Form, Dialog and
 * VBoxLayout move focus by keys; how visibility and owners pass to child controls; and what
 * ListView, MessageBox, Rect and the box layouts give for positions and sizes. Keys go straight to
 * OnKeyDown through the Key helpers; as the tests show, key code 16 moves focus forward through a
 * form and 15 back.
 */
using System;
using GuiLib;
using Intermec.Printer;
using Xunit;
using static Intermec.Printer.UI.Keypad;

namespace GuiLib.Tests
{
    [Collection("GuiLib")]
    public class LayoutTests
    {
        private static KeyEventArgs Key(int keyChar)
        {
            return new KeyEventArgs { KeyChar = keyChar };
        }

        private static KeyEventArgs Key(Keys key)
        {
            return Key((int)key);
        }

        [Fact]
        public void GridLayout_SizesCellsByTheGridAndSpansLessPadding()
        {
            var grid = new GridLayout(2, 2) { Size = new Size(200, 120) };
            var wide = new Probe();
            var single = new Probe();
            grid.AddControl(wide, 0, 0, 2, 1);
            grid.AddControl(single, 1, 1);

            // cells of 100 x 60; padding 2 off each side of the spanned area
            Assert.Equal(new Point(0, 0), wide.Location);
            // 2 × 100 − 2 − 2 = 196 wide and 60 − 4 = 56 high for the span; the single cell gets
            // 100 − 4 by 60 − 4.
            Assert.Equal(new Size(196, 56), wide.Size);
            Assert.Equal(new Point(100, 60), single.Location);
            Assert.Equal(new Size(96, 56), single.Size);
        }

        [Fact]
        public void GridLayout_RejectsABatchWithOnePlaceOutsideTheGrid()
        {
            var grid = new GridLayout(2, 2);
            var batch = new[]
            {
                new GridLayout.ControlLayoutInfo { Control = new Probe(), Column = 0, Row = 0 },
                new GridLayout.ControlLayoutInfo { Control = new Probe(), Column = 1, Row = 1, ColSpan = 2 },
            };

            // The second place spans columns 1 and 2 of a two-column grid; the check fails before
            // anything is added, so the valid first place is not added either.
            Assert.Throws<ArgumentOutOfRangeException>(() => grid.AddControl(batch));
            Assert.Empty(grid.Controls);
        }

        [Fact]
        public void GridLayout_ArrowKeysStepOverSpansAndClampAtTheEdge()
        {
            // Three columns by two rows; wide covers cells (0, 0) and (1, 0), right is at (2, 0)
            // and below at (1, 1).
            var grid = new GridLayout(3, 2) { Size = new Size(300, 100) };
            var wide = new Probe();
            var right = new Probe();
            var below = new Probe();
            grid.AddControl(wide, 0, 0, 2, 1);
            grid.AddControl(right, 2, 0);
            grid.AddControl(below, 1, 1);

            // With nothing focused the first Right lands on wide; the next Right steps past both
            // of its columns to column 2.
            grid.OnKeyDown(Key(Keys.Right));
            Assert.True(wide.Focused);
            grid.OnKeyDown(Key(Keys.Right));
            Assert.True(right.Focused);
            Assert.False(wide.Focused);
            // nothing at (2, 1): focus stays, the cell moves; then left reaches (1, 1)
            grid.OnKeyDown(Key(Keys.Down));
            Assert.True(right.Focused);
            grid.OnKeyDown(Key(Keys.Left));
            Assert.True(below.Focused);
            // past the bottom edge the cell is clamped back onto the same control
            Assert.True(grid.OnKeyDown(Key(Keys.Down)));
            Assert.True(below.Focused);
        }

        [Fact]
        public void GridLayout_CountsASpanAmongTheUsedColumns()
        {
            var grid = new GridLayout(2, 2) { Size = new Size(200, 100) };
            var wide = new Probe();
            // Only one row is used, so the row is the full 100 high: 200 − 4 = 196 by 100 − 4 =
            // 96.
            grid.AddControl(wide, 0, 0, 2, 1);

            // one row used; the span fills both columns and no more
            Assert.Equal(new Size(196, 96), wide.Size);
        }

        [Fact]
        public void GridLayout_StepsFromTheEdgeOfAWideControl()
        {
            // Four columns; wide covers columns 2 and 3 of the top row, below sits at (3, 1).
            var grid = new GridLayout(4, 2) { Size = new Size(400, 100) };
            var first = new Probe();
            var second = new Probe();
            var wide = new Probe();
            var below = new Probe();
            grid.AddControl(first, 0, 0);
            grid.AddControl(second, 1, 0);
            grid.AddControl(wide, 2, 0, 2, 1);
            grid.AddControl(below, 3, 1);

            grid.OnKeyDown(Key(Keys.Right));
            grid.OnKeyDown(Key(Keys.Right));
            grid.OnKeyDown(Key(Keys.Right));
            Assert.True(wide.Focused);
            // Left from wide goes to column 1 and focuses second.
            grid.OnKeyDown(Key(Keys.Left));
            Assert.True(second.Focused);
            // entered at column 3 from below, Left still reaches column 1
            grid.OnKeyDown(Key(Keys.Right));
            grid.OnKeyDown(Key(Keys.Right));
            grid.OnKeyDown(Key(Keys.Down));
            Assert.True(below.Focused);
            grid.OnKeyDown(Key(Keys.Up));
            Assert.True(wide.Focused);
            grid.OnKeyDown(Key(Keys.Left));
            Assert.True(second.Focused);
        }

        [Fact]
        public void Layouts_RaiseCurrentFocusedChangedWhenFocusMoves()
        {
            var box = new VBoxLayout(new Control[] { new Probe(), new Probe() });
            var grid = new GridLayout(2, 1);
            grid.AddControl(new Probe(), 0, 0);
            grid.AddControl(new Probe(), 1, 0);
            var changes = 0;
            box.CurrentFocusedChanged += (sender, e) => changes++;
            grid.CurrentFocusedChanged += (sender, e) => changes++;

            // Three focus moves, one event each: SelectNextControl focuses the box's first probe,
            // Down its second, and Right the grid's first.
            box.SelectNextControl();
            box.OnKeyDown(Key(Keys.Down));
            grid.OnKeyDown(Key(Keys.Right));
            Assert.Equal(3, changes);
        }

        [Fact]
        public void PreviousFocusKey_WrapsToTheLastWhenTheFocusedControlWasRemoved()
        {
            var form = new Form();
            var dialog = new TestDialog();
            var box = new VBoxLayout();
            // The same check for a Form, a Dialog and a VBoxLayout: a layout moves focus with Down
            // and Up, the other two with the keys 16 and 15.
            foreach (var container in new Control[] { form, dialog, box })
            {
                var first = new Probe(tabIndex: 1);
                var last = new Probe(tabIndex: 2);
                container.Controls.Add(first);
                container.Controls.Add(last);
                var focusable = (IFocusable)container;

                focusable.OnKeyDown(container is Layout ? Key(Keys.Down) : Key(16));
                Assert.True(first.Focused);
                // The focused control is removed; the back key then wraps to the last remaining
                // control.
                container.Controls.Remove(first);
                focusable.OnKeyDown(container is Layout ? Key(Keys.Up) : Key(15));
                Assert.True(last.Focused);
            }
        }

        private class TestDialog : Dialog
        {
        }

        /// <summary>
        /// Counts OnVisibleChanged calls, to show how often a visibility change reaches each
        /// control.
        /// </summary>
        private class VisibleCounter : Control
        {
            public int Count;

            protected override void OnVisibleChanged()
            {
                base.OnVisibleChanged();
                Count++;
            }
        }

        [Fact]
        public void Control_VisibleChangeReachesEachDescendantOnceAndChildrenFollowClearAndReplace()
        {
            var parent = new VisibleCounter();
            var child = new VisibleCounter();
            var grandchild = new VisibleCounter();
            parent.Controls.Add(child);
            child.Controls.Add(grandchild);

            // One change at the top reaches each descendant exactly once, and the grandchild
            // reports itself visible.
            parent.Visible = true;
            Assert.Equal(new[] { 1, 1, 1 }, new[] { parent.Count, child.Count, grandchild.Count });
            Assert.True(grandchild.Visible);

            var replacement = new VisibleCounter();
            // Setting through the indexer makes the parent the new child's Owner and clears the
            // old child's; Clear clears the owner of each child it removes.
            parent.Controls[0] = replacement;
            Assert.Same(parent, replacement.Owner);
            Assert.Null(child.Owner);
            parent.Controls.Clear();
            Assert.Null(replacement.Owner);
        }

        [Fact]
        public void ListView_ClearAndReplaceTakeTheItemControlsAlong()
        {
            var list = new ListView(false) { Size = new Size(200, 200) };
            var old = new ListView.ListViewItem("old");
            var kept = new ListView.ListViewItem("kept");
            var replacement = new ListView.ListViewItem("new");
            list.Items.Add(old);
            list.Items.Add(kept);
            list.Visible = true;

            // The replacement goes to the end of the item controls, after kept, and takes the top
            // position (2, 2); the replaced item is hidden.
            list.Items[0] = replacement;
            Assert.Equal(new Control[] { kept, replacement }, list.Controls);
            Assert.False(old.Visible);
            Assert.True(replacement.Visible);
            Assert.Equal(new Point(2, 2), replacement.Location);
            // Clear removes each item control and hides it.
            list.Items.Clear();
            Assert.Empty(list.Controls);
            Assert.False(kept.Visible);
        }

        [Fact]
        public void MessageBox_HoldsItsLayoutWithAMarginRoundIt()
        {
            using (var box = new MessageBox("Данные успешно загружены"))
            {
                var layout = box.Controls[0];
                var margin = Application2.Theme.Margin;

                // The layout sits one theme margin in from the top-left, and the box is one margin
                // larger on each side.
                Assert.Equal(new Point(margin, margin), layout.Location);
                Assert.Equal(new Size(layout.Size.Width + 2 * margin, layout.Size.Height + 2 * margin), box.Size);
            }
        }

        [Fact]
        public void Rect_CenterIsTheMidpointOfItsEdges()
        {
            var rect = new Rect { X = 10, Y = 20, Width = 110, Height = 70 };

            // (10 + 110) / 2 = 60 and (20 + 70) / 2 = 45.
            Assert.Equal(new Point(60, 45), rect.Center);
        }

        [Fact]
        public void VBoxLayout_StacksChildrenAtTheirPreferredHeights()
        {
            var first = new Probe(50, 20);
            var second = new Probe(70, 30);
            var box = new VBoxLayout(new Control[] { first, second });
            box.Size = new Size(100, 200);

            // margin 6 around and between the children
            Assert.Equal(new Point(6, 6), first.Location);
            // A width of 100 less two margins of 6 gives 88; the second child starts at 6 + 20 + 6
            // = 32.
            Assert.Equal(new Size(88, 20), first.Size);
            Assert.Equal(new Point(6, 32), second.Location);
            Assert.Equal(new Size(88, 30), second.Size);
            // Height 6 + 20 + 6 + 30 + 6 = 68; width is the widest child, 70, plus a margin on
            // each side.
            Assert.Equal(new Size(6 + 70 + 6, 6 + 26 + 36), box.PreferredSize()); //X
        }

        [Fact]
        public void HBoxLayout_LinesChildrenUpAtTheirPreferredWidths()
        {
            var box = new HBoxLayout();
            var first = new Probe(40, 10);
            var second = new Probe(30, 25);
            box.Controls.Add(first);
            box.Controls.Add(second);
            box.Size = new Size(200, 50);

            Assert.Equal(new Point(6, 6), first.Location);
            // 50 − 6 − 6 = 38 high for each child; the second starts at 6 + 40 + 6 = 52.
            Assert.Equal(new Size(40, 38), first.Size);
            Assert.Equal(new Point(52, 6), second.Location);
            Assert.Equal(new Size(30, 38), second.Size);
            // The preferred height is the taller child, 25, plus a margin of 6 above and below.
            Assert.Equal(new Size(6 + 46 + 36 + 6, 6 + 25 + 6), box.PreferredSize());
        }

        [Fact]
        public void Form_FieldKeysCycleFocusInTabOrderSkippingNegativeTabIndex()
        {
            var form = new Form();
            var second = new Probe(tabIndex: 2);
            var touchOnly = new Probe(tabIndex: -1);
            var first = new Probe(tabIndex: 1);
            // The probes are added out of order, so the focus order can only come from TabIndex.
            form.Controls.Add(second);
            form.Controls.Add(touchOnly);
            form.Controls.Add(first);

            form.OnKeyDown(Key(16));
            Assert.True(first.Focused);
            form.OnKeyDown(Key(16));
            Assert.True(second.Focused);
            // Forward from the last tab index wraps to the first, backward from the first wraps to
            // the last, and the probe with TabIndex −1 is never focused.
            form.OnKeyDown(Key(16));
            Assert.True(first.Focused);
            form.OnKeyDown(Key(15));
            Assert.True(second.Focused);
            Assert.False(touchOnly.Focused);
        }
    }
}
