/*
 * Reads text lines from a USB scanner on a background thread and raises Scanned once per line. The
 * constructor creates the port and starts the thread. The thread opens the port, reads up to 1024
 * bytes at a time, decodes them as ASCII and appends them to a buffer that keeps any partial line
 * between reads. Dispose sets the exit flag, closes the port and waits for the thread to end.
 * Failures during construction or reading are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Intermec.Printer;
using Intermec.Printer.Communication;
using System.Threading;

namespace GuiLib
{
    public class ScannerControl : IDisposable
    {
        /// <summary>
        /// Raised on the reader thread, not the UI thread; Data holds no line-ending characters.
        /// </summary>
        public event EventHandler<ScannerEventArgs> Scanned;

        private readonly USBHost m_usbHost;
        private readonly Thread m_thread;
        private FileStream m_fileStream;

        private bool m_exit;

        private string m_accumulateStr = String.Empty;

        public ScannerControl(string portName)
        {
            Log.Print("ScannerControl.ctor begin");

            try
            {
                Log.Print("ScannerControl.ctor create usb port");

                // If this throws, no thread starts and both fields stay null, which Dispose allows
                // for.
                m_usbHost = new USBHost(portName);
                
                Log.Print("ScannerControl.ctor start thread");

                m_thread = new Thread(ThreadProc);
                m_thread.Start();

                Log.Print("ScannerControl.ctor thread started");
            }
            catch (Exception exp)
            {
                Log.Print(exp);
            }

            Log.Print("ScannerControl.ctor end");
        }

        private void ThreadProc()
        {
            var buff = new byte[1024];

            try
            {
                Log.Print("ScannerControl.ThreadProc open usb port");

                m_usbHost.Open();

                Log.Print("ScannerControl.ThreadProc get stream");

                m_fileStream = m_usbHost.GetStream();

                while (!m_exit)
                {
                    var readed = m_fileStream.Read(buff, 0, 1024);
                    if (readed > 0)
                    {
                        Log.Print("ScannerControl.ThreadProc readed {0}", readed);

                        // Reads of "AB" and then "C\r\nD" raise one event with ABC and keep D for
                        // the next read.
                        m_accumulateStr += Encoding.ASCII.GetString(buff, 0, readed);
                        
                        var indexOf = m_accumulateStr.IndexOf('\n');
                        while (indexOf != -1)
                        {
                            var str = m_accumulateStr.Substring(0, indexOf);
                            str = str.Replace("\r", String.Empty);
                            // Removes the line together with its newline, so the loop finds the
                            // next line in the same chunk.
                            m_accumulateStr = m_accumulateStr.Remove(0, indexOf + 1);

                            if (Scanned != null)
                            {
                                Scanned(this, new ScannerEventArgs(str));
                            }

                            indexOf = m_accumulateStr.IndexOf('\n');
                        }

                    }
                    else if (readed == 0)
                    {
                        // A zero-byte read sleeps 10 ms before the next read.
                        Thread.Sleep(10);
                    }
                    
                }
            }
            catch (Exception exp)
            {
                // Any read failure ends the thread after it is logged, and no further lines
                // arrive.
                Log.Print(exp);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The flag is set before the port closes, so the loop stops once its current read returns.
        /// Join then blocks until the thread has ended.
        /// </summary>
        public void Dispose()
        {
            m_exit = true;

            if (m_usbHost != null)
            {
                try
                {
                    m_usbHost.Close();
                    m_usbHost.Dispose();
                }
                catch (Exception exp)
                {
                    Log.Print(exp);
                }
            }

            if (m_thread != null)
            {
                m_thread.Join();
            }
        }

        #endregion
    }
}
