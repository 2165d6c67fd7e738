// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Security, the scope in which the program acts
// as the printer user chosen through libidlprinter. The stand-in printer keeps no user separation, so the scope holds nothing.
using System;

namespace Intermec.Printer
{
    public class Security : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
