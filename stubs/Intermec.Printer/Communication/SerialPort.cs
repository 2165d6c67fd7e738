// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Communication.SerialPort, the printer's serial
// ports. Here they are this machine's serial ports (/dev/ttyS*, /dev/ttyUSB*) through System.IO.Ports.
using System.IO;
using System.Linq;

namespace Intermec.Printer.Communication
{
    public class SerialPort
    {
        private readonly System.IO.Ports.SerialPort m_port;

        public SerialPort(string portName)
        {
            m_port = new System.IO.Ports.SerialPort(portName);
        }

        public static string[] GetPortNames()
        {
            if (!Directory.Exists("/dev"))
                return new string[0];
            return Directory.GetFiles("/dev", "ttyS*").Concat(Directory.GetFiles("/dev", "ttyUSB*")).OrderBy(p => p).ToArray();
        }

        /// <summary>The port's stream; it takes ReadTimeout/WriteTimeout and throws TimeoutException when they pass.</summary>
        public Stream BaseStream
        {
            get { return m_port.BaseStream; }
        }

        public void Open()
        {
            m_port.Open();
        }

        public void Close()
        {
            m_port.Close();
        }
    }
}
