/*
 * A stable reading at or below the minimum arms the processor; a stable reading above the minimum
 * then raises Print and disarms it.
 */
using System;
using BSScaleLib;

namespace Common.WeightProcessors
{
	public class ZeroWeightRequiredProcessor : IWeightProcessor, IWasNullNotifier
	{
		private readonly decimal m_minWeight;
		private bool m_wasNull;

		public ZeroWeightRequiredProcessor(decimal minWeight)
		{
			m_minWeight = minWeight;
		}

		public void AddWeigth(WeightInfo info)
		{
			Weight = info;
			if (Weight == null)
				return;
			if (m_wasNull && Weight.Weight > m_minWeight && Weight.StableState == StableState.Stable)
			{
				m_wasNull = false;
				var eventHandler = Print;
				if (eventHandler == null)
					return;
				eventHandler(this, new WeightProcessorPrintEventArgs(Weight));
			}
			else
			{
				// Every stable reading at or below the minimum, armed or not, raises WasNull
				// again. E.g. with minimum 0.02, two stable readings of 0.00 give two WasNull
				// events, and a stable 0.50 then prints once.
				if (Weight.Weight > m_minWeight || Weight.StableState != StableState.Stable)
					return;
				m_wasNull = true;
				var wasNull = WasNull;
				if (wasNull == null)
					return;
				wasNull(this, EventArgs.Empty);
			}
		}

		public event EventHandler<WeightProcessorPrintEventArgs> Print;
		public event EventHandler<EventArgs> WasNull;
		public WeightInfo Weight { get; private set; }
	}
}
