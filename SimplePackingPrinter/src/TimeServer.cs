/*
 * Resets the device's time-server service by switching the process into an admin security context,
 * turning the service setting off and back on, and switching back. SetUser authenticates through
 * the system pwauth tool before calling the native printer library. MakeSureTimeIsActual wraps the
 * toggle in try/finally so the "user" context is restored even when configuration access throws.
 */
using System.Diagnostics;
using System.Text;
using BSLogs;
using Intermec.Printer;

namespace SimplePackingPrinter
{
    public static class TimeServer
    {
        [System.Runtime.InteropServices.DllImport("/system/usr/lib/libidlprinter.so")]
        public static extern int idlSecSetUser(string username);

        [System.Runtime.InteropServices.DllImport("/system/usr/lib/libidlprinter.so")]
        public static extern int idlSecGetUser(StringBuilder username, int maxlength);

        static void SetUser(string username, string password)
        {
            var process = new Process();
            // The user name goes on the command line and the password goes to standard input.
            process.StartInfo.FileName = "/system/usr/bin/pwauth";
            process.StartInfo.Arguments = username;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            process.StandardInput.WriteLine(password);
            process.StandardInput.Flush();

            // Throws only when pwauth exits within 1000 ms with a nonzero code; if it is still
            // running after that time, the switch goes ahead.
            if (process.WaitForExit(1000) && process.ExitCode != 0)
            {
                throw new System.InvalidOperationException(string.Format("Unexpected exit code {0} from \"/system/usr/bin/pwauth\"", process.ExitCode));
            }

            idlSecSetUser(username);

            // The context is read back into a 100-character buffer only to log which user is now
            // active.
            var testUsername = new StringBuilder(100);
            idlSecGetUser(testUsername, 100);
            Logger.Trace(string.Format("Security context switched to {0}", testUsername));
        }

        public static void MakeSureTimeIsActual()
        {
            using (Logger.InScope("MakeSureTimeIsActual"))
            using (new Security())
            using (var configuration = new Configuration())
            {
                // The admin's password comes from the settings file (AdminPassword).
                SetUser("itadmin", Settings.Instance.AdminPassword);
                try
                {
                    // The toggle runs only when the current value contains "Enable", and a
                    // disabled service is left as it is.
                    if (configuration.GetParameter("System Settings,Manage Services,Time Server").Contains("Enable"))
                    {
                        Logger.Trace("Time Server is enabled. Reseting parameter...");
                        configuration.SetParameter("System Settings,Manage Services,Time Server", "Disable");
                        configuration.SetParameter("System Settings,Manage Services,Time Server", "Enable");
                        Logger.Trace("Time Server parameter has been reseted.");
                    }
                    else
                    {
                        Logger.Trace("Time Server is disabled. Resetting has been skipped");
                    }
                }
                finally
                {
                    SetUser("user", "");
                }
            }
        }
    }
}
