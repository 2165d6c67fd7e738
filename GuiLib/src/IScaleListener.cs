/*
 * Receives a notification whenever a scale reports a changed weight.
 */
using BSScaleLib;

namespace GuiLib
{
    public interface IScaleListener
    {
        void OnWeightChanged( WeightChangedEventArgs weightChangedEventArgs );
    }
}
