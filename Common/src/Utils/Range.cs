/*
 * Inclusive integer and generic bounds used by Utils.CheckRange; nothing checks that From does not
 * exceed To.
 */
namespace Common.Utils
{
	public class Range
	{
		public readonly int From;
		public readonly int To;

		public Range(int from, int to)
		{
			From = from;
			To = to;
		}
	}

	public class Range<T>
	{
		public readonly T From;
		public readonly T To;

		public Range(T from, T to)
		{
			From = from;
			To = to;
		}
	}
}
