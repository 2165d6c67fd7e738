/*
 * Prints whenever a reading carries a revision that differs from the last printed one, regardless
 * of its weight or stability.
 */
using System;
using BSScaleLib;

namespace Common.WeightProcessors
{
	public class RevisionBasedWeightProcessor : IWeightProcessor
	{
		/// <summary>
		/// Starts at 0, so a first reading with revision 0 does not print.
		/// </summary>
		private ulong m_lastRevision;

		public WeightInfo Weight { get; set; }
		public event EventHandler<WeightProcessorPrintEventArgs> Print;

		public void AddWeigth(WeightInfo weightInfo)
		{
			Weight = weightInfo;
			if (Weight == null || Weight.Revision == m_lastRevision)
				return;
			BSLogs.Logger.Trace(string.Format("Weight revision is {0}", m_lastRevision));
			m_lastRevision = Weight.Revision;
			var eventHandler = Print;
			if (eventHandler == null)
				return;
			eventHandler(this, new WeightProcessorPrintEventArgs(Weight));
		}
	}
}
