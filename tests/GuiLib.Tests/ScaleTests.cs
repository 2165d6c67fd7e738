/*
 * Exercises the scale plug-ins and ScaleControl through an in-memory serial port. ScalePort
 * answers each byte a plug-in writes with text from a callback. When nothing is queued, it hands
 * out a fixed unsolicited line or ends the stream. WaitFor polls GetWeightInfo until the plug-in's
 * reading reaches the state a test expects. The three plug-in tests detach their port with
 * SetStream(null) at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using BSScaleLib;
using Xunit;

namespace GuiLib.Tests
{
    public class ScaleTests
    {
        /// <summary>A scale's serial port: each byte written queues the scale's answer to it. With nothing queued a read
        /// gives the line of a scale that sends on its own, or else the end of the stream.</summary>
        private class ScalePort : Stream
        {
            /// <summary>
            /// Bytes waiting to be read. Read and Write both take its lock, so an answer queued by
            /// Write is never taken out by a Read while it is only partly queued.
            /// </summary>
            private readonly Queue<byte> m_input = new Queue<byte>();
            /// <summary>
            /// Maps each written byte to the text queued in reply; a null reply queues nothing.
            /// </summary>
            private readonly Func<byte, string> m_answer;
            /// <summary>
            /// Queued again whenever a Read finds the queue empty; when null, such a Read returns
            /// 0, which a stream reader takes as the end of the stream.
            /// </summary>
            private readonly string m_sent;

            public ScalePort(Func<byte, string> answer, string sent = null)
            {
                m_answer = answer;
                m_sent = sent;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                lock (m_input)
                {
                    // With m_sent set, every empty read repeats the same line, so a scale that
                    // sends on its own never runs dry.
                    if (m_input.Count == 0) Enqueue(m_sent);
                    int n = 0;
                    // Copies at most count bytes; the rest of a longer answer stays queued for the
                    // next Read.
                    for (; n < count && m_input.Count > 0; n++) buffer[offset + n] = m_input.Dequeue();
                    return n;
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (m_input)
                {
                    // Each byte is answered on its own, so a multi-byte command queues one answer
                    // per byte, in the order the bytes were written.
                    for (int i = offset; i < offset + count; i++) Enqueue(m_answer(buffer[i]));
                }
            }

            private void Enqueue(string text)
            {
                if (text == null) return;
                foreach (var b in Encoding.ASCII.GetBytes(text)) m_input.Enqueue(b);
            }

            public override int ReadTimeout { get; set; }
            public override int WriteTimeout { get; set; }
            public override bool CanTimeout { get { return true; } }
            public override bool CanRead { get { return true; } }
            public override bool CanWrite { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }

        /// <summary>Polls the plug-in for up to 5 s until its reading meets the condition; gives the last reading.</summary>
        private static WeightInfo WaitFor(IScale scale, Func<WeightInfo, bool> condition)
        {
            // 100 polls 50 ms apart give about 5 s. If the condition never holds, the last reading
            // is returned and the caller's Assert fails on it rather than hanging.
            var weight = scale.GetWeightInfo();
            for (int i = 0; i < 100 && !condition(weight); i++)
            {
                Thread.Sleep(50);
                weight = scale.GetWeightInfo();
            }
            return weight;
        }

        [Fact]
        public void BW_ClearsTheReadingWhenTheStreamEnds()
        {
            // Only the first byte written gets a reading; later writes get null. The next empty
            // read therefore ends the stream.
            int requests = 0;
            var scale = new BSScaleLib.ScalePlugins.BW.Scale();
            scale.SetStream(new ScalePort(b => requests++ == 0 ? "ST,NT,   0000.479 kg\r\n" : null));

            Assert.Equal(0.479m, WaitFor(scale, w => w != null)?.Weight);
            // After the stream ends, the plug-in must report null rather than keep showing the
            // last reading of 0.479.
            Assert.Null(WaitFor(scale, w => w == null));
            scale.SetStream(null);
        }

        [Fact]
        public void DBH_AFrameWithAGarbledUnitSkipsOnlyThatFrame()
        {
            int frames = 0;
            var scale = new BSScaleLib.ScalePlugins.DBH.Scale();
            // The first 0x11 frame carries the unit "k?" and later frames carry "kg". A result of
            // 1.250 proves the garbled frame was dropped and reading went on.
            scale.SetStream(new ScalePort(b => b == 0x05 ? "\u0006"
                : b == 0x11 ? "\u0001\u0002S 01.250" + (frames++ == 0 ? "k?" : "kg") + "\u0000\u0003\u0004" : null));

            Assert.Equal(1.250m, WaitFor(scale, w => w != null)?.Weight);
            scale.SetStream(null);
        }

        [Fact]
        public void EDH_NegativeWeightKeepsItsSign()
        {
            var scale = new BSScaleLib.ScalePlugins.EDH.Scale();
            // Nothing is ever written back, so the only data is the repeated unsolicited line,
            // with its minus sign inside the number field.
            scale.SetStream(new ScalePort(b => null, "US,GS, -01.250  kg\r\n"));

            Assert.Equal(-1.250m, WaitFor(scale, w => w != null)?.Weight);
            scale.SetStream(null);
        }

        [Fact]
        public void ScaleControl_AnUnknownScaleIdWithNoSuchPortLeavesTheControlIdle()
        {
            // An unknown scale id and a port that does not exist must neither throw from the
            // constructor nor produce a weight.
            var control = new ScaleControl(Guid.NewGuid().ToString(), "/dev/no-such-port");

            Assert.Null(control.Weight);
            control.Dispose();
        }
    }
}
