using System.Diagnostics;
using System.Linq;
using BusinessSolutions.Intermec.Gui;

namespace SimplePackingPrinter
{
    public static class FreeSpaceOnHome
    {
        /// <summary>
        /// Reads the free space of the /home mount from "df -P", whose fourth column is the
        /// available size in 1024-byte blocks.
        /// </summary>
        private static int GetFreeSpaceOnHome_UsingDF()
        {
            var process = Process.Start(new ProcessStartInfo
            {
                FileName = @"/bin/df",
                Arguments = "-P",
                RedirectStandardOutput = true,
                UseShellExecute = false
            });

            // The exit code is checked only when df finishes within one second; otherwise the
            // output is still read below.
            if (process.WaitForExit(milliseconds: 1000) && process.ExitCode != 0)
            {
                throw new System.InvalidOperationException(
                    message: $"Unable to get FreeSpace on home: df exited with code {process.ExitCode}");
            }

            var infoString = process.StandardOutput.ReadToEnd()
                .Split('\n')
                .FirstOrDefault (x => x.Contains ("/home"))
                .Split(new [] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            // POSIX df output has at least six columns, so fewer than four means the line could
            // not be split as expected.
            if (infoString.Length < 4)
            {
                throw new System.InvalidOperationException(
                    message: "Unable to get FreeSpace on home: unexpected fields length");
            }

            var freeSpaceString = infoString[3];

            int freeSpace;
            if (int.TryParse(freeSpaceString, out freeSpace))
            {
                // Blocks become bytes, e.g. 2048 blocks give 2,097,152; the product is an int, so
                // the byte count must stay under about 2 GB.
                return freeSpace * 1024;
            }

            throw new System.InvalidOperationException(
                message: "Unable to get FreeSpace on home: Can't parse " + freeSpaceString + " as number");
        }

        private static int GetFreeSpaceOnHome_UsingDirectoryInfo()
        {
            // The long byte count is cast to int, so the result is only meaningful below
            // int.MaxValue bytes.
            return (int)new System.IO.DriveInfo("/home").TotalFreeSpace;
        }

		/// <summary>
		/// Which method is used depends on the firmware flag: df when it is set, DriveInfo
		/// otherwise.
		/// </summary>
		public static int GetFreeSpaceOnHome()
		{
            if(PrinterInfo.FirmwareVersion_Late1017)
            {
                return GetFreeSpaceOnHome_UsingDF();
            }

            return GetFreeSpaceOnHome_UsingDirectoryInfo();
		}
	}
}
