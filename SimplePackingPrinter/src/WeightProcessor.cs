/*
 * Turns a stream of scale readings into print events. Print is raised once per load, when a stable
 * weight above the minimum follows a stable weight at or below it.
 */
using System;
using GuiLib.Scale;

namespace SimplePackingPrinter
{
	class WeightProcessorPrintEventArgs: EventArgs
	{
		public readonly WeightInfo Weight;
		
		public WeightProcessorPrintEventArgs (WeightInfo inf)
		{
			Weight = inf;
		}
	}
	
	class WeightProcessor
	{
		public WeightInfo Weight;
		readonly decimal m_minWeight;
		/// <summary>
		/// Starts false, so a load already on the scale when readings begin raises no Print until
		/// the scale first settles at or below the minimum.
		/// </summary>
		bool m_wasNull;
		
		public WeightProcessor (decimal minWeight)
		{
			m_minWeight = minWeight;
		}
		
		public event EventHandler <WeightProcessorPrintEventArgs> Print;
		
		public void AddWegith(WeightInfo info)
		{
			Weight = info;
			if (Weight == null) {
				return;
			}
			// Example with a minimum of 0.05: a stable 0.00 arms the processor, and a stable 1.20
			// then prints and disarms it. Further stable 1.20 readings print nothing until a
			// stable weight of 0.05 or less arms it again; unstable readings change nothing.
			if (m_wasNull && Weight.Weight > m_minWeight && Weight.StableState == StableState.Stable) {
				m_wasNull = false;
				if (Print != null) {
					Print (this, new WeightProcessorPrintEventArgs (Weight));
				}
			} else if (Weight.Weight <= m_minWeight && Weight.StableState == StableState.Stable) {
				m_wasNull = true;
			}
		}
	}
}
