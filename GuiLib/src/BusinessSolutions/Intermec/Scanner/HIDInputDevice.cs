using System.Collections.Generic;
using System.IO;
using System.Linq;
using USBHost = Intermec.Printer.Communication.USBHost;

namespace BusinessSolutions.Intermec.Scanner
{
    /// <summary>
    /// A USB input device (scanner or keypad) on the printer's USB host ports; Id stays the same
    /// when the device is plugged in again.
    /// </summary>
    public class HIDInputDevice
    {
        internal HIDInputDevice(string id, string name, string[] ports)
        {
            Id = id;
            Name = name;
            Ports = ports;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string[] Ports { get; private set; }
    }

    public static class HIDInputDeviceEnumerator
    {
        /// <summary>
        /// The devices on the USB host ports now. A device is known by its USB identity
        /// (vendor/product/release, from the port's sysfs entry), and all ports with that identity
        /// are its ports; a port without one is a device by itself, known by the port's name.
        /// </summary>
        public static HIDInputDevice[] GetDevices()
        {
            return USBHost.GetPortNames()
                .GroupBy(UsbIdentity)
                .Select(x => new HIDInputDevice(x.Key, x.Key, x.ToArray()))
                .ToArray();
        }

        private static string UsbIdentity(string port)
        {
            var uevent = Path.Combine("/sys/class/tty", Path.GetFileName(port), "device/uevent");
            if (File.Exists(uevent))
            {
                var product = File.ReadAllLines(uevent).FirstOrDefault(x => x.StartsWith("PRODUCT="));
                if (product != null)
                    return product.Substring("PRODUCT=".Length);
            }
            return port;
        }
    }
}
