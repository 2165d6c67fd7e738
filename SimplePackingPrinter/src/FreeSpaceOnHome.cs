/*
 * Reports free bytes on the file system holding /home, using df on firmware flagged
 * FirmwareVersion_Late1017 and DriveInfo otherwise.
 */
using System.Diagnostics;
using System.Linq;
using BusinessSolutions.Intermec.Gui;

namespace SimplePackingPrinter
{
    public static class FreeSpaceOnHome
    {
        /// <summary>
        /// Reads the free space of the file system holding /home from "df -P /home", whose fourth
        /// column is the available size in 1024-byte blocks.
        /// </summary>
        private static long GetFreeSpaceOnHome_UsingDF()
        {
            var process = Process.Start(new ProcessStartInfo
            {
                FileName = @"/bin/df",
                Arguments = "-P /home",
                RedirectStandardOutput = true,
                UseShellExecute = false
            });

            // A non-zero exit code throws only when df finishes within one second; otherwise the
            // output is read as it is.
            if (process.WaitForExit(milliseconds: 1000) && process.ExitCode != 0)
            {
                throw new System.InvalidOperationException(
                    message: $"Unable to get FreeSpace on home: df exited with code {process.ExitCode}");
            }

            var infoString = process.StandardOutput.ReadToEnd()
                .Split('\n')
                .Skip(1).First()
                .Split(new [] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            // Fewer than four columns means the row cannot hold the available size.
            if (infoString.Length < 4)
            {
                throw new System.InvalidOperationException(
                    message: "Unable to get FreeSpace on home: unexpected fields length");
            }

            var freeSpaceString = infoString[3];

            long freeSpace;
            if (long.TryParse(freeSpaceString, out freeSpace))
            {
                // Blocks become bytes, e.g. 2048 blocks give 2,097,152.
                return freeSpace * 1024;
            }

            throw new System.InvalidOperationException(
                message: "Unable to get FreeSpace on home: Can't parse " + freeSpaceString + " as number");
        }

        private static long GetFreeSpaceOnHome_UsingDirectoryInfo()
        {
            // Uses TotalFreeSpace rather than AvailableFreeSpace, so the figure may differ from
            // the available column df reports.
            return new System.IO.DriveInfo("/home").TotalFreeSpace;
        }

		public static long GetFreeSpaceOnHome()
		{
            if(PrinterInfo.FirmwareVersion_Late1017)
            {
                return GetFreeSpaceOnHome_UsingDF();
            }

            return GetFreeSpaceOnHome_UsingDirectoryInfo();
		}
	}
}
