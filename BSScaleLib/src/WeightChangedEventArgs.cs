/*
 * Carries one reading, possibly null, to WeightChanged handlers.
 */
using System;

namespace BSScaleLib
{
	public class WeightChangedEventArgs: EventArgs
	{
		public readonly WeightInfo WeightInfo;

		public WeightChangedEventArgs(WeightInfo info)
		{
			WeightInfo = info;
		}
	}
}
