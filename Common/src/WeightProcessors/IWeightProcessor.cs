using System;
using BSScaleLib;

namespace Common.WeightProcessors
{
	/// <summary>
	/// Takes scale readings one by one and raises Print when a portion should be printed.
	/// </summary>
	public interface IWeightProcessor
	{
		WeightInfo Weight { get; }
		event EventHandler<WeightProcessorPrintEventArgs> Print;
		void AddWeigth(WeightInfo weightInfo);
	}

	/// <summary>
	/// Raises WasNull when the scale has been unloaded, so the next portion can be printed.
	/// </summary>
	public interface IWasNullNotifier
	{
		event EventHandler<EventArgs> WasNull;
	}
}
