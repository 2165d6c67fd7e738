/*
 * Turns pixel values into inch or millimetre text for label scales and back, taking the unit from
 * the static mode on PointToUnitTypeConverterX and scaling by the vertical DPI.
 */
using System.Globalization;

namespace SimplePacking.Label.Sticker.Views
{
	using Utils = SimplePacking.Label.Sticker.Utils;

	public static class LabelScales
	{
		public static string GetScalesName()
		{
			switch (PointToUnitTypeConverterX.Mode)
			{
				case Ruler.Modes.Inches:
					return "дюйм";
				case Ruler.Modes.Millimetres:
					return "мм";
				default:
					return string.Empty;
			}
		}

		public static string ConvertToStatic(object value)
		{
			var X = (int)value;

			switch (PointToUnitTypeConverterX.Mode)
			{
				case Ruler.Modes.Inches:
					return (X / Utils.GetDpiY()).ToString("F2");
				case Ruler.Modes.Millimetres:
					return (X / (Utils.GetDpiY() / 25.4F)).ToString("F0");
				default:
					// Any other mode passes the pixel count through unchanged.
					return X.ToString(CultureInfo.InvariantCulture);
			}
		}

		public static int ConvertFromStatic(object value)
		{
			float X;
			// Text that fails to parse leaves X at 0, and each result is truncated toward zero
			// rather than rounded.
			float.TryParse(value.ToString(), out X);

			switch (PointToUnitTypeConverterX.Mode)
			{
				case Ruler.Modes.Inches:
					return (int)(X * Utils.GetDpiY());
				case Ruler.Modes.Millimetres:
					return (int)(X * (Utils.GetDpiY() / 25.4F));
				default:
					return (int)X;
			}
		}
	}
}
