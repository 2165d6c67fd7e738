/*
 * Connects one scale plugin to a serial port and polls it on a background thread. Each reading is
 * published through Weight and the WeightChanged event. The constructor looks the plugin up by id,
 * opens the named port if it exists and hands the plugin the port's stream. Without that port,
 * only the emulator plugin is polled. ThreadProc then asks the plugin for its latest reading every
 * 50 ms. Dispose stops the polling thread first, then closes the port, then detaches the plugin
 * from the stream.
 */
using System;
using System.Linq;
using System.Threading;
using Intermec.Printer.Communication;

namespace BSScaleLib
{
    public class ScaleControl : IDisposable
    {
        public readonly string ScaleId;
        public readonly string ScalePort;
        public WeightInfo Weight {get; private set; }

        private readonly IScale m_iscale;

        private readonly Intermec.Printer.Communication.SerialPort m_serialPort;
        private bool m_exit;
        private Thread m_thread;


        /// <summary>
        /// A null or empty id returns at once with no plugin, port or thread, so Weight stays null
        /// and no event is ever raised.
        /// </summary>
        public ScaleControl(string scaleId, string scalePort)
        {
            ScaleId = scaleId;
            ScalePort = scalePort;

            if (string.IsNullOrEmpty(scaleId)) return;
            Log.Print("ScaleControl.ctor begin");

            // The first lookup enumerates the plugins. An id that matches no plugin leaves m_iscale
            // null, and the control then stays idle as for any other scale without its port.
            m_iscale = ScaleEnumerator.GetScaleById(scaleId);

            var portList = Intermec.Printer.Communication.SerialPort.GetPortNames();
            // Port names are matched by exact, case-sensitive string equality.
            var actualPort = portList.FirstOrDefault(x => x == scalePort);
            if (actualPort == null)
            {
                // With a null plugin the lifted comparison sees null, which differs from the
                // emulator id, so the control stays idle.
                if (ScalePlugins.Emulator.Scale.EmulatorId != m_iscale?.Id)
                {
                    return;
                }

                m_thread = new Thread(ThreadProc);
                m_thread.Start();
            }
            else
            {
                try
                {
                    Log.Print("ScaleControl.ctor create port");
                    m_serialPort = new Intermec.Printer.Communication.SerialPort(actualPort);
                    Log.Print("ScaleControl.ctor open port");
                    m_serialPort.Open();
                    
                    Log.Print("ScaleControl.ctor set stream ");
                    // If the id matched no plugin, m_iscale is null here and the exception is
                    // caught below; the opened port then has no polling thread until Dispose
                    // closes it.
                    m_iscale.SetStream(m_serialPort.BaseStream);

                    m_thread = new Thread(ThreadProc);
                    m_thread.Start();
                }
                catch (Exception ex)
                {
                    Log.Print(ex);
                }
            }
        }

        private void ThreadProc()
        {
            // Runs until Dispose sets m_exit. The event fires every cycle, even when the reading
            // is unchanged or null, and its handlers run on this thread.
            while(!m_exit)
            {
                Thread.Sleep(50);
                Weight = m_iscale.GetWeightInfo();
                if(WeightChanged != null)
                {
                    WeightChanged(this, new WeightChangedEventArgs(Weight));
                }
            }
        }

        public event EventHandler<WeightChangedEventArgs> WeightChanged;

        public void Dispose()
        {
            Log.Print("ScaleControl dispose begin");
            m_exit = true;
            // The wait covers the current sleep, poll and any handlers still running, so the
            // thread has finished before the port and plugin are torn down.
            if (m_thread != null) m_thread.Join();

            try
            {
                Log.Print("ScaleControl close serial port begin");
                if(m_serialPort != null) m_serialPort.Close();
                Log.Print("ScaleControl close serial port end");
            }
            catch (Exception ex)
            {
                Log.Print(ex);
            }

            try
            {
                Log.Print("ScaleControl set stream null begin");
                // Passing null makes the plugin stop its own reader thread and clear its stored
                // reading.
                if (m_iscale != null) m_iscale.SetStream(null);
                Log.Print("ScaleControl set stream null end");
            }
            catch (Exception ex)
            {
                Log.Print(ex);
            }
            Log.Print("ScaleControl dispose end");
        }
    }
}
