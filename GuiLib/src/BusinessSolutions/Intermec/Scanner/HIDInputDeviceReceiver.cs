using System;
using System.Collections.Generic;

namespace BusinessSolutions.Intermec.Scanner
{
    /// <summary>
    /// Reads one HID device on all its ports. Setting another device (or null) closes the ports of
    /// the previous one; Stop closes them for good.
    /// </summary>
    public abstract class HIDInputDeviceReceiver
    {
        private readonly object m_sync = new object();
        private readonly List<IDisposable> m_ports = new List<IDisposable>();
        private HIDInputDevice m_device;

        public HIDInputDevice Device
        {
            get { return m_device; }
            set
            {
                lock (m_sync)
                {
                    Close();
                    m_device = value;
                    if (m_device == null)
                        return;
                    foreach (var port in m_device.Ports)
                        m_ports.Add(OpenPort(port));
                }
            }
        }

        public void Stop()
        {
            lock (m_sync)
            {
                Close();
                m_device = null;
            }
        }

        internal abstract IDisposable OpenPort(string port);

        private void Close()
        {
            m_ports.ForEach(x => x.Dispose());
            m_ports.Clear();
        }
    }
}
