/*
 * Tests the label designer's measurement units: a units selector that switches the rulers and the
 * property grid between millimetres and inches, rulers that draw the same whether created in
 * inches or switched to them, and the X and Y type converters that turn typed values into dots at
 * 203 dpi and back. The converters keep their mode in static properties shared by all tests, so
 * each test that changes the mode puts millimetres back in a finally block. The thread culture is
 * set to invariant where numbers are parsed or formatted, so "." is the decimal separator.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SimplePacking;
using SimplePacking.Label;
using SimplePacking.Label.Sticker;
using SimplePacking.Label.Sticker.Views;
using Xunit;

namespace Designer.Tests
{
    public class UnitsTests
    {
        /// <summary>
        /// The inch half of the units selector switches the rulers and the property grid to inches:
        /// positions show and are entered in inches of the project's 203 dpi.
        /// </summary>
        [Fact]
        public void UnitsSelector_SwitchesTheGridAndRulersToInches()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                try
                {
                    var editor = form.LabelEditor;
                    var selector = Ui.Find<UnitsSelector>(editor, "unitsSelector");
                    // OnMouseClick is protected on Control, so it is called through reflection
                    // with a left click 3 pixels in from the bottom-right corner, a point in the
                    // selector's inch half.
                    typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(selector, new object[] { new MouseEventArgs(MouseButtons.Left, 1, selector.Width - 3, selector.Height - 3, 0) });
                    Assert.Equal(Ruler.Modes.Inches, Ui.Find<Ruler>(editor, "hRuler").Mode);

                    LabelEditorTests.Drag(editor.Sticker, 20, 20, 0, 0);
                    // After the drag the property grid holds the view of a label item, which this
                    // cast relies on.
                    var view = (BaseView)editor.PropertyGrid.SelectedObject;
                    var x = TypeDescriptor.GetProperties(view)["X"];
                    Assert.Equal("X, дюйм", x.DisplayName);
                    // One inch at 203 dpi is 203 dots in the item's X; converted back, 203 dots
                    // show as "1.00", with two decimals in inch mode.
                    x.SetValue(view, x.Converter.ConvertFromString("1"));
                    Assert.Equal(203, view.LabelItem.X);
                    Assert.Equal("1.00", x.Converter.ConvertToString(view.X));
                }
                finally
                {
                    // Both static modes go back to millimetres so later tests start from them.
                    PointToUnitTypeConverterX.Mode = PointToUnitTypeConverterY.Mode = Ruler.Modes.Millimetres;
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        /// <summary>
        /// A new ruler starts in inches and draws its inch ticks and unit at once, as one switched to
        /// inches later does.
        /// </summary>
        [Fact]
        public void NewRuler_DrawsInInches()
        {
            // Renders a 300 x 40 ruler with its unit shown and returns the ARGB value of every
            // pixel row by row (index i is x = i % 300, y = i / 300), so two rulers can be
            // compared pixel for pixel.
            System.Func<Ruler, int[]> draw = ruler =>
            {
                ruler.Size = new System.Drawing.Size(300, 40);
                ruler.ShowUnits = true;
                using (var bitmap = new System.Drawing.Bitmap(300, 40))
                {
                    ruler.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, 300, 40));
                    return Enumerable.Range(0, 300 * 40).Select(i => bitmap.GetPixel(i % 300, i / 300).ToArgb()).ToArray();
                }
            };
            // The fresh ruler keeps its default mode while the other goes from millimetres to
            // inches; equal pixels mean the default already draws the inch ticks and unit a switch
            // would.
            using (var fresh = new Ruler())
            using (var switched = new Ruler { Mode = Ruler.Modes.Millimetres })
            {
                switched.Mode = Ruler.Modes.Inches;
                Assert.Equal(Ruler.Modes.Inches, fresh.Mode);
                Assert.Equal(draw(switched), draw(fresh));
            }
        }

        /// <summary>
        /// Dots to millimetres and inches and back at 203 dpi: both axes round to the nearest dot
        /// (10 mm is 80 dots, not 79); the unit name follows the mode.
        /// </summary>
        [Theory]
        [InlineData(Ruler.Modes.Millimetres, "10", 80, "мм")]
        [InlineData(Ruler.Modes.Inches, "0.5", 102, "дюйм")]
        public void Converters_RoundTripDotsAndUnits(Ruler.Modes mode, string entered, int dots, string unit)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Both converters read these static modes, so they are set before any conversion.
            PointToUnitTypeConverterX.Mode = PointToUnitTypeConverterY.Mode = mode;
            try
            {
                Assert.Equal(203, SimplePacking.Label.Sticker.Utils.GetDpiX());
                // 10 mm is 10 / 25.4 × 203 ≈ 79.92 dots, rounded to 80; 0.5 inch is 101.5 dots,
                // rounded to 102.
                Assert.Equal(dots, new PointToUnitTypeConverterX().ConvertFromString(entered));
                Assert.Equal(dots, new PointToUnitTypeConverterY().ConvertFromString(entered));
                // Back to units, 80 dots ≈ 10.01 mm shows as "10" (F0) and 102 dots ≈ 0.502 inch
                // as "0.50" (F2), matching the entered text in that format.
                Assert.Equal(float.Parse(entered).ToString(mode == Ruler.Modes.Inches ? "F2" : "F0"), new PointToUnitTypeConverterY().ConvertToString(dots));
                // The unit name follows the same static mode set above.
                Assert.Equal(unit, LabelScales.GetScalesName());
            }
            finally
            {
                PointToUnitTypeConverterX.Mode = PointToUnitTypeConverterY.Mode = Ruler.Modes.Millimetres;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
