/*
 * These tests check that choices made on the settings screens are written to the settings file and
 * read back at the next start. They also check how that file is parsed, including fallbacks to
 * defaults. NextStart drops the cached Settings instance so the next read comes from the file.
 * KeepSettings saves the file before each test and restores it afterwards, then resets the cache,
 * so no test leaks settings into the others. Screens are driven with key presses through Ui, and
 * each form's loop runs on a task that must end within 10 s.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The settings file path, shared by every test here and by KeepSettings.
        /// </summary>
        private const string FileName = "/home/user/.sp_settings.xml";

        /// <summary>The settings as the next start of the program reads them from the file.</summary>
        private static Settings NextStart()
        {
            // Clearing the private static field that caches the instance means the following
            // Settings.Instance builds a new object, which is how the test gets what a fresh start
            // would see.
            typeof(Settings).GetField("mS_Settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return Settings.Instance;
        }

        /// <summary>Runs the test and puts the settings file and the program's settings back as they were.</summary>
        internal static void KeepSettings(Action test)
        {
            // A null value records that there was no file, so the finally block deletes any file
            // the test created instead of writing contents back.
            var old = File.Exists(FileName) ? File.ReadAllText(FileName) : null;
            try
            {
                test();
            }
            finally
            {
                if (old == null)
                    File.Delete(FileName);
                else
                    File.WriteAllText(FileName, old);
                // After the file is restored, the cached instance is dropped too, so later tests
                // do not see values set in memory here.
                NextStart();
            }
        }

        private static T Open<T>(int key) where T : Form
        {
            // The key opens or closes a window, so the press does not wait. The method then polls
            // up to 10 s for a focused form of type T and syncs its loop before returning it.
            Ui.Press(key, wait: false);
            var form = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as T);
            Ui.Sync();
            return form;
        }

        private static void Press(params int[] keys)
        {
            // Each press syncs the loop before the next, so the keys are handled strictly in
            // order.
            foreach (var key in keys)
                Ui.Press(key);
        }

        [Fact]
        public void SettingsScreens_KeepEachChoiceForTheNextStart()
        {
            KeepSettings(() =>
            {
                // The test starts from no file and default values, so every flag asserted true at
                // the end must have been switched on by the key presses.
                File.Delete(FileName);
                NextStart();
                Host.Run(host =>
                {
                    // Show blocks until the settings form closes, so it runs on a task, and
                    // run.Wait checks at the end that it returned.
                    var run = Task.Run(() => new SettingsForm().Show());
                    Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as SettingsForm);
                    Ui.Sync();
                    Press(Ui.Down, Ui.Down);
                    Open<CommonSettingsForm>(Ui.Enter);
                    Press(Ui.Down, Ui.Enter);
                    // Toggling the first common option on writes the autoload script, and the
                    // second Enter toggles it off, which deletes the script.
                    Assert.Equal("mono /home/user/apps/SimplePackingPrinter.exe", File.ReadAllText(Program.AutoLoadScriptFileName));
                    Press(Ui.Enter);
                    Assert.False(File.Exists(Program.AutoLoadScriptFileName));
                    // The first Enter turns autoload back on, and each Down and Enter pair after
                    // it moves to the next option and toggles it.
                    Press(Ui.Enter, Ui.Down, Ui.Enter, Ui.Down, Ui.Enter, Ui.Down, Ui.Enter, Ui.Down, Ui.Enter);
                    Open<SettingsForm>(Ui.Back);

                    Press(Ui.Down);
                    Open<ScaleSettingsForm>(Ui.Enter);
                    Press(Ui.Down, Ui.Enter, Ui.Down);
                    var scales = Open<ListViewForm>(Ui.Enter);
                    var emulator = scales.Items.Select(x => x.ToString()).ToList().IndexOf("Эмулятор весов");
                    Assert.True(emulator >= 0);
                    // Next, the same key code as Ui.Next, is pressed emulator + 1 times. For
                    // example, if the emulator is at index 2, that is three presses, so the
                    // selection lands on the emulator entry.
                    for (var i = 0; i <= emulator; i++)
                        Ui.Press(16);
                    Open<ScaleSettingsForm>(Ui.Enter);
                    Press(Ui.Down, Ui.Enter, Ui.Down, Ui.Down, Ui.Enter);
                    Open<SettingsForm>(Ui.Back);

                    Press(Ui.Down, Ui.Down);
                    Open<TradeSettingsForm>(Ui.Enter);
                    Press(Ui.Down);
                    Open<FTPSettingsForm>(Ui.Enter);
                    Press(Ui.Down, Ui.Down, Ui.Down, Ui.Enter, Ui.Down, Ui.Enter, Ui.Down, Ui.Enter);
                    Open<TradeSettingsForm>(Ui.Back);
                    Open<SettingsForm>(Ui.Back);
                    Ui.Press(Ui.Back, wait: false);
                    Assert.True(run.Wait(10000));
                });

                var read = NextStart();
                Assert.Equal(new[] { true, true, true, true, true, true, true, true, true, true },
                             new[] { read.AutoLoad, read.PrintOnScanner, read.FastBoxClosing, read.FastPalletClosing, read.AskNumberOfCopies,
                                     read.PrintByStable, read.Beeper, read.ProjectByFTP, read.ReportByFTP, read.LogByFTP });
                Assert.True(File.Exists(Program.AutoLoadScriptFileName));
                // The scale id is stored as the string form of the emulator's id.
                Assert.Equal(BSScaleLib.ScalePlugins.Emulator.Scale.EmulatorId.ToString(), read.ScaleId);
                Assert.Equal(Settings.WeightProcessors.ZeroRequeired, read.WeightProcessor);
                // The FTP address and port are not typed in on the FTP screen, so these are the
                // values saved along with the rest.
                Assert.Equal(new object[] { "127.0.0.1", 21 }, new object[] { read.IPAddress, read.Port });
                // KeepSettings restores only the settings file, so the script this test wrote is
                // removed here.
                File.Delete(Program.AutoLoadScriptFileName);
            });
        }

        [Fact]
        public void CancellingTheScannerList_KeepsTheScannerAttached()
        {
            // a USB serial device as the USB host ports list it; a FIFO waits for data as the device does
            const string port = "/dev/ttyACMz9";
            // mkfifo creates a named pipe at the device path, and the finally block removes it.
            Process.Start("mkfifo", port).WaitForExit();
            try
            {
                KeepSettings(() =>
                {
                    // The scanner is set before the form opens, so the device list should
                    // preselect it.
                    Settings.Instance.ScannerId = port;
                    Host.Run(host =>
                    {
                        var form = new InputSettingsForm();
                        var run = Task.Run(() => Application.ExecLoop(form));
                        Host.Shown(form);
                        Ui.Press(Ui.Down);
                        var devices = Open<ListViewForm>(Ui.Enter);
                        Assert.Equal(port, devices.SelectedObject.ToString());
                        // Back leaves the list without a choice, and the read at the next start
                        // must still return the same scanner.
                        Open<InputSettingsForm>(Ui.Back);
                        Ui.Press(Ui.Back, wait: false);
                        Assert.True(run.Wait(10000));
                    });
                    Assert.Equal(port, NextStart().ScannerId);
                });
            }
            finally
            {
                File.Delete(port);
            }
        }

        [Fact]
        public void Settings_ParseTheirFileAndFallBackToDefaults()
        {
            KeepSettings(() =>
            {
                File.Delete(FileName);
                var none = NextStart();
                // With no file, these defaults apply: port 21, the Bizerba processor, a minimum
                // weight of 0, the beeper off and no scale.
                Assert.Equal(new object[] { 21, Settings.WeightProcessors.Bizerba, 0m, false, null },
                             new object[] { none.Port, none.WeightProcessor, none.MinStableWeight, none.Beeper, none.ScaleId });

                // PortName x does not parse, and Port becomes 0 rather than the default 21.
                // PrintByStable yes reads as false, and WeightProcessor 2 maps to LessThanMinimum.
                // The unknown Other element is there to check that writes keep it.
                File.WriteAllText(FileName, "<Settings><PortName>x</PortName><PrintByStable>yes</PrintByStable>" +
                                            "<WeightProcessor>2</WeightProcessor><MinStableWeight>0.25</MinStableWeight>" +
                                            "<QueryCopyCount>True</QueryCopyCount><Other>kept</Other></Settings>");
                var read = NextStart();
                Assert.Equal(new object[] { 0, false, Settings.WeightProcessors.LessThanMinimum, 0.25m, true },
                             new object[] { read.Port, read.PrintByStable, read.WeightProcessor, read.MinStableWeight, read.AskNumberOfCopies });

                // Setting a property writes the file, which is why the file already contains the
                // kept element before any reread.
                read.MinStableWeight = 1.5m;
                read.ScannerId = null;
                Assert.Contains("<Other>kept</Other>", File.ReadAllText(FileName));
                read = NextStart();
                // A ScannerId set to null comes back as an empty string at the next start.
                Assert.Equal(new object[] { 1.5m, "" }, new object[] { read.MinStableWeight, read.ScannerId });
            });
        }
    }
}
