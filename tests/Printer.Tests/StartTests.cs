/*
 * Starts the program through Main on its own thread, checks the main menu's buttons in order, then
 * chooses the last button and confirms the exit. Main must return within 10 s and leave no canvas
 * behind. The printer settings file is provided through an environment variable and is removed
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BusinessSolutions.Intermec.Gui.Controls;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class StartTests
    {
        [Fact]
        public void Main_ShowsTheMainMenuAndEndsWhenExitIsConfirmed()
        {
            // a stand-in printer with current firmware, so no warning comes first
            var settings = Path.GetTempFileName();
            // The program reads the printer settings from the file named by this environment
            // variable, and the finally block clears the variable.
            File.WriteAllText(settings, "System Settings,Firmware Version = 10.17.016540\n");
            Environment.SetEnvironmentVariable("INTERMEC_PRINTER_SETTINGS", settings);
            try
            {
                // Main blocks until the program ends, so it runs on its own thread, which Join
                // waits for.
                var main = new Thread(() => Program.Main(new string[0]));
                main.Start();

                var form = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as MainForm);
                Ui.Sync();
                var buttons = form.Controls.OfType<GuiLib.GridLayout>().Single().Controls.OfType<Button>();
                Assert.Equal(new[] { "ЕДИНИЧНАЯ МАРКИРОВКА", "ГРУППОВАЯ МАРКИРОВКА", "НАСТРОЙКИ", "О СИСТЕМЕ", "ВЫХОД" },
                             buttons.Select(x => x.Text));

                // Four Down presses move the focus from the first button to the fifth. Enter opens
                // the confirm box without waiting, and a second Enter accepts it.
                for (var i = 0; i < 4; i++)
                    Ui.Press(Ui.Down);
                Ui.Press(Ui.Enter, wait: false);
                Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as GuiLib.MessageBox);
                Ui.Sync();
                Ui.Press(Ui.Enter, wait: false);

                Assert.True(main.Join(10000));
                // A null canvas after Main returns shows that the display was released on exit.
                Assert.Null(GuiLib.Application2.Canvas);
            }
            finally
            {
                Environment.SetEnvironmentVariable("INTERMEC_PRINTER_SETTINGS", null);
                File.Delete(settings);
            }
        }
    }
}
