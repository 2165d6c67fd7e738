/*
 * Carries the command kind and, for product selection, the buffered text to CommandEvent
 * subscribers. The shown processor passes null text for the other commands, and the internal
 * constructor keeps creation inside the assembly.
 */
using System;

namespace Common.ExternalKeyboardBoxFormProcessors
{
    public class ExternalKeyboardBoxFormProcessorArgs : EventArgs
    {
        public ExternalKeyboardBoxFormProcessorActions Action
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
            ExternalKeyboardBoxFormProcessorActions action, string bufferisedString)
        {
            Action = action;
            BufferisedString = bufferisedString;
        }
    }
}
