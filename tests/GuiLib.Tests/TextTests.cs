/*
 * Checks that Application2.MeasureString gives widths and stacked line heights for one font at
 * size 18. Also checks that Button.FormatButton pads a caption and value to twenty-five
 * characters.
 */
using GuiLib;
using Intermec.Printer;
using Xunit;

namespace GuiLib.Tests
{
    /// <summary>
    /// xUnit runs classes in the same named collection one after another, not in parallel.
    /// </summary>
    [Collection("GuiLib")]
    public class TextTests
    {
        [Fact]
        public void MeasureString_TakesTheTextObjectsExtraWidthOffOnceAndStacksLines()
        {
            var w = Application2.MeasureString("W", 18, "Andale Mono Bold", false);
            var ww = Application2.MeasureString("WW", 18, "Andale Mono Bold", false);
            var block = Application2.MeasureString("W\r\nWW", 18, "Andale Mono Bold", true);

            Assert.True(w.Width > 0);
            // "WW" must be exactly twice "W", so no fixed extra width may remain in a single
            // line's measure.
            Assert.Equal(2 * w.Width, ww.Width);
            // widest line plus padding 2 on each side; the lines' heights added
            Assert.Equal(new Size(ww.Width + 4, 2 * w.Height), block);
        }

        [Fact]
        public void FormatButton_PadsCaptionAndValueToTwentyFiveCharacters()
        {
            // "Speed" (5) plus 19 spaces plus "4" (1) makes 25 characters.
            Assert.Equal("Speed" + new string(' ', 19) + "4", Button.FormatButton("Speed", "4"));
            var full = new string('x', 20);
            // A 20-character caption and a 6-character value make 26 characters: when they do not
            // fit in 25, no space is added and the result runs past 25.
            Assert.Equal(full + "123456", Button.FormatButton(full, "123456"));
        }
    }
}
