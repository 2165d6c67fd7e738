/*
 * Prints templates through the shared Engine and checks what it produced: the drawing it keeps
 * from the last print, the PNG labels written to the folder that Package.Printer sets up, and the
 * images it caches for two-dimensional codes. Each test points the printer settings at fresh
 * values and clears the engine cache before printing.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Extensions;
using Common.Label;
using Intermec.Printer;
using SimplePackingPrinter.Print;
using Xunit;

namespace Printer.Tests
{
    public class EngineTests
    {
        [Fact]
        public void LabelItemsBecomeDrawingObjectsWhereTheTemplatePutsThem()
        {
            // The media is 480 by 640 dots, so a template Y becomes a drawing Y counted up from
            // the far edge, 640 minus Y.
            var labels = Package.Printer(); // 640 dots long
            var template = new LabelTemplate { Name = "engine" };
            template.Items.Add(new RectangleLabelItem { X = 10, Y = 20, Width = 100, Height = 50, LineWidth = 2 });
            template.Items.Add(new TextLabelItem { Formula = "'Вес'", X = 300, Y = 40, Alignment = LabelItem.AlignmentEnum.TopRight });
            template.Items.Add(new BarcodeLabelItem { Formula = "'1460000000001'", Type = "INT2OF5", X = 40, Y = 200 });
            // unlicensed, as the program runs it: barcodes print as "Демо"
            Engine.Instance.ClearCache();

            Engine.Instance.Print(template, template.CalculateLabelItemValues(), 1);

            // The private field holds the drawing built by the last Print call and is read here by
            // reflection.
            var drawing = (Drawing)typeof(Engine).GetField("m_lastPrinted", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Engine.Instance);
            var objects = drawing.DrawingObjects;
            var frame = objects.OfType<Drawing.Rectangle>().First();
            // The rectangle is anchored at its bottom-left corner after the flip: 640 - 20 - 50 =
            // 570.
            Assert.Equal(new object[] { 10, 570, Drawing.Alignment.BottomLeft }, new object[] { frame.Point.X, frame.Point.Y, frame.Alignment });
            var texts = objects.OfType<Drawing.Text>().ToList();
            // Top-anchored items keep their alignment and only move in Y: 640 - 40 = 600 here, and
            // 640 - 200 = 440 for the barcode below.
            Assert.Equal(new object[] { 300, 600, Drawing.Alignment.TopRight, "Вес" }, new object[] { texts[0].Point.X, texts[0].Point.Y, texts[0].Alignment, texts[0].Data });
            Assert.Equal(new object[] { 40, 440, Drawing.Alignment.TopLeft, "Демо" }, new object[] { texts[1].Point.X, texts[1].Point.Y, texts[1].Alignment, texts[1].Data });
            // No barcode object is drawn; the barcode's place holds only the text checked above.
            Assert.Empty(objects.OfType<Drawing.Barcode>());

            // on the printed label the rectangle's top edge is at Y 20
            using (var png = new Bitmap(Package.Labels(labels).Single()))
            {
                // The PNG counts Y from the top again, so row 20 is on the frame's top edge and
                // row 18 just above it is light.
                Assert.True(png.GetPixel(60, 20).GetBrightness() < 0.5);
                Assert.True(png.GetPixel(60, 18).GetBrightness() > 0.5);
            }
        }

        [Fact]
        public void TwoDimensionalCodesEncodeTheValueGivenForThePrint()
        {
            Package.Printer();
            // Print writes the code images into this cache folder, and they are read back below.
            Directory.CreateDirectory("/home/user/.sp/cache"); // as loading a project makes it
            Engine.Instance.ClearCache();
            System.Func<string, object, string[]> print = (formula, value) =>
            {
                var template = new LabelTemplate { Name = "codes" };
                var qr = new BarcodeLabelItem { Formula = formula, Type = "QRCODE", WidthEnlargement = 4, X = 10, Y = 10 };
                var dm = new BarcodeLabelItem { Formula = formula, Type = "DATAMATRIX", WidthEnlargement = 4, X = 200, Y = 10 };
                template.Items.Add(qr);
                template.Items.Add(dm);
                // Values are passed explicitly, so the formula of each item is not what decides
                // the codes.
                Engine.Instance.Print(template, new System.Collections.Generic.Dictionary<LabelItem, object> { { qr, value }, { dm, value } }, 1);
                // Both prints use the same file names, so each call takes its base64 copies right
                // after printing.
                return new[] { "qr_0.png", "dm_0.png" }.Select(x => System.Convert.ToBase64String(File.ReadAllBytes("/home/user/.sp/cache/" + x))).ToArray();
            };

            // the codes of a given value are those of a template that holds that value
            Assert.Equal(print("'given'", "given"), print("'stored'", "given"));
        }
    }
}
