/*
 * Alternates between two states. It first waits for any reading below the minimum and raises
 * WasNull, then waits for a stable reading at or above the minimum, raises Print and starts over.
 */
using System;
using BSScaleLib;

namespace Common.WeightProcessors
{
	public class LessThanMinimumWeightProcessor : IWeightProcessor, IWasNullNotifier
	{
		private readonly decimal m_minimumWeight;
		private bool m_wasMinimum;

		public WeightInfo Weight { get; private set; }
		public event EventHandler<WeightProcessorPrintEventArgs> Print;
		public event EventHandler<EventArgs> WasNull;

		public LessThanMinimumWeightProcessor(decimal minimumWeight)
		{
			// A zero minimum is replaced by 1.
			m_minimumWeight = minimumWeight == decimal.Zero ? 1.000000M : minimumWeight;
		}

		public void AddWeigth(WeightInfo weightInfo)
		{
			Weight = weightInfo;
			if (Weight == null)
				return;
			// E.g. with minimum 0.5, a reading of 0.2 raises WasNull, an unstable 0.8 does
			// nothing, a stable 0.8 prints, and the next print needs another reading below 0.5
			// first.
			if (!m_wasMinimum)
			{
				if (weightInfo.Weight >= m_minimumWeight)
					return;
				m_wasMinimum = true;
				var wasNull = WasNull;
				if (wasNull == null)
					return;
				wasNull(this, EventArgs.Empty);
			}
			else
			{
				if (weightInfo.Weight < m_minimumWeight || weightInfo.StableState != StableState.Stable)
					return;
				m_wasMinimum = false;
				var eventHandler = Print;
				if (eventHandler == null)
					return;
				eventHandler(this, new WeightProcessorPrintEventArgs(weightInfo));
			}
		}
	}
}
