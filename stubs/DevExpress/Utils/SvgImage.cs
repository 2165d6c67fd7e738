// Stands in for DevExpress WinForms: DevExpress.Utils.Svg.SvgImage, an SVG picture (drawn with the Svg package).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace DevExpress.Utils.Svg
{
    /// <summary>
    /// An SVG picture. Resources load it through its TypeConverter (from the SVG text or its bytes)
    /// or, for a file reference, through the Stream constructor.
    /// </summary>
    [TypeConverter(typeof(SvgImageConverter))]
    public class SvgImage
    {
        private readonly global::Svg.SvgDocument m_document;

        public SvgImage(Stream stream)
        {
            m_document = global::Svg.SvgDocument.Open<global::Svg.SvgDocument>(stream);
        }

        internal Bitmap Render(int width, int height) => m_document.Draw(width, height);
    }

    internal sealed class SvgImageConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(string) || sourceType == typeof(byte[]) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
                value = Encoding.UTF8.GetBytes(text);
            if (value is byte[] bytes)
                return new SvgImage(new MemoryStream(bytes));
            return base.ConvertFrom(context, culture, value);
        }
    }
}
