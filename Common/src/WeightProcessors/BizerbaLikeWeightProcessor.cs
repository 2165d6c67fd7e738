/*
 * Turns a stream of scale readings into print requests: each reading that is stored and is both
 * stable and at least the minimum weight raises Print. Identical readings, and stable readings
 * that move by less than the tolerance, are dropped, so the same load does not print again.
 */
using System;
using BSScaleLib;

namespace Common.WeightProcessors
{
	public class BizerbaLikeWeightProcessor : IWeightProcessor
	{
		private readonly decimal m_minWeight;
		private readonly decimal m_tolerance;

		public event EventHandler<WeightProcessorPrintEventArgs> Print;

		public WeightInfo Weight { get; private set; }

		public void AddWeigth(WeightInfo weightInfo)
		{
			// Null clears the held reading, so the next reading is stored without any tolerance
			// comparison.
			if (weightInfo == null)
			{
				Weight = null;
				return;
			}
			if (Equals(weightInfo, Weight))
				return;
			// A change smaller than the tolerance is dropped only while the held reading is
			// stable, so an unstable reading is always replaced and the first reading is checked.
			if (Weight != null && Math.Abs(weightInfo.Weight - Weight.Weight) < m_tolerance && Weight.StableState == StableState.Stable)
				return;
			Weight = weightInfo;
			// E.g. with tolerance 0.005 and a held stable 1.000, a reading of 1.003 is dropped,
			// while a stable 1.010 is stored and prints again if it is at least the minimum.
			if (weightInfo.StableState == StableState.Stable && weightInfo.Weight >= m_minWeight)
			{
				BSLogs.Logger.Trace(string.Format("weightInfo.Weight: {0}", weightInfo.Weight));
				BSLogs.Logger.Trace(string.Format("Weight.Weight: {0}", Weight.Weight));
				BSLogs.Logger.Trace(string.Format("m_tolerance: {0}", m_tolerance));
				BSLogs.Logger.Trace(string.Format("m_minWeight: {0}", m_minWeight));
				var eventHandler = Print;
				if (eventHandler == null)
					return;
				eventHandler.Invoke(this, new WeightProcessorPrintEventArgs(weightInfo));
			}
		}

		public BizerbaLikeWeightProcessor(decimal minWeight, decimal tolerance = 0m)
		{
			m_minWeight = minWeight;
			m_tolerance = tolerance;
			BSLogs.Logger.Trace(string.Format("BizerbaWeightProcessor: minWeight {0} and tolerance {1}",
				minWeight, tolerance));
		}
	}
}
