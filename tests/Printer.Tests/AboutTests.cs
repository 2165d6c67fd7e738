/*
 * Runs the About form and TimeServer on a printer whose settings come from a temporary file named
 * by INTERMEC_PRINTER_SETTINGS. OnPrinter writes that file, sets the variable and undoes both
 * afterwards, and other test classes use it too. AboutLines runs the form's loop on a task, reads
 * its label texts once it is shown, and closes it with Back.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class AboutTests
    {
        /// <summary>Runs the test on a stand-in printer whose settings file holds the given lines.</summary>
        internal static void OnPrinter(string settings, Action test)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, settings);
            Environment.SetEnvironmentVariable("INTERMEC_PRINTER_SETTINGS", file);
            try
            {
                test();
            }
            finally
            {
                // Cleared in finally even when the test throws, so a later test does not read a
                // deleted file.
                Environment.SetEnvironmentVariable("INTERMEC_PRINTER_SETTINGS", null);
                File.Delete(file);
            }
        }

        private static string[] AboutLines()
        {
            string[] lines = null;
            Host.Run(host =>
            {
                var form = new AboutForm();
                // ExecLoop returns only when the form closes, so it runs on a task while this
                // thread drives the form.
                var run = Task.Run(() => Application.ExecLoop(form));
                Host.Shown(form);
                lines = form.Controls.OfType<GuiLib.GridLayout>().Single().Controls.OfType<GuiLib.Label>().Select(x => x.Text).ToArray();
                // wait: false because Back ends the loop; run.Wait then confirms the loop ended
                // within 10 s.
                Ui.Press(Ui.Back, wait: false);
                Assert.True(run.Wait(10000));
            });
            return lines;
        }

        [Fact]
        public void About_ShowsThePrintersIdentityItsRequestCodeAndTheFreeSpaceOnHome()
        {
            var free = new[] { 0d, 0d };
            OnPrinter("Serial Number = 31415926\nConfiguration Number = CFG-271828\nSystem Settings,Firmware Version = 10.17.016540\n", () =>
            {
                var lines = AboutLines();
                Assert.Equal("Сер. ном.: 31415926", lines[1]);
                Assert.Equal("Конфигур.: CFG-271828", lines[2]);
                // The request code is the MD5 of the configuration number followed by the serial
                // number, "CFG-271828" + "31415926", in UTF-8, turned into text by Crypto.ToCode.
                var md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("CFG-27182831415926"));
                Assert.Equal(Crypto.ToCode(md5), lines[3]);
                // The third space-separated word of the fifth label is parsed as the free space,
                // in the current culture.
                free[0] = double.Parse(lines[4].Split(' ')[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture);
            });
            // older firmware: the free space is read with DriveInfo instead of df
            OnPrinter("", () =>
                free[1] = double.Parse(AboutLines()[4].Split(' ')[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture));

            // TotalSize is in bytes, and dividing by 1024 twice gives MiB. Both free-space
            // readings must lie between 1 MiB and the whole size of /home.
            var total = new DriveInfo("/home").TotalSize / 1024d / 1024d;
            Assert.All(free, x => Assert.InRange(x, 1, total));
        }

        [Fact]
        public void MakeSureTimeIsActual_RestartsAnEnabledTimeServerAsTheAdminAndReturnsToTheUser()
        {
            OnPrinter("System Settings,Manage Services,Time Server = Enable\n", () => SettingsTests.KeepSettings(() =>
            {
                // the admin's password is the printer's (setup.sh), kept in the settings file
                Settings.Instance.AdminPassword = "pass";
                var before = File.GetLastWriteTimeUtc(Environment.GetEnvironmentVariable("INTERMEC_PRINTER_SETTINGS"));
                // The pause lets a rewrite get a later write time than before, even on a file
                // system with coarse timestamps.
                System.Threading.Thread.Sleep(20);
                TimeServer.MakeSureTimeIsActual();

                var file = Environment.GetEnvironmentVariable("INTERMEC_PRINTER_SETTINGS");
                // The file is rewritten (its write time changes) but still holds only the one
                // setting line.
                Assert.Equal("System Settings,Manage Services,Time Server = Enable", File.ReadAllLines(file).Single());
                Assert.NotEqual(before, File.GetLastWriteTimeUtc(file));
                var user = new StringBuilder(100);
                TimeServer.idlSecGetUser(user, 100);
                // After restarting the time server as the admin, the current security user must be
                // "user" again.
                Assert.Equal("user", user.ToString());
            }));
        }
    }
}
