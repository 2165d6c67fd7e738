using System;
using System.Threading;
using USBHost = Intermec.Printer.Communication.USBHost;

namespace BusinessSolutions.Intermec.Scanner
{
    public class ExternalKeyboardEventArgs : EventArgs
    {
        public ExternalKeyboardEventArgs(byte key)
        {
            Key = key;
        }

        /// <summary>
        /// The key's character code, e.g. (byte)'5' or (byte)'\n'.
        /// </summary>
        public byte Key { get; private set; }
    }

    /// <summary>
    /// Reads the keys of one HID keyboard (a keypad sending character codes), one reading thread per
    /// port of the device, in the way GuiLib's ScannerControl reads a scanner. KeyPressedEvent is
    /// raised on the reading threads, once per byte.
    /// </summary>
    public class ExternalKeyboardDataReceiver : HIDInputDeviceReceiver
    {
        public event EventHandler<ExternalKeyboardEventArgs> KeyPressedEvent;

        internal override IDisposable OpenPort(string port)
        {
            return new PortReader(port, OnKey);
        }

        private void OnKey(byte key)
        {
            if (KeyPressedEvent != null)
                KeyPressedEvent(this, new ExternalKeyboardEventArgs(key));
        }

        private class PortReader : IDisposable
        {
            private readonly USBHost m_usbHost;
            private readonly Thread m_thread;
            private readonly Action<byte> m_onKey;
            private volatile bool m_exit;

            public PortReader(string portName, Action<byte> onKey)
            {
                m_onKey = onKey;
                m_usbHost = new USBHost(portName);
                m_thread = new Thread(ThreadProc) { Name = "keyboard " + portName };
                m_thread.Start();
            }

            private void ThreadProc()
            {
                var buffer = new byte[1024];
                try
                {
                    m_usbHost.Open();
                    var stream = m_usbHost.GetStream();
                    while (!m_exit)
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read == 0)
                            Thread.Sleep(10);
                        for (int i = 0; i < read; i++)
                            m_onKey(buffer[i]);
                    }
                }
                catch (Exception e)
                {
                    // Closing the port ends a blocked read with an exception; other failures end the reading.
                    if (!m_exit)
                        GuiLib.Log.Print(e);
                }
            }

            /// <summary>
            /// The port is closed before the join so that a blocked read returns.
            /// </summary>
            public void Dispose()
            {
                m_exit = true;
                try
                {
                    m_usbHost.Close();
                    m_usbHost.Dispose();
                }
                catch (Exception e)
                {
                    GuiLib.Log.Print(e);
                }
                m_thread.Join();
            }
        }
    }
}
