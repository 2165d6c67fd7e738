using System;
using System.Drawing;
using System.IO;
using Common.Extensions;
using SimplePacking;
using Xunit;

namespace Designer.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// The start opens a project.xml in the label editor: its first template is shown and its
        /// items are drawn in printer dots at the editor's scale (the sample's EAN-13 starts at
        /// dot 40 with a bar of one 3-dot module, then a space).
        /// </summary>
        [Fact]
        public void MainWindow_OpensTheProjectAndDrawsItsFirstTemplateInDots()
        {
            var sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../007_SimplePacking/samples/project.xml");
            using (var form = Program.CreateMainForm(Path.GetFullPath(sample)))
            {
                var editor = form.LabelEditor;
                Assert.Equal("1_portion", editor.LabelTemplate.Name);
                Assert.Equal(58, editor.LabelTemplate.StickerModel.WidthMM);

                var sticker = editor.Sticker;
                sticker.Size = sticker.GetPreferredSize(Size.Empty);
                using (var bitmap = new Bitmap(sticker.Width, sticker.Height))
                {
                    sticker.DrawToBitmap(bitmap, new Rectangle(Point.Empty, sticker.Size));
                    Func<float, float, Color> dot = (x, y) => bitmap.GetPixel(sticker.GetStickerLeftTop().X + (int)(x * sticker.ScaleVal), sticker.GetStickerLeftTop().Y + (int)(y * sticker.ScaleVal));
                    Assert.Equal(Color.Black.ToArgb(), dot(41.5f, 150).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), dot(44.5f, 150).ToArgb());
                }
            }
        }
    }
}
