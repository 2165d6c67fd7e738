/*
 * Converts horizontal label values between pixel counts and inch or millimetre text, scaling by
 * the horizontal DPI. Mode is static, so setting it switches the unit for every instance and also
 * for LabelScales, which reads it. The TypeConverter overrides handle only strings and delegate to
 * the Directed methods. The static object-based methods repeat that arithmetic, and every
 * conversion throws for any other mode.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SimplePacking.Label.Sticker.Views
{
	using Utils = SimplePacking.Label.Sticker.Utils;

	public class PointToUnitTypeConverterX : TypeConverter
	{
		public static Ruler.Modes Mode;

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
			float X;
			// Text that is null or fails to parse leaves X at 0, which converts to 0 pixels.
			float.TryParse((string)value, out X);
			return DirectedConvertFrom(X);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return DirectedConvertTo((int)value);
		}

		public static string DirectedConvertTo(int X)
		{
			switch (Mode)
			{
				case Ruler.Modes.Inches:
					return (X / Utils.GetDpiX()).ToString("F2");
				case Ruler.Modes.Millimetres:
					// A DPI of 96 gives 3.78 pixels per millimetre, so 254 pixels shows as "67".
					return (X / (Utils.GetDpiX() / 25.4F)).ToString("F0");
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public static int DirectedConvertFrom(float X)
		{
			switch (Mode)
			{
				case Ruler.Modes.Inches:
					return (int)Math.Round(X * Utils.GetDpiX());
				case Ruler.Modes.Millimetres:
					return (int)Math.Round(X * (Utils.GetDpiX() / 25.4F));
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public static string ConvertToStatic(object value)
		{
			var X = (int)value;

			switch (Mode)
			{
				case Ruler.Modes.Inches:
					return (X / Utils.GetDpiX()).ToString("F2");
				case Ruler.Modes.Millimetres:
					return (X / (Utils.GetDpiX() / 25.4F)).ToString("F0");
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public static int ConvertFromStatic(object value)
		{
			float X;
			float.TryParse(value.ToString(), out X);

			switch (Mode)
			{
				case Ruler.Modes.Inches:
					return (int)Math.Round(X * Utils.GetDpiX());
				case Ruler.Modes.Millimetres:
					// The result is rounded, not truncated: 10 mm at a DPI of 96 is 37.8 pixels,
					// returned as 38.
					return (int)Math.Round(X * (Utils.GetDpiX() / 25.4F));
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
