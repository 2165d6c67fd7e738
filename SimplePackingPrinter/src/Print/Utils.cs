/*
 * Computes a modulo-10 check digit, weighting digits 3,1,3… from the right; for "12", 2×3+1×1=7,
 * giving '3'.
 */
namespace SimplePackingPrinter.Print
{
	internal static class Utils
	{
		public static char Mod10CheckDigit(string data)
		{
			int weight = 3;
			int total = 0;

			int pos = data.Length;
			while (pos > 0)
			{
				pos -= 1;
				total += ((int)data[pos] - 48) * weight;
				weight = (weight == 3) ? 1 : 3;
			}

			return (char)(((10 - (total % 10)) % 10) + 48);
		}
	}
}
