/*
 * Polls a scale over a stream on a worker thread. SetStream stops any previous worker, wraps the
 * new stream in an ASCII reader with timeouts and starts the thread. Every 200 ms the thread sends
 * a request, reads one reply line and parses it into m_weightInfo under m_sync. It stores null
 * instead when a reply is malformed or the loop ends. GetWeightInfo returns a clone of that shared
 * reading taken under the same lock.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using BSScaleLib;

namespace BSScaleLib.ScalePlugins.Citizen
{
    public class Scale : IScale
    {
        /// <summary>
        /// The fixed request written before each read; the reply is read back as one line.
        /// </summary>
        private static readonly byte[] mS_requestData = Encoding.ASCII.GetBytes( "[W]" );
        private static readonly System.Globalization.NumberFormatInfo mS_NumberFormatInfo = new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." };

        private WeightInfo m_weightInfo;
        private Thread m_thread;
        private StreamReader m_source;
        /// <summary>
        /// Set by SetStream to stop the worker; it is checked only at the top of each loop pass.
        /// </summary>
        private bool m_terminating;
        private readonly object m_sync = new object();

        public Guid Id
        {
            get { return new Guid( "BA34E023-8A3C-468E-8B6F-80142D6FA514" ); }
        }

        /// <summary>
        /// Worker loop run on m_thread; it exits on a stream error, end of stream or m_terminating,
        /// and clears the reading on the way out.
        /// </summary>
        private void ThreadProc()
        {
            int noResponseCounter = 0;
            int stableCount = 0;
            decimal? stableWeight = null;

            while ( m_terminating == false )
            {
                string str = string.Empty;
                try
                {
                    Thread.Sleep( 200 );

                    // purge data
                    try
                    {
                        // Drops stale buffered text so the line read below answers this request; a
                        // failure here ends the worker.
                        m_source.DiscardBufferedData();
                    }
                    catch ( Exception ex )
                    {
                        Log.Print( ex );
                        break;
                    }

                    m_source.BaseStream.Write( mS_requestData, 0, mS_requestData.Length );
                    str = m_source.ReadLine();
                }
                catch ( TimeoutException )
                {
                    noResponseCounter++;
                    // Only the fifth consecutive timeout clears the reading, and any reply resets
                    // the count, so up to four silent polls keep the last value.
                    if ( noResponseCounter == 5 )
                    {
                        lock ( m_sync )
                        {
                            m_weightInfo = null;
                        }
                    }

                    continue;
                }
                catch ( Exception e )
                {
                    lock ( m_sync )
                    {
                        m_weightInfo = null;
                    }

                    Log.Print( e );
                    break;
                }

                if ( str == null )
                    break;

                noResponseCounter = 0;

                // A reply must be exactly 24 characters; any other length clears the reading and
                // skips parsing.
                if ( str.Length != 24 )
                {
                    lock ( m_sync )
                    {
                        m_weightInfo = null;
                    }

                    continue;
                }

                var scaleInfo = new WeightInfo();

                // Characters 5 to 20 hold the magnitude padded with spaces, which are removed
                // because the parse style accepts only a decimal point, not whitespace or a sign.
                string num = str.Substring( 5, 16 ).Replace( " ", string.Empty );
                decimal weight;
                if ( decimal.TryParse( num, System.Globalization.NumberStyles.AllowDecimalPoint, mS_NumberFormatInfo, out weight ) == false )
                {
                    lock ( m_sync )
                    {
                        m_weightInfo = null;
                    }

                    continue;
                }

                // The sign sits at index 4: a '-' there with "   12.50" in the number field yields
                // -12.50.
                if ( str[ 4 ] == '-' )
                    weight *= -1;

                // A value counts as stable after three equal polls in a row: the first sets
                // stableWeight with count 0, the second makes 1, the third makes 2 and passes the
                // test below.
                if ( stableWeight.HasValue && ( stableWeight.Value == weight ) )
                {
                    stableCount++;
                }
                else
                {
                    stableWeight = weight;
                    stableCount = 0;
                }

                if ( stableWeight.HasValue && ( stableCount > 1 ) )
                {
                    scaleInfo.StableState = StableState.Stable;
                }
                else
                {
                    scaleInfo.StableState = StableState.Unstable;
                }

                scaleInfo.Weight = weight;

                // The last three characters give the unit; only g, mg and ct are recognized, and
                // anything else becomes Unknown.
                string unit = str.Substring( 21, 3 ).Replace( " ", string.Empty ).ToLower();
                if ( unit == "g" )
                {
                    scaleInfo.WeightUnit = WeightUnit.g;
                }
                else if ( unit == "mg" )
                {
                    scaleInfo.WeightUnit = WeightUnit.mg;
                }
                else if ( unit == "ct" )
                {
                    scaleInfo.WeightUnit = WeightUnit.ct;
                }
                else
                {
                    scaleInfo.WeightUnit = WeightUnit.Unknown;
                }

                scaleInfo.WeightType = WeightType.Unknown;

                lock ( m_sync )
                {
                    m_weightInfo = scaleInfo;
                }
            }

            // Whatever ended the loop, the reading it left is no longer current.
            lock ( m_sync )
            {
                m_weightInfo = null;
            }
        }

        public string GetFriendlyName()
        {
            return "Citizen";
        }

        public WeightInfo GetWeightInfo()
        {
            lock ( m_sync )
            {
                if ( m_weightInfo != null )
                    return (WeightInfo)m_weightInfo.Clone();

                return null;
            }
        }

        public void SetStream( Stream stream )
        {
            // The old worker is flagged, its reader disposed, then aborted and joined if still
            // alive; exceptions from this are swallowed.
            if ( m_thread != null )
            {
                m_terminating = true;
                m_source.Dispose();

                try
                {
                    if ( m_thread.IsAlive )
                    {
                        m_thread.Abort();
                        m_thread.Join();
                    }
                }
                catch { }
            }

            lock ( m_sync )
            {
                m_weightInfo = null;
            }

            if ( stream != null )
            {
                m_source = new StreamReader( stream, Encoding.ASCII );
                // A TimeoutException from these limits is counted by the worker as a missed reply.
                m_source.BaseStream.WriteTimeout = 200;
                m_source.BaseStream.ReadTimeout = 1000;

                m_thread = new Thread( ThreadProc );
                // The flag is cleared before Start so the new loop does not see the old stop
                // request.
                m_terminating = false;
                m_thread.Start();
            }
        }
    }
}
