using BusinessSolutions.Intermec.Gui.Events;

namespace SimplePackingPrinter
{
    /// <summary>
    /// Carries one key of the external keyboard into a form's event loop.
    /// </summary>
    class ExternalKeyboardEvent : IEvent
    {
        public readonly byte Key;

        public ExternalKeyboardEvent(byte key)
        {
            Key = key;
        }
    }
}
