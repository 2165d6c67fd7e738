/*
 * Does the same conversions as PointToUnitTypeConverterX for vertical values, scaling by the
 * vertical DPI. Mode here is a static property separate from the X converter's field, so each
 * axis's unit must be set on its own. Unlike the X converter, an unknown mode falls back to raw
 * pixel values instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SimplePacking.Label.Sticker.Views
{
	using Utils = SimplePacking.Label.Sticker.Utils;

	public class PointToUnitTypeConverterY : TypeConverter
	{
		public static Ruler.Modes Mode { get; set; }

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			float Y;
			// A null or unparsable string leaves Y at 0.
			float.TryParse((string)value, out Y);
			return DirectedConvertFrom(Y);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return DirectedConvertTo((int)value);
		}

		public static string DirectedConvertTo(int Y)
		{
			switch (Mode)
			{
				case Ruler.Modes.Inches:
					return (Y / Utils.GetDpiY()).ToString("F2");
				case Ruler.Modes.Millimetres:
					return (Y / (Utils.GetDpiY() / 25.4F)).ToString("F0");
				default:
					return Y.ToString(CultureInfo.InvariantCulture);
			}
		}

		public static int DirectedConvertFrom(float Y)
		{
			switch (Mode)
			{
				case Ruler.Modes.Inches:
					// Rounds to the nearest pixel, as the X converter does.
					return (int)Math.Round(Y * Utils.GetDpiY());
				case Ruler.Modes.Millimetres:
					return (int)Math.Round(Y * (Utils.GetDpiY() / 25.4F));
				default:
					// An unknown mode truncates the float toward zero, unlike the rounded inch and
					// millimetre cases.
					return (int)Y;
			}
		}

	}
}
