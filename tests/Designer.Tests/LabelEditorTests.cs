using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Extensions;
using Common.Label;
using SimplePacking;
using SimplePacking.Fonts;
using SimplePacking.Label;
using SimplePacking.Label.Sticker;
using SimplePacking.Label.Sticker.Views;
using Xunit;

namespace Designer.Tests
{
    public class LabelEditorTests
    {
        /// <summary>Clicks the label editor's toolbar command with that caption (drop-downs too).</summary>
        internal static void Command(LabelEditor editor, string caption)
        {
            var items = Descendants(editor).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).ToList();
            items.AddRange(items.OfType<ToolStripDropDownItem>().SelectMany(item => item.DropDownItems.Cast<ToolStripItem>()).ToList());
            items.First(item => item.Text == caption).PerformClick();
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));

        /// <summary>Sends the sticker a left-button mouse event at a label point (printer dots).</summary>
        internal static void Mouse(Sticker sticker, string name, float x, float y)
        {
            var leftTop = sticker.GetStickerLeftTop();
            var e = new MouseEventArgs(MouseButtons.Left, 1, leftTop.X + (int)Math.Round(x * sticker.ScaleVal), leftTop.Y + (int)Math.Round(y * sticker.ScaleVal), 0);
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sticker, new object[] { e });
        }

        internal static void Drag(Sticker sticker, float x, float y, float dx, float dy)
        {
            Mouse(sticker, "OnMouseDown", x, y);
            Mouse(sticker, "OnMouseMove", x + dx, y + dy);
            Mouse(sticker, "OnMouseUp", x + dx, y + dy);
        }

        /// <summary>
        /// The opened template shows in the toolbar's chooser. A shape from the toolbar comes in at
        /// the label's corner; a click selects it for the grid, dragging moves it and dragging its
        /// corner handle resizes it, each one undo step; Delete takes it out of the template, and undo
        /// puts it back.
        /// </summary>
        [Fact]
        public void AddedShape_IsSelectedMovedResizedUndoneAndDeleted()
        {
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                var editor = form.LabelEditor;
                var chooser = Descendants(editor).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripControlHost>()).First().Control;
                Assert.Contains(Descendants(chooser), control => control.Text == "Порция");
                var sticker = editor.Sticker;
                sticker.Size = sticker.GetPreferredSize(Size.Empty);
                Command(editor, "Прямоугольник");
                var rectangle = editor.LabelTemplate.Items.OfType<RectangleLabelItem>().Last();
                Assert.Equal(new Point(0, 0), new Point(rectangle.X, rectangle.Y));

                Drag(sticker, 10, 10, 16, 8);
                Assert.Same(rectangle, ((BaseView)editor.PropertyGrid.SelectedObject).LabelItem);
                Assert.Equal(new Point(16, 8), new Point(rectangle.X, rectangle.Y));
                Drag(sticker, 16 + 50, 8 + 50, 20, 10);
                Assert.Equal(new Size(70, 60), new Size(rectangle.Width, rectangle.Height));

                FluentMainForm.HistoryManager.Undo();
                Assert.Equal(new Size(50, 50), new Size(rectangle.Width, rectangle.Height));
                FluentMainForm.HistoryManager.Undo();
                Assert.Equal(new Point(0, 0), new Point(rectangle.X, rectangle.Y));
                FluentMainForm.HistoryManager.Redo();
                Assert.Equal(new Point(16, 8), new Point(rectangle.X, rectangle.Y));

                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sticker, new object[] { new KeyEventArgs(Keys.Delete) });
                Assert.DoesNotContain(rectangle, editor.LabelTemplate.Items);
                Assert.Same(editor.LabelTemplate.StickerModel, editor.PropertyGrid.SelectedObject);
                FluentMainForm.HistoryManager.Undo();
                Assert.Contains(rectangle, editor.LabelTemplate.Items);
            }
        }

        /// <summary>
        /// Символы lists the program's handling symbols; the one chosen comes onto the template as a symbol item of
        /// that SVG file.
        /// </summary>
        [Fact]
        public void Symbols_TheChosenSymbolComesOntoTheTemplate()
        {
            using (new Ui(dialog =>
            {
                if (!(dialog is ChooseManipulativeSymbolsDialog))
                    return false;
                var list = dialog.Controls.OfType<ListBox>().Single();
                list.SelectedItem = list.Items.Cast<FileInfo>().Single(file => file.Name == "placeholder.svg");
                ((Button)dialog.AcceptButton).PerformClick();
                return true;
            }))
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                Command(form.LabelEditor, "Символы");
                var symbol = (ImageLabelItem)form.LabelEditor.LabelTemplate.Items.Last();
                Assert.True(symbol.IsSvgSymbol);
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SvgSymbols", "placeholder.svg"), symbol.ImageFileName);
            }
        }

        /// <summary>
        /// A template without a size takes the box label size, a pallet template the pallet size,
        /// any other (or one whose own size is unset) the project's.
        /// </summary>
        [Fact]
        public void TemplateOfZeroSize_TakesTheBoxPalletOrProjectSize()
        {
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                var project = form.LabelEditor.Project;
                project.ProjectSettings.BoxLabelWidth = 100;
                project.ProjectSettings.BoxLabelHeight = 50;
                project.ProjectSettings.PalletLabelWidth = 90;
                project.ProjectSettings.PalletLabelHeight = 60;
                var templates = new[] { "1_box", "1_container", "2_portion" }.Select(name => new LabelTemplate { Name = name }).ToList();
                templates.ForEach(project.Labels.Add);
                templates.ForEach(template => template.Width = template.Height = 0);

                form.LabelEditor.AttachProject(project);

                Assert.Equal(new[] { "100x50", "90x60", "58x40" }, templates.Select(t => t.StickerModel.WidthMM + "x" + t.StickerModel.HeightMM));
                Assert.Equal(800, templates[0].Width);
            }
        }

        /// <summary>
        /// Style words of a font name (whole words only) become the font's style.
        /// </summary>
        [Fact]
        public void MakeFont_TakesStyleWordsOutOfTheName()
        {
            var fonts = new FontsService();
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, fonts.MakeFont("DejaVu Sans Bold Italic", 10).Style);
            Assert.Equal(FontStyle.Regular, fonts.MakeFont("Univers Boldface", 10).Style);
            Assert.Equal(12, fonts.MakeFont("Univers Underline", 12).Size);
            Assert.Equal(FontStyle.Underline, fonts.MakeFont("Univers Underline", 12).Style);
        }

        /// <summary>
        /// A font handed in as bytes (here DejaVu Sans renamed to a family the system lacks) is
        /// drawn in that font, not in a substitute.
        /// </summary>
        [Fact]
        public void MakeFont_TakesAFontHandedInAsBytes()
        {
            var data = File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            foreach (var encoding in new System.Text.Encoding[] { System.Text.Encoding.ASCII, System.Text.Encoding.BigEndianUnicode })
            {
                byte[] from = encoding.GetBytes("DejaVu"), to = encoding.GetBytes("Zodiac");
                for (var i = 0; i + from.Length <= data.Length; i++)
                    if (from.Select((b, j) => data[i + j] == b).All(same => same))
                        Array.Copy(to, 0, data, i, to.Length);
            }
            var fonts = new FontsService();
            fonts.SetKnownFont("Zodiac Sans", data);
            Assert.Equal("Zodiac Sans", fonts.MakeFont("Zodiac Sans", 10).FontFamily.Name);
            Assert.Equal(FontStyle.Bold, fonts.MakeFont("Zodiac Sans Bold", 10).Style);
        }

        /// <summary>
        /// A zoom typed into the scale box and taken with Enter sets that scale, with or without a
        /// percent sign.
        /// </summary>
        [Fact]
        public void ScaleBox_TakesTheTypedZoom()
        {
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                var box = Ui.Find<ComboBox>(form.LabelEditor, "comboBox_Scale");
                foreach (var (text, scale) in new[] { ("200", 2f), ("75%%", 0.75f), ("120%", 1.2f) })
                {
                    box.Text = text;
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
                    Assert.Equal(scale, form.LabelEditor.Sticker.ScaleVal);
                }
            }
        }
    }
}
