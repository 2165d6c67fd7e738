using System;

namespace Common.ExternalKeyboardBoxFormProcessors
{
    /// <summary>
    /// Event data for a keypad command; BufferisedString is null for every action except
    /// ProductSelect.
    /// </summary>
    public class ExternalKeyboardBoxFormProcessorArgs : EventArgs
    {
        public ExternakLeyboardBoxFormProcessorActions Action
        {
            get;
            private set;
        }

        public string BufferisedString
        {
            get;
            private set;
        }

        internal ExternalKeyboardBoxFormProcessorArgs(
            ExternakLeyboardBoxFormProcessorActions action, string bufferisedSring)
        {
            Action = action;
            BufferisedString = bufferisedSring;
        }
    }
}
