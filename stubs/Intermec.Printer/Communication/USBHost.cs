// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Communication.USBHost, the printer's USB host
// ports where scanners are plugged in. Here they are this machine's USB serial-emulation devices (/dev/ttyACM*),
// which give a scanner's text as a byte stream.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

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
            m_stream = new DeviceStream(m_portName);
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

        /// <summary>
        /// The device unbuffered; a read waits for data in short polls, so that Close ends a read that waits, as
        /// unplugging the device does.
        /// </summary>
        private class DeviceStream : FileStream
        {
            private const short PollIn = 1;
            private volatile bool m_closed;

            [StructLayout(LayoutKind.Sequential)]
            private struct PollFd
            {
                public int Fd;
                public short Events;
                public short Revents;
            }

            [DllImport("libc", SetLastError = true)]
            private static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);

            public DeviceStream(string path) : base(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1)
            {
            }

            public override int Read(byte[] array, int offset, int count)
            {
                var fds = new[] { new PollFd { Fd = SafeFileHandle.DangerousGetHandle().ToInt32(), Events = PollIn } };
                while (!m_closed)
                {
                    if (poll(fds, 1, 100) > 0)
                        return base.Read(array, offset, count);
                }
                return 0;
            }

            protected override void Dispose(bool disposing)
            {
                m_closed = true;
                base.Dispose(disposing);
            }
        }
    }
}
