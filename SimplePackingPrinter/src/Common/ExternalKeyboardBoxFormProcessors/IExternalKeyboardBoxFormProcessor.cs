/*
 * Contract for processors that take raw key bytes and raise command events, plus an enum of form
 * actions.
 */
using System;

namespace Common.ExternalKeyboardBoxFormProcessors
{
    public interface IExternalKeyboardBoxFormProcessor
    {
        event EventHandler<ExternalKeyboardBoxFormProcessorArgs> CommandEvent;
        void Process(byte key);
    }

    public enum ExternalKeyboardBoxFormProcessorActions { Print, Cancel, Repeat, CloseBox, ProductSelect }
}
