using System;
using System.Linq;

namespace BusinessSolutions.Intermec.Gui
{
    /// <summary>
    /// The printer's identity: serial and configuration numbers from GuiLib's PrinterInfo (read when
    /// the application starts), and the firmware version from the printer's configuration.
    /// </summary>
    public static class PrinterInfo
    {
        private const string FirmwareVersionParameter = "System Settings,Firmware Version";

        public static string SerialNumber
        {
            get { return GuiLib.PrinterInfo.SerialNumber; }
        }

        public static string ConfigurationNumber
        {
            get { return GuiLib.PrinterInfo.ConfigurationNumber; }
        }

        /// <summary>
        /// Null when the printer does not report it.
        /// </summary>
        public static string FirmwareVersion
        {
            get
            {
                try
                {
                    using (var configuration = new global::Intermec.Printer.Configuration())
                        return configuration.GetParameter(FirmwareVersionParameter);
                }
                catch (global::Intermec.Printer.GeneralException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// True for firmware 10.17 or later (the version's first two numbers, e.g. "10.17.016540").
        /// An unknown or unreadable version counts as older.
        /// </summary>
        public static bool FirmwareVersion_Late1017
        {
            get
            {
                var parts = (FirmwareVersion ?? string.Empty).Split('.');
                int major, minor;
                if (parts.Length < 2 || !int.TryParse(parts[0], out major) ||
                    !int.TryParse(new string(parts[1].TakeWhile(char.IsDigit).ToArray()), out minor))
                    return false;
                return major > 10 || (major == 10 && minor >= 17);
            }
        }
    }
}
