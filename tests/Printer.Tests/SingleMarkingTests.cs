/*
 * These tests cover single marking on the box form with the emulator scale and a virtual printer.
 * One test loads a project with no license and enters demo mode. Another feeds weights that
 * trigger portion printing, closes the box, and checks the printed labels and the journal's CSV
 * lines. A third makes the registration of one portion fail and checks that later weights still
 * print. The box or main form loop runs on a task, and each test answers the confirm dialog shown
 * on exit so the task can end.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using SimplePackingPrinter;
using SimplePackingPrinter.Print;
using Xunit;

namespace Printer.Tests
{
    public class SingleMarkingTests
    {
        /// <summary>Answers the dialog on top with its first button (ДА).</summary>
        private static void Confirm()
        {
            // The key closes the message box, so the press does not wait. A Sync first lets the
            // box finish its queued work.
            Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as GuiLib.MessageBox);
            Ui.Sync();
            Ui.Press(Ui.Enter, wait: false);
        }

        /// <summary>The emulator scale, printing each stable weight above 1 kg after a stable one at or below it.</summary>
        private static void PrintByStableWeight()
        {
            Package.ChooseEmulator();
            Settings.Instance.PrintByStable = true;
            // ZeroRequeired with a minimum of 1 kg means a stable weight at or below 1 kg must
            // come before each stable weight that prints.
            Settings.Instance.WeightProcessor = Settings.WeightProcessors.ZeroRequeired;
            Settings.Instance.MinStableWeight = 1m;
        }

        [Fact]
        public void AnUnlicensedPrinterLoadsTheProjectInDemoMode()
        {
            Package.Installed(operators: false);
            Package.Printer();
            Application.Init();
            var main = new MainForm();
            var run = Task.Run(() => Application.ExecLoop(main));
            Host.Shown(main);

            Ui.Press(Ui.Down);
            Ui.Press(Ui.Enter, wait: false);
            Confirm(); // "Лицензия не найдена! Продолжить в демо режиме?"
            var box = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as BoxForm);
            Host.Shown(box);
            // Demo mode shows up as engine state after the dialog is accepted.
            Assert.True(Engine.Instance.DemoMode);

            Ui.Press(Ui.Back, wait: false);
            Confirm(); // "Выйти в главное меню?"
            Host.Shown(main);
            // After the exit is confirmed the main form has focus again, and Back on it ends
            // ExecLoop.
            Ui.Press(Ui.Back, wait: false);
            Assert.True(run.Wait(10000));
        }

        [Fact]
        public void StableWeightsPrintPortionsAndClosingTheBoxPrintsItsLabelAndJournalLine()
        {
            var project = Package.Installed(operators: false);
            var labels = Package.Printer();
            PrintByStableWeight();
            var file = Path.Combine(Path.GetTempPath(), "log.csv");
            // The journal file is deleted first, so the records read below come only from this
            // run.
            File.Delete(file);
            var journal = new Journal(project);

            Host.Run(host =>
            {
                // The writer is disposed before the file is read after Host.Run.
                using (new JournalWriter(file, journal))
                {
                    var box = new BoxForm(project, journal, null);
                    var run = Task.Run(() => Application.ExecLoop(box));
                    Host.Shown(box);

                    // a portion needs a stable weight above the minimum after a stable one at or below it
                    Package.Weigh(0.2m);
                    Package.Weigh(2.5m, stable: false);
                    Package.Weigh(2.5m);
                    Package.Weigh(3m);
                    Package.Weigh(0m);
                    Package.Weigh(1.5m);
                    Assert.Equal(2, Package.Labels(labels).Length);

                    // Scanning the close-box command adds the box label, making three.
                    Package.Scan(Commands.CloseBox);
                    Assert.Equal(3, Package.Labels(labels).Length);

                    Ui.Press(Ui.Back, wait: false);
                    Confirm();
                    Assert.True(run.Wait(10000));
                }
            });

            // Skip(1) drops the header line. Column 1 holds the record kind and column 5 a weight,
            // and the second portion's 4.0 equals 2.5 + 1.5.
            var records = File.ReadAllLines(file).Skip(1).Select(x => x.Split(';')).ToList();
            Assert.Equal(new[] { "Portion", "Portion", "Box" }, records.Select(x => x[1]));
            Assert.Equal(new[] { "2.5", "4.0", "4.2" }, records.Select(x => x[5]));
        }

        [Fact]
        public void AStableWeightWhoseRegistrationFailedLeavesTheNextOnesPrinting()
        {
            var project = Package.Installed(operators: false);
            var labels = Package.Printer();
            PrintByStableWeight();

            Host.Run(host =>
            {
                var box = new BoxForm(project, new Journal(project), null);
                var run = Task.Run(() => Application.ExecLoop(box));
                Host.Shown(box);

                // a product without its portion tara: the registration throws
                project.SelectedProduct["IdContainerPortion"] = System.DBNull.Value;
                Package.Weigh(0.2m);
                Package.Weigh(2.5m);
                // No label is printed for the 2.5 kg weight that follows 0.2.
                Assert.Empty(Package.Labels(labels));

                // With the id restored, 0 re-arms and 1.5 prints one label, so the failure did not
                // stop later weights from printing.
                project.SelectedProduct["IdContainerPortion"] = 1;
                Package.Weigh(0m);
                Package.Weigh(1.5m);
                Assert.Single(Package.Labels(labels));

                Ui.Press(Ui.Back, wait: false);
                Confirm();
                Assert.True(run.Wait(10000));
            });
        }
    }
}
