// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Status.StatusEventArgs, a printer status change.
using System;

namespace Intermec.Printer.Status
{
    public class StatusEventArgs : EventArgs
    {
    }
}
