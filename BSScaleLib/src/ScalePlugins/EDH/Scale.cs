/*
 * Reads the weight lines that a CAS ED-H scale sends by itself over a stream, and keeps the latest
 * parsed reading for callers. SetStream stops any earlier reader, wraps the new stream in an ASCII
 * StreamReader with a 200 ms read timeout, and starts ThreadProc on its own thread. ThreadProc
 * wakes every 300 ms, drops buffered data, parses one 18-character line and stores either a
 * WeightInfo or null in a field shared under m_sync. GetWeightInfo hands callers a clone of that
 * reading, taken under the same lock.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSScaleLib;


namespace BSScaleLib.ScalePlugins.EDH
{
    /// <summary>
    /// CAS ED-H plugin. The scale sends on its own and nothing is written to it.
    /// </summary>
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
                // The same fixed Guid is built on every read, so every instance reports the same
                // Id.
                return new Guid("{fa329452-eda2-4022-8f1b-cc8a464cf4eb}");
            }
        }
        #endregion

        #region IScale. Methods

        public string GetFriendlyName()
        {
            return "CAS ED-H";
        }

        private StreamReader m_source;
        /// <summary>
        /// SetStream sets this so ThreadProc leaves its loop at the next check.
        /// </summary>
        private bool m_terminating;
        /// <summary>
        /// The latest parsed reading. It is null whenever the last line timed out, was malformed or
        /// could not be read.
        /// </summary>
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            while (!m_terminating)
            {
                string result = string.Empty;
                try
                {
                    // The pause lets the scale send fresh lines. Discarding the buffer afterwards
                    // keeps only data newer than the previous reading.
                    Thread.Sleep(300);
                    try
                    {
                        m_source.DiscardBufferedData();
                    }
                    catch (Exception ex)
                    {
                        Log.Print(ex);
                        // A failed discard ends the thread, and the reading is cleared after the
                        // loop.
                        break;
                    }

                    // After the discard, the first line may be partial, so it is dropped and the
                    // next full line is parsed.
                    m_source.ReadLine();
                    result = m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    // A read that timed out clears the reading but keeps looping, so the scale can
                    // resume sending later.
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

                // ReadLine returns null at the end of the stream, and this ends the thread.
                if (result == null) break;
                // формат ответа 
                // ST NT  +00.479 kg
                // 012345678901234567
                if (result.Length != 18)
                {
                    // A line of any other length counts as no reading.
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                // Fields are taken from fixed positions. An unknown code in any field drops the
                // whole line and clears the reading.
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

                // Seven characters starting at index 8 hold the value without its sign. The sign is
                // at index 7 and applied below.
                var strWeight = result.Substring(8, 7).Replace(" ", string.Empty);
                var nf = new NumberFormatInfo {NumberDecimalSeparator = "."};

                decimal dWeight;
                // Only a decimal point is allowed, with no sign. In the sample, index 8 onward
                // gives "00.479 ", which becomes "00.479" after the spaces are removed and parses
                // to 0.479.
                if (!decimal.TryParse(strWeight, NumberStyles.AllowDecimalPoint, nf, out dWeight))
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }
                // For a '-' sign, 12.5 becomes -12.5.
                if (result[7] == '-')
                    dWeight *= -1;
                weight.Weight = dWeight;
                // g/kg/lb/oz — это единицы измерения
                switch (result.Substring(14, 4).Trim())
                {
                    // Indices 14 to 17 are trimmed, so " kg " in the sample matches kg. A unit not
                    // listed here drops the line.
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

                lock (m_sync)
                {
                    // Only a line that passed every check replaces the stored reading.
                    m_weightInfo = weight;
                }
            }

            // Whatever ended the loop, the reading it left is no longer current.
            lock (m_sync)
            {
                m_weightInfo = null;
            }
        }

        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                if (m_weightInfo != null)
                {
                    // Callers get a clone made under the lock rather than the shared field itself.
                    return (WeightInfo)m_weightInfo.Clone();
                }
                return null;
            }
        }

        /// <summary>
        /// Stops any running reader, clears the reading, and starts a new thread only when a stream
        /// is given.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if (m_thread != null)
            {
                // The flag and the dispose together stop the old loop. Disposing the reader also
                // closes the old stream, so a pending read in ThreadProc fails; Abort and Join
                // then wait for the thread to end.
                m_terminating = true;
                m_source.Dispose();
                Log.Print("stream.join begin");
                try
                {
                    if (m_thread.IsAlive)
                    {
                        m_thread.Abort();
                        m_thread.Join();
                    }
                }
                catch (Exception ex)
                {
                    // An error while stopping the thread is logged, and the switch to the new
                    // stream goes on.
                    Log.Print(ex);
                }
                Log.Print("stream join end");
            }

            lock (m_sync)
            {
                m_weightInfo = null;
            }
            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                // A read that waits longer than 200 ms times out, and ThreadProc treats that as no
                // reading and keeps looping.
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                // The flag is cleared before Start so that the new loop runs.
                m_terminating = false;
                m_thread.Start();
            }
        }
        #endregion
        #endregion
    }
}
