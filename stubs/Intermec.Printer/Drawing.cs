// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Drawing, a label being composed for printing.
// Coordinates are dots with the origin at the label's bottom left and Y going up; the label is the media size from
// the stand-in's settings file. Objects are placed by their Alignment point and turned clockwise by Direction about
// it; font heights are points at the print head's resolution. Barcodes are drawn as a box holding their data as text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace Intermec.Printer
{
    public class Drawing : IDisposable
    {
        private readonly List<Base> m_objects = new List<Base>();

        public bool PartialRendering { get; set; }

        /// <summary>The objects on the label, in the order they are drawn.</summary>
        public List<Base> DrawingObjects
        {
            get { return m_objects; }
        }

        /// <summary>The label's length in dots.</summary>
        public int Height
        {
            get { return StandInSettings.GetInt(StandInSettings.MediaLength); }
        }

        internal int Width
        {
            get { return StandInSettings.GetInt(StandInSettings.MediaWidth); }
        }

        /// <summary>The stand-in's print head starts at the media's left edge.</summary>
        public int LeftMargin
        {
            get { return 0; }
        }

        public void AddObject(Base obj)
        {
            if (!m_objects.Contains(obj))
                m_objects.Add(obj);
        }

        public void RemoveObject(Base obj)
        {
            m_objects.Remove(obj);
        }

        public void Clear()
        {
            m_objects.Clear();
        }

        /// <summary>Lays every object out; throws GeneralException for an object that cannot be printed.</summary>
        public void Render()
        {
            var dpi = StandInSettings.GetInt(StandInSettings.PrintheadResolution);
            foreach (var obj in m_objects)
                obj.Layout(dpi);
        }

        /// <summary>Renders the label into a PNG file.</summary>
        public void Export(string pngPath)
        {
            using (var bitmap = RenderBitmap())
                bitmap.Save(pngPath, ImageFormat.Png);
        }

        internal Bitmap RenderBitmap()
        {
            Render();
            var bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(System.Drawing.Color.White);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                foreach (var obj in m_objects)
                {
                    var state = g.Save();
                    // to the anchor point (bitmap rows go down), then the turn
                    g.TranslateTransform(obj.Point.X, bitmap.Height - obj.Point.Y);
                    if (obj.Turns)
                        g.RotateTransform(obj.Direction);
                    var box = obj.Box();
                    obj.Draw(g, System.Drawing.RectangleF.FromLTRB(box.Left, -box.Bottom, box.Right, -box.Top));
                    g.Restore(state);
                }
            }
            return bitmap;
        }

        public void Dispose()
        {
            m_objects.Clear();
        }

        public enum Alignment
        {
            TopLeft,
            TopCentered,
            TopRight,
            LeftCentered,
            Centered,
            RightCentered,
            BottomLeft,
            BottomCentered,
            BottomRight,
        }

        /// <summary>What the label objects have in common: an anchor point, its alignment and a turn.</summary>
        public abstract class Base : IDisposable
        {
            protected Base()
            {
                Alignment = Alignment.BottomLeft;
            }

            public Point Point { get; set; }

            public Alignment Alignment { get; set; }

            public bool PartialRendering { get; set; }

            /// <summary>Degrees clockwise: 0, 90, 180 or 270.</summary>
            public int Direction { get; set; }

            public void Dispose()
            {
            }

            /// <summary>Measures the object at the print head's resolution; throws GeneralException when it cannot.</summary>
            internal virtual void Layout(int dpi)
            {
            }

            /// <summary>Whether Direction turns the object; a line is given by both its ends instead.</summary>
            internal virtual bool Turns
            {
                get { return true; }
            }

            /// <summary>The extent laid out, in dots; a negative width or height runs left or down from the anchor.</summary>
            internal abstract SizeF Extent { get; }

            /// <summary>Whether the anchor is on the bottom edge whatever the vertical part of Alignment.</summary>
            internal virtual bool AnchoredAtBottom
            {
                get { return false; }
            }

            /// <summary>The object's box about its anchor, unturned, with Y going up.</summary>
            internal System.Drawing.RectangleF Box()
            {
                var extent = Extent;
                var name = Alignment.ToString();
                var fx = name.EndsWith("Right") ? 1f : name.EndsWith("Left") ? 0f : 0.5f;
                var fy = AnchoredAtBottom || name.StartsWith("Bottom") ? 0f : name.StartsWith("Top") ? 1f : 0.5f;
                float x0 = -fx * extent.Width, y0 = -fy * extent.Height;
                float x1 = x0 + extent.Width, y1 = y0 + extent.Height;
                return System.Drawing.RectangleF.FromLTRB(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
            }

            /// <summary>Draws the object into its box (bitmap orientation, rows going down).</summary>
            internal abstract void Draw(Graphics g, System.Drawing.RectangleF box);

            internal static Font FontOf(string name, int points, int dpi)
            {
                return Fonts.Get(name, points * dpi / 72f);
            }
        }

        public class Text : Base
        {
            private SizeF m_extent;
            private Font m_font;

            public Text()
            {
                FontName = "Univers";
                Height = 12;
            }

            public Text(int x, int y, string fontName, string data)
                : this()
            {
                Point = new Point(x, y);
                FontName = fontName;
                Data = data;
            }

            public string Data { get; set; }

            public string FontName { get; set; }

            /// <summary>The font's height in points.</summary>
            public int Height { get; set; }

            internal override SizeF Extent
            {
                get { return m_extent; }
            }

            internal override void Layout(int dpi)
            {
                m_font = FontOf(FontName, Height, dpi);
                m_extent = Fonts.Measure(Data, m_font);
            }

            internal override void Draw(Graphics g, System.Drawing.RectangleF box)
            {
                g.DrawString(Data ?? string.Empty, m_font, Brushes.Black, box.Location);
            }
        }

        /// <summary>Text wrapped in a box of BoxWidth by BoxHeight dots; the box's bottom edge carries the anchor.</summary>
        public class TextBox : Base
        {
            private Font m_font;

            public TextBox()
            {
                FontName = "Univers";
                Height = 12;
            }

            public string Data { get; set; }

            public string FontName { get; set; }

            /// <summary>The font's height in points.</summary>
            public int Height { get; set; }

            public int BoxWidth { get; set; }

            public int BoxHeight { get; set; }

            internal override SizeF Extent
            {
                get { return new SizeF(BoxWidth, BoxHeight); }
            }

            /// <summary>Alignment places the text in the box and the anchor along the bottom edge.</summary>
            internal override bool AnchoredAtBottom
            {
                get { return true; }
            }

            /// <summary>A box lower than one line of its font cannot be printed (error 1026).</summary>
            internal override void Layout(int dpi)
            {
                m_font = FontOf(FontName, Height, dpi);
                var lineHeight = Fonts.Measure("Wg", m_font).Height;
                if (BoxHeight < lineHeight)
                    throw new GeneralException(GeneralException.TextDoesNotFit,
                        string.Format("Text box {0} dots high is lower than its font's line of {1} dots", BoxHeight, Math.Ceiling(lineHeight)));
            }

            internal override void Draw(Graphics g, System.Drawing.RectangleF box)
            {
                var name = Alignment.ToString();
                using (var format = new StringFormat())
                {
                    format.Alignment = name.EndsWith("Right") ? StringAlignment.Far : name.EndsWith("Left") ? StringAlignment.Near : StringAlignment.Center;
                    format.LineAlignment = name.StartsWith("Top") ? StringAlignment.Near : name.StartsWith("Bottom") ? StringAlignment.Far : StringAlignment.Center;
                    g.DrawString(Data ?? string.Empty, m_font, Brushes.Black, box, format);
                }
            }
        }

        /// <summary>A picture from a file; its white is not printed.</summary>
        public class Image : Base
        {
            private Bitmap m_bitmap;

            public Image()
            {
            }

            public Image(int x, int y, string fileName)
            {
                Point = new Point(x, y);
                FileName = fileName;
            }

            public string FileName { get; set; }

            internal override SizeF Extent
            {
                get { return m_bitmap == null ? SizeF.Empty : new SizeF(m_bitmap.Width, m_bitmap.Height); }
            }

            /// <summary>An image without a file name prints nothing; one whose file cannot be read is an error.</summary>
            internal override void Layout(int dpi)
            {
                if (m_bitmap != null)
                    m_bitmap.Dispose();
                m_bitmap = null;
                if (string.IsNullOrEmpty(FileName))
                    return;
                try
                {
                    var bytes = System.IO.File.ReadAllBytes(FileName);
                    using (var stream = new System.IO.MemoryStream(bytes))
                    using (var image = System.Drawing.Image.FromStream(stream))
                        m_bitmap = new Bitmap(image);
                }
                catch (Exception ex)
                {
                    throw new GeneralException(GeneralException.ImageUnreadable, "Image \"" + FileName + "\" cannot be read: " + ex.Message);
                }
            }

            internal override void Draw(Graphics g, System.Drawing.RectangleF box)
            {
                if (m_bitmap == null)
                    return;
                using (var attributes = new ImageAttributes())
                {
                    attributes.SetColorKey(System.Drawing.Color.FromArgb(250, 250, 250), System.Drawing.Color.White);
                    g.DrawImage(m_bitmap, System.Drawing.Rectangle.Round(box), 0, 0, m_bitmap.Width, m_bitmap.Height, GraphicsUnit.Pixel, attributes);
                }
            }
        }

        /// <summary>
        /// A barcode, drawn by the stand-in as a box holding its data, Height dots high and as wide as a Code 128 symbol
        /// of the data at WidthEnlargement dots a module; the human-readable text goes under it when Text is enabled.
        /// </summary>
        public class Barcode : Base
        {
            private SizeF m_extent;
            private Font m_dataFont;
            private Font m_textFont;

            public Barcode()
            {
                WidthEnlargement = 2;
                Height = 100;
                Text = new BarText();
                Advanced = new BarAdvanced();
            }

            public string Type { get; set; }

            public string Data { get; set; }

            /// <summary>The data as bytes, taken one byte a character.</summary>
            public byte[] ByteData
            {
                set { Data = value == null ? null : new string(value.Select(b => (char)b).ToArray()); }
            }

            public int WidthEnlargement { get; set; }

            public int Height { get; set; }

            public BarAdvanced Advanced { get; set; }

            public BarText Text { get; set; }

            public int GetRenderedWidth()
            {
                return (int)Math.Round(m_extent.Width);
            }

            public int GetRenderedHeight()
            {
                return (int)Math.Round(m_extent.Height);
            }

            internal override SizeF Extent
            {
                get { return m_extent; }
            }

            internal override void Layout(int dpi)
            {
                var data = Data ?? string.Empty;
                var modules = 11 * data.Length + 35;
                var height = (float)Height;
                m_dataFont = Fonts.Get("Univers", Math.Max(8, Math.Min(Height / 3, 40)));
                m_textFont = null;
                if (Text != null && Text.Enabled)
                {
                    m_textFont = FontOf(Text.FontName, Text.Height, dpi);
                    height += Text.Distance + Fonts.Measure(data, m_textFont).Height;
                }
                m_extent = new SizeF(modules * Math.Max(1, WidthEnlargement), height);
            }

            internal override void Draw(Graphics g, System.Drawing.RectangleF box)
            {
                var bars = new System.Drawing.RectangleF(box.Left, box.Top, box.Width, Height);
                using (var pen = new Pen(System.Drawing.Color.Black, Math.Max(1, WidthEnlargement)))
                    g.DrawRectangle(pen, bars.X, bars.Y, bars.Width, bars.Height);
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    g.DrawString((Type ?? "") + "\n" + Data, m_dataFont, Brushes.Black, bars, format);
                    if (m_textFont != null)
                    {
                        format.LineAlignment = StringAlignment.Near;
                        var text = System.Drawing.RectangleF.FromLTRB(box.Left, bars.Bottom + Text.Distance, box.Right, box.Bottom);
                        g.DrawString(Data ?? string.Empty, m_textFont, Brushes.Black, text, format);
                    }
                }
            }

            /// <summary>The human-readable line under a barcode.</summary>
            public class BarText
            {
                public BarText()
                {
                    FontName = "Univers";
                    Height = 8;
                }

                public Alignment Alignment { get; set; }

                public bool Enabled { get; set; }

                public string FontName { get; set; }

                /// <summary>The font's height in points.</summary>
                public int Height { get; set; }

                /// <summary>Dots between the bars and the text.</summary>
                public int Distance { get; set; }
            }

            /// <summary>The settings of 2D and stacked symbologies; the stand-in's box takes none of them into account.</summary>
            public class BarAdvanced
            {
                public int? AspectHeightRatio { get; set; }
                public bool? BarText2DEnable { get; set; }
                public int? Columns { get; set; }
                public bool? ECISupport { get; set; }
                public int? ErrorCorrection { get; set; }
                public bool? MenuSymbol { get; set; }
                public int? Rows { get; set; }
                public int? SecurityLevel { get; set; }
                public int? SegmentsPerRow { get; set; }
                public int? SeparatorCharacter { get; set; }
                public int? SeparatorRowHeight { get; set; }
                public int? SymbolAppend { get; set; }
                public bool? Truncate { get; set; }
            }
        }

        /// <summary>A rectangle outline LineWidth dots wide.</summary>
        public class Rectangle : Base
        {
            public Rectangle()
            {
                LineWidth = 1;
            }

            public Rectangle(int x, int y, int width, int height, int lineWidth)
            {
                Point = new Point(x, y);
                Width = width;
                Height = height;
                LineWidth = lineWidth;
            }

            public int Width { get; set; }

            public int Height { get; set; }

            public int LineWidth { get; set; }

            internal override SizeF Extent
            {
                get { return new SizeF(Width, Height); }
            }

            internal override void Draw(Graphics g, System.Drawing.RectangleF box)
            {
                Outline(box, LineWidth, (pen, inner) => g.DrawRectangle(pen, inner.X, inner.Y, inner.Width, inner.Height));
            }

            /// <summary>Draws an outline LineWidth wide that stays inside the box.</summary>
            internal static void Outline(System.Drawing.RectangleF box, int lineWidth, Action<Pen, System.Drawing.RectangleF> draw)
            {
                var inset = lineWidth / 2f;
                using (var pen = new Pen(System.Drawing.Color.Black, Math.Max(1, lineWidth)))
                    draw(pen, new System.Drawing.RectangleF(box.X + inset, box.Y + inset, Math.Max(0, box.Width - lineWidth), Math.Max(0, box.Height - lineWidth)));
            }
        }

        /// <summary>An ellipse outline LineWidth dots wide in a Width by Height box.</summary>
        public class Ellipse : Base
        {
            public Ellipse()
            {
                LineWidth = 1;
            }

            public int Width { get; set; }

            public int Height { get; set; }

            public int LineWidth { get; set; }

            internal override SizeF Extent
            {
                get { return new SizeF(Width, Height); }
            }

            internal override void Draw(Graphics g, System.Drawing.RectangleF box)
            {
                Rectangle.Outline(box, LineWidth, g.DrawEllipse);
            }
        }

        /// <summary>A line from Point to EndPoint, LineWidth dots wide.</summary>
        public class Line : Base
        {
            public Line()
            {
                LineWidth = 1;
            }

            public Point EndPoint { get; set; }

            public int LineWidth { get; set; }

            internal override bool Turns
            {
                get { return false; }
            }

            /// <summary>The end point relative to the start, which is the anchor; the alignment plays no part.</summary>
            internal override SizeF Extent
            {
                get { return SizeF.Empty; }
            }

            internal override void Draw(Graphics g, System.Drawing.RectangleF box)
            {
                using (var pen = new Pen(System.Drawing.Color.Black, Math.Max(1, LineWidth)))
                    g.DrawLine(pen, 0, 0, EndPoint.X - Point.X, -(EndPoint.Y - Point.Y));
            }
        }
    }
}
