// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Communication.USBHost, the printer's USB host
// ports where scanners are plugged in. Here they are this machine's USB serial-emulation devices (/dev/ttyACM*),
// which give a scanner's text as a byte stream.
using System;
using System.IO;
using System.Linq;

namespace Intermec.Printer.Communication
{
    public class USBHost : IDisposable
    {
        private readonly string m_portName;
        private FileStream m_stream;

        public USBHost(string portName)
        {
            m_portName = portName;
        }

        public static string[] GetPortNames()
        {
            return Directory.Exists("/dev") ? Directory.GetFiles("/dev", "ttyACM*").OrderBy(p => p).ToArray() : new string[0];
        }

        public void Open()
        {
            m_stream = new FileStream(m_portName, FileMode.Open, FileAccess.ReadWrite);
        }

        public FileStream GetStream()
        {
            return m_stream;
        }

        public void Close()
        {
            if (m_stream != null)
                m_stream.Dispose();
            m_stream = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
