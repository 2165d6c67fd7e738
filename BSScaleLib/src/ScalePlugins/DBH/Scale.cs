/*
 * Drives a scale through a two-step binary exchange on a background thread. Each cycle, ThreadProc
 * sends the status byte 0x05 and requires the reply byte 6. It then sends 0x11, waits 100 ms and
 * reads a 15-byte frame, which it decodes by position into a WeightInfo stored under m_sync; each
 * step is logged. A failed exchange, a bad frame or an unknown unit only clears the reading for
 * that cycle, so the loop keeps polling until SetStream stops it. GetWeightInfo returns a copy of
 * the stored reading.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSScaleLib;


namespace BSScaleLib.ScalePlugins.DBH
{
    public class Scale : IScale
    {
        /// <summary>
        /// Guards m_weightInfo between the reader thread and GetWeightInfo.
        /// </summary>
        private readonly object m_sync = new object();

        #region IScale

        #region IScale. Properties

        public Guid Id
        {
            get
            {
                // Fixed id that ScaleEnumerator lookups match against.
                return new Guid("{d63c6e68-b9c9-4fe3-be1f-f2251814df2d}");
            }
        }
        #endregion

        #region IScale. Methods

        public string GetFriendlyName()
        {
            return "CAS DB-1H/AD";
        }

        private StreamReader m_source;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            while (!m_terminating)
            {
                string result = string.Empty;
                // Collects the steps of one exchange so a single log entry shows where it stopped.
                StringBuilder log = new StringBuilder();
                try
                {
                    Thread.Sleep(100);
                    try
                    {
                        m_source.DiscardBufferedData();
                    }
                    catch (Exception)
                    {
                        // A failure here skips the cycle; the loop condition still ends polling
                        // once SetStream sets m_terminating.
                        continue;
                    }

                    //запрос состояния весов
                    log.Append("Request scale status...");
                    m_source.BaseStream.WriteByte((byte)0x05);
                    m_source.BaseStream.Flush();
                    log.AppendLine("ok");

                    log.Append("Reading scale status...");
                    // ReadByte waits up to the 200 ms ReadTimeout; a timeout throws and is handled
                    // by the catch below like any other failed step.
                    int status = m_source.BaseStream.ReadByte();
                    log.AppendLine(string.Format("ok, status {0}", status));

                    // Any status other than 6, including -1 at end of stream, aborts this exchange
                    // through the catch below.
                    if (status != 6)
                        throw new Exception("Scale not ready");                    
                    
                                        

                    log.Append("Request current weight...");
                    m_source.BaseStream.WriteByte((byte)0x11);
                    m_source.BaseStream.Flush();
                    // The pause gives the scale time to send the whole frame, since a single Read
                    // may return fewer bytes than asked for.
                    Thread.Sleep(100);
                    
                    
                    
                    var data = new byte[15];
                    int count = m_source.BaseStream.Read(data, 0, 15);
                    // A short read is treated as a bad frame: it is logged with whatever bytes
                    // arrived and the reading is cleared.
                    if(count != 15)
                    {   
                        throw new Exception(string.Format("invalid response '{0}'", Encoding.ASCII.GetString(data)));
                    }
                    result = Encoding.ASCII.GetString(data);

                    log.AppendLine(string.Format("ok, result: {0}", result)); 
                    Log.Print(string.Format("DB-1H Scale plugin:\r\n{0}", log.ToString()));
                }
                catch (Exception ex)
                {
                    // Every failure in the exchange lands here, so a lost connection keeps the
                    // loop retrying after the next sleep rather than ending it.
                    log.AppendLine(string.Format("error, {0}", ex.Message));
                    Log.Print(string.Format("DB-1H Scale plugin:\r\n{0}", log.ToString()));
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }

                    log = new StringBuilder();
                    continue;
                }


                // результат 15 символов 


                var weight = new WeightInfo();
                // STA, the one character after SOH and STX: S — stable, U — unstable; O and L are
                // taken as overload.
                switch (result[2])
                {
                    case 'L':
                    case 'O':
                        weight.StableState = StableState.Overload;
                        break;
                    case 'S':
                        weight.StableState = StableState.Stable;
                        break;
                    case 'U':
                        weight.StableState = StableState.Unstable;
                        break;
                    default:
                        Log.Print(string.Format("Invalid stable flag \"{0}\"", result.Substring(0,2)));
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }


                // The net/gross marker is not read from this frame, so the type stays Unknown.
                weight.WeightType = WeightType.Unknown;

                // Characters 4 to 9 with spaces removed hold the magnitude and character 3 holds
                // the sign; '-' followed by "  1.25" gives -1.25. Only a decimal point is
                // accepted, so any other character fails the parse.
                var strWeight = result.Substring(4, 6).Replace(" ", string.Empty);
                var nf = new NumberFormatInfo {NumberDecimalSeparator = "."};

                decimal dWeight;
                if (!decimal.TryParse(strWeight, NumberStyles.AllowDecimalPoint, nf, out dWeight))
                {
                    Log.Print(string.Format("Invalid weight \"{0}\"", strWeight));
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }
                if (result[3] == '-')
                    dWeight *= -1;
                weight.Weight = dWeight;

                // g/kg/lb/oz — это единицы измерения
                switch (result.Substring(10, 2).Trim().ToLower())
                {
                    // The unit is characters 10 and 11, trimmed and lower-cased, so "KG" and "Gr"
                    // are accepted too.
                    case "g":
                    case "gr":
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
                        Log.Print(string.Format("Invalid weight unit flag \"{0}\"", result.Substring(10, 2)));
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        // An unknown unit skips only this cycle, like any other bad frame.
                        continue;
                }

                // Publishes only a frame that passed every check.
                lock (m_sync)
                {
                    m_weightInfo = weight;
                }
            }
        }

        /// <summary>
        /// Returns a copy, or null when the last cycle produced no valid frame.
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
        /// Disposes the old reader, which closes its stream, and aborts and joins its thread. It
        /// then clears the reading, and for a non-null stream starts a new thread on it.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if (m_thread != null)
            {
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
                // Only a read timeout is set, which bounds each ReadByte and Read at 200 ms.
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                // Cleared before Start so the new loop runs.
                m_terminating = false;
                m_thread.Start();
            }
        }
        #endregion
        #endregion
    }
}
