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

            Assert.Throws<ArgumentOutOfRangeException>(() => grid.AddControl(batch));
            Assert.Empty(grid.Controls);
        }

        [Fact]
        public void GridLayout_ArrowKeysStepOverSpansAndClampAtTheEdge()
        {
            var grid = new GridLayout(3, 2) { Size = new Size(300, 100) };
            var wide = new Probe();
            var right = new Probe();
            var below = new Probe();
            grid.AddControl(wide, 0, 0, 2, 1);
            grid.AddControl(right, 2, 0);
            grid.AddControl(below, 1, 1);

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
        public void VBoxLayout_StacksChildrenAtTheirPreferredHeights()
        {
            var first = new Probe(50, 20);
            var second = new Probe(70, 30);
            var box = new VBoxLayout(new Control[] { first, second });
            box.Size = new Size(100, 200);

            // margin 6 around and between the children
            Assert.Equal(new Point(6, 6), first.Location);
            Assert.Equal(new Size(88, 20), first.Size);
            Assert.Equal(new Point(6, 32), second.Location);
            Assert.Equal(new Size(88, 30), second.Size);
            Assert.Equal(new Size(6 + 70 + 6, 6 + 26 + 36 + 6), box.PreferredSize());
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
            Assert.Equal(new Size(40, 38), first.Size);
            Assert.Equal(new Point(52, 6), second.Location);
            Assert.Equal(new Size(30, 38), second.Size);
            Assert.Equal(new Size(6 + 46 + 36 + 6, 6 + 25 + 6), box.PreferredSize());
        }

        [Fact]
        public void Form_FieldKeysCycleFocusInTabOrderSkippingNegativeTabIndex()
        {
            var form = new Form();
            var second = new Probe(tabIndex: 2);
            var touchOnly = new Probe(tabIndex: -1);
            var first = new Probe(tabIndex: 1);
            form.Controls.Add(second);
            form.Controls.Add(touchOnly);
            form.Controls.Add(first);

            form.OnKeyDown(Key(16));
            Assert.True(first.Focused);
            form.OnKeyDown(Key(16));
            Assert.True(second.Focused);
            form.OnKeyDown(Key(16));
            Assert.True(first.Focused);
            form.OnKeyDown(Key(15));
            Assert.True(second.Focused);
            Assert.False(touchOnly.Focused);
        }
    }
}
