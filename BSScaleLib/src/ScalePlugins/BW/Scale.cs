/*
 * Drives a scale that answers a one-byte weight request with a fixed-width text line. SetStream
 * wraps the given stream in an ASCII reader and starts ThreadProc. Every 300 ms ThreadProc sends
 * 'D', reads one line, parses it by character position into a WeightInfo and stores it under
 * m_sync, or stores null when the reply is missing or malformed. GetWeightInfo hands out a copy of
 * the stored reading. The loop ends on terminate, end of stream or any error other than a read
 * timeout, and only a later SetStream call restarts polling.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSScaleLib;

namespace BSScaleLib.ScalePlugins.BW
{
    public class Scale: IScale
    {
        /// <summary>
        /// Guards m_weightInfo, which the reader thread writes and GetWeightInfo reads.
        /// </summary>
        private readonly object m_sync = new object();

        #region IScale

        #region IScale. Properties

        public Guid Id
        {
            get
            {
                // A fixed id; ScaleEnumerator.GetScaleById matches plugins against it.
                return new Guid("b24b987e-1224-46bb-85ff-95df168e1059");
            }
        }

        #endregion

        #region IScale. Methods

        public string GetFriendlyName()
        {
            return "CAS BW Серия";
        }

        private StreamReader m_source;
        /// <summary>
        /// Set by SetStream so the reader loop exits at its next check.
        /// </summary>
        private bool m_terminating;
        /// <summary>
        /// Latest parsed reading, or null while no valid frame is current.
        /// </summary>
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            while(!m_terminating)
            {
                string result = string.Empty;
                try
                {
                    Thread.Sleep(300);
                    try
                    {
                        // Dropping characters the reader already buffered keeps a stale reply from
                        // being read as the answer to this request. If this fails, for instance
                        // after SetStream disposed the reader, polling stops.
                        m_source.DiscardBufferedData();
                    }
                    catch (Exception ex)
                    {
                        Log.Print(ex);
                        break;
                    }

                    // "D" это запрос веса
                    m_source.BaseStream.WriteByte((byte)'D');
                    // ReadLine waits up to the 200 ms ReadTimeout set in SetStream; a timeout
                    // clears the reading and retries on the next cycle.
                    result = m_source.ReadLine();
                }
                catch(TimeoutException)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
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

                // Null means the stream has ended, so polling stops.
                if (result == null) break;
                // формат ответа 
                // ST NT  +00.479 kg
                // 012345678901234567
                if (result.Length != 20)
                {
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
                    // Any other prefix drops the frame and clears the reading, as each later check
                    // does too.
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
                    // Characters 3 and 4 hold the net/gross marker.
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

                // Takes characters 9 to 16 with spaces removed, for example "  00.479" becomes
                // "00.479" and parses to 0.479. Only a decimal point is allowed, so a sign or any
                // other character in this span fails the parse and drops the frame.
                var strWeight = result.Substring(9, 8).Replace(" ", string.Empty);
                // A point is the decimal separator whatever the current culture.
                var nf = new NumberFormatInfo {NumberDecimalSeparator = "."};

                decimal dWeight;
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
                    // The last two characters are trimmed, so "g " matches here.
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

                // Only a frame that passed every check replaces the reading.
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
        /// Returns a copy so callers cannot change the shared reading; null when no valid frame is
        /// current.
        /// </summary>
        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                if (m_weightInfo != null)
                {
                    return (WeightInfo) m_weightInfo.Clone();
                }
                return null;
            }
        }

        /// <summary>
        /// Stops any running reader, clears the reading and, for a non-null stream, starts a new
        /// reader thread on it. Passing null only stops polling.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if(m_thread != null)
            {
                m_terminating = true;
                // Disposing the reader also closes the stream it wraps.
                m_source.Dispose();
                Log.Print("stream.join begin");
                try
                {
                    if(m_thread.IsAlive)
                    {
                        // Abort and Join wait for the old thread to end before the reading is
                        // cleared and a new reader is set up.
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
                m_weightInfo = null;
            }
            if(stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                // With both timeouts at 200 ms, a silent scale makes ReadLine throw
                // TimeoutException instead of waiting indefinitely.
                m_source.BaseStream.WriteTimeout = 200;
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                // Reset before Start so the new loop does not exit at once.
                m_terminating = false;
                m_thread.Start();
            }
        }
        #endregion

        #endregion
    }
}
