/*
 * Polls a CAS CI scale on a background thread and keeps the latest parsed reading for callers.
 * SetStream stops any earlier worker, wraps the new stream in an ASCII reader and starts
 * ThreadProc, which every 300 ms discards buffered input, sends the request and parses a fixed
 * 20-character reply into a WeightInfo. The worker and GetWeightInfo touch m_weightInfo only under
 * m_sync, and each bad or missing reply sets it to null. A read timeout skips one cycle, while any
 * other error or end of stream ends the worker until SetStream is called again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSScaleLib;


namespace BSScaleLib.ScalePlugins.CI
{
    /// <summary>
    /// CAS CI plugin. It sends a zero byte and reads one line of 20 characters.
    /// </summary>
    public class Scale: IScale
    {
        /// <summary>
        /// Guards every read and write of m_weightInfo, which the worker thread writes and callers
        /// read.
        /// </summary>
        private readonly object m_sync = new object();

        #region IScale

        #region IScale. Properties

        public Guid Id
        {
            get
            {
                // The Guid is built from a fixed string on every get, so repeated calls compare
                // equal, which is what ScaleEnumerator.GetScaleById relies on.
                return new Guid("6a9f13e8-ff98-4ed1-b334-423e8bf1d48a");
            }
        }

        #endregion

        #region IScale. Methods

        public string GetFriendlyName()
        {
            return "CAS CI Серия";
        }

        private StreamReader m_source;
        /// <summary>
        /// Set by SetStream before it disposes the reader; the loop checks it only at the top of
        /// each cycle.
        /// </summary>
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            while (!m_terminating)
            {
                string result = string.Empty;
                try
                {
                    // This pause sets the polling rate; with the 200 ms read timeout a silent
                    // scale gives about one cycle every half second.
                    Thread.Sleep(300);
                    try
                    {
                        m_source.DiscardBufferedData();
                    }
                    catch (Exception ex)
                    {
                        Log.Print(ex);
                        // A failed discard ends the worker instead of retrying.
                        break;
                    }

                    // The zero byte is the weight request for this model. The reply is read as one
                    // line.
                    m_source.BaseStream.WriteByte((byte)0x00);
                    result = m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    // Skips the parse so the cleared reading stays cleared until a good reply
                    // arrives.
                    continue;
                }
                catch (Exception ex)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Log.Print(ex);
                    // Loss connection with device
                    break;
                }

                // ReadLine returns null at end of stream, so a closed stream ends the worker.
                if (result == null) break;
                // формат ответа 
                // ST NT  
                // 012 34
                // 0000.000 kgr
                //89 0123456789
                if (result.Length != 20)
                {
                    // ReadLine strips the line ending, so the 20 counts only the characters before
                    // it; any other length clears the reading.
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                var weight = new WeightInfo();
                // ST/US/OL — стабильный, нестабильный или перегрузка.
                switch (result.Substring(0, 2))
                {
                    case "OL":
                        weight.StableState = StableState.Overload;
                        break;
                    case "ST":
                        weight.StableState = StableState.Stable;
                        break;
                    case "US":
                        weight.StableState = StableState.Unstable;
                        break;
                    default:
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }


                // NT/GS — нетто/брутто.
                switch (result.Substring(3, 2))
                {
                    case "NT":
                        weight.WeightType = WeightType.Net;
                        break;
                    case "GS":
                        weight.WeightType = WeightType.Gross;
                        break;
                    default:
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }

                // Eight characters starting at index 9. Spaces are removed, and no sign is
                // allowed.
                var strWeight = result.Substring(9, 8).Replace(" ", string.Empty);
                // Fixing the separator to '.' keeps parsing independent of the machine culture:
                // "0012.345" gives 12.345 even where the current culture uses a comma.
                var nf = new NumberFormatInfo() { NumberDecimalSeparator = "." };

                decimal dWeight;
                // Because only a decimal point is allowed, a field that is empty after removing
                // spaces, or that holds letters, also fails here and clears the reading.
                if (!decimal.TryParse(strWeight, NumberStyles.AllowDecimalPoint, nf, out dWeight))
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }
                weight.Weight = dWeight;
                // g/kg/lb/oz — это единицы измерения
                switch (result.Substring(18, 2).Trim())
                {
                    // After Trim, a unit field of "g " becomes "g" and matches; any text other
                    // than these four clears the reading.
                    case "g":
                        weight.WeightUnit = WeightUnit.g;
                        break;
                    case "kg":
                        weight.WeightUnit = WeightUnit.kg;
                        break;
                    case "lb":
                        weight.WeightUnit = WeightUnit.lb;
                        break;
                    case "oz":
                        weight.WeightUnit = WeightUnit.oz;
                        break;
                    default:
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }

                // The stored reading is replaced only after every field has parsed, so callers
                // never see a partly filled WeightInfo.
                lock (m_sync)
                {
                    m_weightInfo = weight;
                }
            }

            // Whatever ended the loop, the reading it left is no longer current.
            lock (m_sync)
            {
                m_weightInfo = null;
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, or null when no valid reply has been parsed since
        /// the last failure or restart.
        /// </summary>
        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                if (m_weightInfo != null)
                {
                    return (WeightInfo)m_weightInfo.Clone();
                }
                return null;
            }
        }

        /// <summary>
        /// Stops any running reader, clears the reading, and starts a new thread with 200 ms read
        /// and write timeouts when a stream is given.
        /// </summary>
        public void SetStream(Stream stream)
        {
            // On the second and later calls the old worker and its reader are stopped before
            // anything new is created.
            if (m_thread != null)
            {
                m_terminating = true;
                m_source.Dispose();
                Log.Print("stream.join begin");
                try
                {
                    if (m_thread.IsAlive)
                    {
                        // Join waits for the old thread to exit before the fields are reused; any
                        // exception while stopping is logged and the restart carries on.
                        m_thread.Abort();
                        m_thread.Join();
                    }
                }
                catch (Exception ex)
                {
                    Log.Print(ex);
                }
                Log.Print("stream join end");
            }

            lock (m_sync)
            {
                // Cleared here too, so a reading from the old stream does not remain when stream
                // is null.
                m_weightInfo = null;
            }
            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                m_source.BaseStream.WriteTimeout = 200;
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                // The flag is reset before Start so the new loop's first check passes.
                m_terminating = false;
                m_thread.Start();
            }
        }
        #endregion

        #endregion
    }
}
