// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Configuration, the printer's setup parameters
// (e.g. "Printing,Media,Print Area,Media Width"), read from and written to the stand-in's settings file.
using System;

namespace Intermec.Printer
{
    public class Configuration : IDisposable
    {
        public string GetParameter(string name)
        {
            var value = StandInSettings.Get(name);
            if (value == null)
                throw new GeneralException(GeneralException.UnknownParameter, "Unknown parameter \"" + name + "\"");
            return value;
        }

        public void SetParameter(string name, int value)
        {
            SetParameter(name, value.ToString());
        }

        public void SetParameter(string name, string value)
        {
            StandInSettings.Set(name, value);
        }

        public void Dispose()
        {
        }
    }
}
