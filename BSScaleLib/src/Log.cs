using System;

namespace BSScaleLib
{
    /// <summary>
    /// The log the scale code writes to (GuiLib.Log while it lived in GuiLib), handed on to BSLogs.
    /// </summary>
    internal static class Log
    {
        public static void Print(Exception exp)
        {
            BSLogs.Logger.Error(exp);
        }

        public static void Print(string text)
        {
            BSLogs.Logger.Trace(text);
        }
    }
}
