using System;

namespace BusinessSolutions.Intermec.Gui.Events
{
    /// <summary>
    /// An action queued as a message: the loop runs it when it gets there.
    /// </summary>
    public class CallEvent : IEvent
    {
        internal readonly Action Action;

        public CallEvent(Action action)
        {
            Action = action;
        }
    }
}
