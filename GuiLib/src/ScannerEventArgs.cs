/*
 * Carries one scanned line of text with its carriage returns and newline removed.
 */
using System;

namespace GuiLib
{
    public class ScannerEventArgs : EventArgs
    {
        public readonly string Data;

        public ScannerEventArgs(string data)
        {
            Data = data;
        }
    }
}
