using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common;
using Common.Label;
using Svg;

namespace SimplePacking.Label.Sticker.Views.Images
{
    /// <summary>
    /// A handling symbol from an SVG file. The printer prints pictures only, so the symbol is
    /// rendered to PNG (ImageBase64) at the item's size, and again when it is drawn at another size.
    /// </summary>
    public class ManipulativeSymbolLabelItemView : ImageLabelItemView
    {
        public ManipulativeSymbolLabelItemView(Project project, ImageLabelItem imageLabelItem) : base(project, imageLabelItem)
        {
        }

        [Category("Изображение"), DisplayName("Символ"), ReadOnly(true)]
        public override string ImageFileName
        {
            get => Path.GetFileNameWithoutExtension(m_item.ImageFileName);
            set => m_item.ImageFileName = value;
        }

        protected override void DrawContent(Graphics g)
        {
            if (Image == null || Image.Size != ContentSize)
                Render();
            base.DrawContent(g);
        }

        private void Render()
        {
            if (!File.Exists(m_item.ImageFileName))
                return;
            var document = SvgDocument.Open(m_item.ImageFileName);
            var width = m_item.Width > 0 ? m_item.Width : (int)Math.Ceiling(document.GetDimensions().Width);
            var height = m_item.Height > 0 ? m_item.Height : (int)Math.Ceiling(document.GetDimensions().Height);
            using (var bitmap = document.Draw(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                m_item.ImageBase64 = Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
