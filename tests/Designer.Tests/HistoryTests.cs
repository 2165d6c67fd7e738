using Common.Label;
using SimplePacking.History;
using Xunit;

namespace Designer.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Item changes between BeginMacro and EndMacro, nested or not, are one step undone in
        /// reverse order; undoing records nothing, a stray EndMacro is ignored and a new change
        /// drops what could be redone.
        /// </summary>
        [Fact]
        public void Macro_IsOneStepUndoneInReverseOrder()
        {
            var history = new HistoryManager();
            var item = new RectangleLabelItem();
            item.PropertyChangedEx += history.OnPropertyChangedEx;

            history.BeginMacro();
            item.Width = 60;
            history.BeginMacro();
            item.Width = 70;
            item.Height = 80;
            history.EndMacro();
            history.EndMacro();
            history.EndMacro();
            item.X = 5;

            history.Undo();
            Assert.Equal(0, item.X);
            history.Undo();
            Assert.Equal(50, item.Width);
            Assert.Equal(50, item.Height);
            Assert.False(history.CanUndo);

            history.Redo();
            Assert.Equal(70, item.Width);
            Assert.Equal(80, item.Height);
            Assert.True(history.CanRedo);
            item.LineWidth = 3;
            Assert.False(history.CanRedo);
        }
    }
}
