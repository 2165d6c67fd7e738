// Stands in for the Intermec printer SDK's serial port (Intermec.Printer.Communication.SerialPort):
// the printer's RS-232 port, here this machine's serial ports through System.IO.Ports.
using System.IO;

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
            return System.IO.Ports.SerialPort.GetPortNames();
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
