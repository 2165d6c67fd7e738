/*
 * Keeps a decoded Image of ImageBase64, decoded again only when that string changes, and sizes the
 * content by the item's Width and Height or, where one is 0, by the picture. Choosing a file
 * re-encodes it as PNG into ImageBase64 before the file name is stored. With no picture, the
 * content is a gray frame, 100 by 100 unless a size is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Common;
using Common.Label;

namespace SimplePacking.Label.Sticker.Views.Images
{
    /// <summary>
    /// A picture kept in the project as PNG (ImageBase64), which is what the printer installs.
    /// Choosing a file reads it in; Width and Height of 0 take the picture's own size.
    /// </summary>
    public class ImageLabelItemView : BaseView
    {
        /// <summary>
        /// Protected so the handling-symbol view can read the file name and write its rendered PNG.
        /// </summary>
        protected readonly ImageLabelItem m_item;
        /// <summary>
        /// The ImageBase64 string m_image was decoded from; Image compares against it on each read.
        /// </summary>
        private string m_shownBase64;
        private Image m_image;

        public ImageLabelItemView(Project project, ImageLabelItem imageLabelItem) : base(project, imageLabelItem)
        {
            m_item = imageLabelItem;
        }

        [Category("Изображение"), DisplayName("Файл"), Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        public virtual string ImageFileName
        {
            get => m_item.ImageFileName;
            set
            {
                // Image.FromFile throws on a missing or unreadable file, and since the file name
                // is stored last, a failure leaves both ImageBase64 and ImageFileName as they
                // were.
                using (var image = Image.FromFile(value))
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Png);
                    m_item.ImageBase64 = Convert.ToBase64String(stream.ToArray());
                }
                m_item.ImageFileName = value;
            }
        }

        [Category("Изображение"), UnitDisplayName("Ширина"), TypeConverter(typeof(PointToUnitTypeConverterX))]
        public int Width
        {
            // Reads the size as drawn, so a stored 0 shows as the picture's width; setting stores
            // the value as given.
            get => ContentSize.Width;
            set => m_item.Width = value;
        }

        [Category("Изображение"), UnitDisplayName("Высота"), TypeConverter(typeof(PointToUnitTypeConverterY))]
        public int Height
        {
            get => ContentSize.Height;
            set => m_item.Height = value;
        }

        public override void Resize(int dx, int dy)
        {
            // Starts from the drawn size, so with Width 0 and a 120-pixel picture a dx of 10
            // stores 130, fixing the width from then on.
            Width = Math.Max(1, Width + dx);
            Height = Math.Max(1, Height + dy);
        }

        protected Image Image
        {
            get
            {
                if (m_item.ImageBase64 != m_shownBase64)
                {
                    // The old image is disposed before the new one is decoded, since nothing else
                    // holds it.
                    m_image?.Dispose();
                    m_image = null;
                    m_shownBase64 = m_item.ImageBase64;
                    if (!string.IsNullOrEmpty(m_shownBase64))
                        m_image = Image.FromStream(new MemoryStream(Convert.FromBase64String(m_shownBase64)));
                }
                return m_image;
            }
        }

        protected override Size ContentSize
        {
            get
            {
                var image = Image;
                // For example Width 0, Height 40 and a 120 by 80 picture give 120 by 40, and with
                // no picture 100 by 40.
                return new Size(m_item.Width > 0 ? m_item.Width : image?.Width ?? 100, m_item.Height > 0 ? m_item.Height : image?.Height ?? 100);
            }
        }

        protected override void DrawContent(Graphics g)
        {
            var size = ContentSize;
            var image = Image;
            if (image != null)
            {
                g.DrawImage(image, 0, 0, size.Width, size.Height);
                return;
            }
            g.DrawRectangle(Pens.Gray, 0, 0, size.Width - 1, size.Height - 1);
            // Falls back to the item's Name when no file has been chosen.
            g.DrawString(Path.GetFileName(m_item.ImageFileName ?? m_item.Name), SystemFonts.DefaultFont, Brushes.Gray, 2, 2);
        }

        /// <summary>
        /// Picks the picture file (Mono's FileNameEditor opens no dialog).
        /// </summary>
        private class ImageFileNameEditor : UITypeEditor
        {
            /// <summary>
            /// Modal makes the grid show a button that calls EditValue.
            /// </summary>
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                using (var dialog = new OpenFileDialog { Filter = "Изображения|*.png;*.bmp;*.jpg;*.jpeg;*.gif|Все файлы|*.*" })
                    return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }
}
