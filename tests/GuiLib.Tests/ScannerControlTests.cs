/*
 * Checks ScannerControl against a named pipe made with mkfifo. A line written to the pipe must
 * arrive as one Scanned event without its line ending. Dispose must return within 5 s even while
 * the control's read is waiting for more data. The pipe is deleted in finally whatever the
 * outcome.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace GuiLib.Tests
{
    public class ScannerControlTests
    {
        /// <summary>A scanner is a device that gives lines of text; here a FIFO, which waits for data as the device does.</summary>
        [Fact]
        public void GivesEachLineScanned_AndDisposeEndsAReadThatWaits()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Process.Start("mkfifo", path).WaitForExit();
            try
            {
                // TrySetResult keeps only the first line if more Scanned events are raised.
                var scanned = new TaskCompletionSource<string>();
                var scanner = new ScannerControl(path);
                scanner.Scanned += (sender, e) => scanned.TrySetResult(e.Data);
                using (var device = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    var line = Encoding.ASCII.GetBytes("4600001\r\n");
                    device.Write(line, 0, line.Length);
                    device.Flush();
                    Assert.True(scanned.Task.Wait(5000));
                    Assert.Equal("4600001", scanned.Task.Result);

                    // Dispose runs on a task, so a Dispose that hangs fails this assertion after 5
                    // s instead of stalling the whole run.
                    Assert.True(Task.Run(() => scanner.Dispose()).Wait(5000));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
