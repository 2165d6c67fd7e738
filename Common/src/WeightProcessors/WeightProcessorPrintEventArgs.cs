/*
 * Carries the scale reading that triggered a Print event to its handlers.
 */
using System;
using BSScaleLib;

namespace Common.WeightProcessors
{
	public class WeightProcessorPrintEventArgs : EventArgs
	{
		public readonly WeightInfo Weight;

		public WeightProcessorPrintEventArgs(WeightInfo inf)
		{
			Weight = inf;
		}
	}
}
