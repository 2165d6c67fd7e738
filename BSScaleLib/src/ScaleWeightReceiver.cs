/*
 * The receiver owns at most one ScaleControl. Each setter stores its value and, under m_sync,
 * disposes the current control and builds a new one from the stored id and port. Readings from the
 * control pass through Report, which drops a value equal to the last one reported. Stopping a
 * control reports null, so subscribers see the reading go away.
 */
using System;

namespace BSScaleLib
{
    /// <summary>
    /// Reads the chosen scale on the chosen serial port and raises WeightChanged when the reading
    /// changes (null when the scale gives no reading). Setting ScaleId or ScalePort restarts the
    /// reading; a null port leaves only the emulator, which needs none.
    /// </summary>
    public class ScaleWeightReceiver
    {
        /// <summary>
        /// m_sync orders the setters and Stop around m_control. Report takes only m_reportSync, so
        /// a reading from the control does not wait for a restart.
        /// </summary>
        private readonly object m_sync = new object();
        private readonly object m_reportSync = new object();
        private string m_scaleId;
        private string m_scalePort;
        private ScaleControl m_control;
        private WeightInfo m_last;

        public event EventHandler<WeightChangedEventArgs> WeightChanged;

        public string ScaleId
        {
            set
            {
                lock (m_sync)
                {
                    m_scaleId = value;
                    Restart();
                }
            }
        }

        public string ScalePort
        {
            set
            {
                lock (m_sync)
                {
                    m_scalePort = value;
                    Restart();
                }
            }
        }

        public void Stop()
        {
            lock (m_sync)
            {
                StopControl();
            }
        }

        private void Restart()
        {
            StopControl();
            try
            {
                m_control = new ScaleControl(m_scaleId, m_scalePort);
                m_control.WeightChanged += OnControlWeightChanged;
            }
            catch (Exception ex)
            {
                Log.Print(ex);
            }
        }

        private void StopControl()
        {
            if (m_control == null) return;
            m_control.WeightChanged -= OnControlWeightChanged;
            m_control.Dispose();
            m_control = null;
            // If null was already the last value, Report drops this null.
            Report(null);
        }

        private void OnControlWeightChanged(object sender, WeightChangedEventArgs e)
        {
            Report(e.WeightInfo);
        }

        private void Report(WeightInfo weight)
        {
            lock (m_reportSync)
            {
                // The static object.Equals treats null against null as no change, and WeightInfo's
                // own Equals decides between two readings.
                if (Equals(weight, m_last)) return;
                m_last = weight;
            }
            // The event is raised after m_reportSync is released, so handlers do not run under
            // that lock.
            var handler = WeightChanged;
            if (handler != null) handler(this, new WeightChangedEventArgs(weight));
        }
    }
}
