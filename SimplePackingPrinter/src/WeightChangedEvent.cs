/*
 * An IEvent that carries one WeightInfo, fixed at construction, in a read-only field.
 */
using BusinessSolutions.Intermec.Gui.Events;
using BSScaleLib;

namespace SimplePackingPrinter
{
    class WeightChangedEvent:IEvent
    {
        public readonly WeightInfo WeightInfo;

        public WeightChangedEvent(WeightInfo weightInfo)
        {
            WeightInfo = weightInfo;
        }
    }
}
