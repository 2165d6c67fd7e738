/*
 * Drives the batch printing form through keypad presses and posted scanner events. It checks the
 * printed label files, the batch journal's records and the batch state file. The first test starts
 * the whole application on its own thread, enters batch printing from the main menu and leaves
 * through the menus again. The second test builds the form directly and holds the journal's first
 * record, so it can pause and continue in the middle of a cycle. Scan builds the application's
 * non-public ScannerEvent by reflection, and Close waits for a list form, checks its caption and
 * closes it with Back.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;
using Common;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class BatchPrintingTests
    {
        private static IEvent Scan(string code)
        {
            // ScannerEvent is reached only by its name, and the code is passed to its constructor.
            return (IEvent)Activator.CreateInstance(typeof(Program).Assembly.GetType("SimplePackingPrinter.ScannerEvent"), code);
        }

        private static ListViewForm Close(string caption, ListViewForm closed = null)
        {
            // Passing the form already closed makes a second Close wait for the next list instead
            // of matching the same form while it is still on top.
            var form = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable is ListViewForm list && list != closed ? list : null);
            Ui.Sync();
            Assert.Equal(caption, form.Caption);
            // wait: false because the press closes the form and ends its loop.
            Ui.Press(Ui.Back, wait: false);
            return form;
        }

        [Fact]
        public void GroupMarking_PrintsPausesAndContinuesABatchWithItsOwnStateAndJournal()
        {
            // A fresh folder per run; its "labels" subfolder is set as the label folder, so the
            // label files counted below come only from this test.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var labels = Path.Combine(dir, "labels");
            AboutTests.OnPrinter("System Settings,Firmware Version = 10.17.016540\nLabel Folder = " + labels + "\n" +
                                 "Printing,Media,Print Area,Media Width = 480\nPrinting,Media,Print Area,Media Length = 640\n",
                                 () => SettingsTests.KeepSettings(() =>
            {
                // the box takes two portions and the pallet one box, whose label prints twice; the portion's Auto
                // variable is asked when a batch starts and after each box and pallet
                var project = Package.Create(false);
                var products = project.DataSet.Tables["Products"];
                products.Columns.Add("SPPortionCountField", typeof(int));
                products.Columns.Add("SPBoxCountField", typeof(int));
                foreach (DataRow row in products.Rows)
                {
                    row["SPPortionCountField"] = 2;
                    row["SPBoxCountField"] = 1;
                }
                project.ProjectSettings.ContainerRepeats = 2;
                project.PortionVariables.Add(new NumericVariable { Name = "Партия", Value = 5m, Scope = VariableScope.Auto });
                // The project has to be saved and installed before Main starts, since the
                // application loads the installed package.
                Assert.True(Package.Install(Package.Save(project)).IsOk);
                Settings.Instance.SaveCounters = true;
                Settings.Instance.FastPalletClosing = true;
                // Program.Main returns only when the application exits, so it runs on its own
                // thread; main.Join at the end checks that it did.
                var main = new Thread(() => Program.Main(new string[0]));
                main.Start();
                Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as MainForm);
                Ui.Sync();
                Ui.Press(Ui.Down);
                Ui.Press(Ui.Down);
                Ui.Press(Ui.Enter, wait: false);
                // The license prompt is answered so the application goes on in demo mode.
                LogGroupTests.Answer("Лицензия не найдена! Продолжить в демо режиме?");
                // The Auto portion variable is asked first, as the batch starts.
                Close("ПЕРЕМЕННЫЕ. ПОРЦИЯ");
                var form = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable is Form f && f.GetType().Name == "BatchPrintingForm" ? f : null);
                Ui.Sync();
                var grid = form.Controls.OfType<GuiLib.GridLayout>().Single();
                var buttons = grid.Controls.OfType<Button>().ToList();
                // The last label of the grid, whose text ends with the number of portions left.
                var left = grid.Controls.OfType<Label>().Last();

                Application.PostEvent(Scan("4600001"));
                Ui.Sync();
                Assert.Equal("Гауда", buttons[0].Text);
                Ui.Press(Ui.Down);
                Ui.Press(Ui.Down);
                Ui.Press(Ui.Enter, wait: false);
                Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as GuiLib.InputNumberForm);
                Ui.Sync();
                Ui.Press(16);
                for (var i = 0; i < 4; i++)
                    Ui.Press((int)Intermec.Printer.UI.Keypad.Keys.Right);
                Ui.Press(Ui.Enter);                      // C takes the 1 shown away
                Ui.Press('3');
                for (var i = 0; i < 3; i++)
                    Ui.Press(Ui.Down);
                Ui.Press(Ui.Enter, wait: false);         // Ok
                Host.Shown(form);
                // The quantity entered, 3, becomes the number of portions left.
                Assert.EndsWith(" 3", left.Text);

                // two portions fill the box; a product scanned while its closing is asked pauses the batch
                for (var i = 0; i < 3; i++)
                    Ui.Press(Ui.Down);
                Ui.Press(Ui.Enter, wait: false);
                var box = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as GuiLib.MessageBox);
                Application.PostEvent(Scan("4600002"));
                LogGroupTests.Answer("Закрыть ящик?");
                Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable is GuiLib.MessageBox other && other != box ? other : null);
                Ui.Sync();
                Ui.Press(Ui.Down);
                LogGroupTests.Answer("Печать не завершена! Сменить номенклатуру?");
                // Two variable lists come one after another, after the box and after the pallet.
                // The inner Close returns the first list, and the outer one waits for a different
                // list.
                Close("ПЕРЕМЕННЫЕ. ПОРЦИЯ", Close("ПЕРЕМЕННЫЕ. ПОРЦИЯ"));
                Host.Shown(form);
                Assert.Equal(new[] { "Гауда", "ПРОДОЛЖИТЬ ПЕЧАТЬ" }, new[] { buttons[0].Text, buttons[2].Text });
                // Two of the three portions are done, so 1 is left; the batch keeps its product
                // and offers to continue.
                Assert.EndsWith(" 1", left.Text);

                Ui.Press(Ui.Enter);
                Ui.Until(() => buttons[2].Text == "НАЧАТЬ ПЕЧАТЬ" ? form : null);
                // 3 portion labels, 1 box label and the pallet label printed twice
                // (ContainerRepeats 2) make 6 files. The journal shows its header line, then 3 Ok
                // records, one CreateBox and one CreateContainer.
                Assert.Equal(6, Directory.GetFiles(labels, "label-*.png").Length);
                Assert.Equal(new[] { "Событие", "Ok", "Ok", "CreateBox", "CreateContainer", "Ok" },
                             File.ReadAllLines(Program.BatchJournalFileName).Select(x => x.Split(';')[1]));
                Assert.True(File.Exists(Program.BatchStateFileName));
                // A batch writes its own journal and state file; the ordinary journal file must
                // not be created.
                Assert.False(File.Exists(Program.JournalFileName));

                Ui.Press(Ui.Back, wait: false);
                LogGroupTests.Answer("Выйти в главное меню?");
                Host.Shown(Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as MainForm));
                Ui.Press(Ui.Down);
                Ui.Press(Ui.Down);
                Ui.Press(Ui.Enter, wait: false);
                LogGroupTests.Answer("Выйти из приложения?");
                Assert.True(main.Join(10000));
            }));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GroupMarking_ContinuedWhileACycleRunsAsksItsBoxAndPrintsOnlyTheLabelsLeft()
        {
            // each portion fills a box, whose closing is asked; the first portion's journal record holds its thread
            var project = Package.Create(false);
            project.DataSet.Tables["Products"].Columns.Add("SPPortionCountField", typeof(int));
            project.DataSet.Tables["Products"].Columns.Add("SPBoxCountField", typeof(int));
            foreach (DataRow row in project.DataSet.Tables["Products"].Rows)
            {
                row["SPPortionCountField"] = 1;
                row["SPBoxCountField"] = 100;
            }
            Assert.True(Package.Install(Package.Save(project)).IsOk);
            // The project is loaded back from the installed package, so it carries the product
            // settings just installed.
            project = SimplePackingPrinter.Data.ProjectLoader.LoadProject((percent, text) => { });
            project.SelectedProduct = project.DataSet.Tables["Products"].Rows[0];
            var labels = Package.Printer();
            var journal = new Journal(project);
            var records = new System.Collections.Generic.List<string>();
            var held = new ManualResetEvent(false);
            var go = new ManualResetEvent(false);
            // RecordAdded is non-public and subscribed by reflection. The handler blocks the
            // thread writing the first record until go is set, so pause and continue are pressed
            // while that portion is still being recorded.
            typeof(Journal).GetEvent("RecordAdded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetAddMethod(true).Invoke(journal, new object[] { (Action<string[]>)(r =>
                {
                    records.Add(r[1]);
                    if (records.Count == 1)
                    {
                        held.Set();
                        go.WaitOne();
                    }
                }) });

            Host.Run(host =>
            {
                var type = typeof(Program).Assembly.GetType("SimplePackingPrinter.BatchPrintingForm");
                var form = (Form)Activator.CreateInstance(type, project, journal, null);
                // Both counters set to 2 make the batch print two portions.
                foreach (var field in new[] { "m_requiredLabels", "m_needToPrintLabels" })
                    type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, 2);
                var run = System.Threading.Tasks.Task.Run(() => Application.ExecLoop(form));
                Host.Shown(form);
                var start = form.Controls.OfType<GuiLib.GridLayout>().Single().Controls.OfType<Button>().Last();
                for (var i = 0; i < 5; i++)
                    Ui.Press(Ui.Down);
                Ui.Press(Ui.Enter);
                // The first portion has reached its journal record, so the cycle is running when
                // pause is pressed.
                Assert.True(held.WaitOne(10000));
                Ui.Press(Ui.Enter);                       // pause
                Ui.Press(Ui.Enter, wait: false);          // continue
                go.Set();
                // Each portion fills a box of its own, so closing a box is asked twice.
                LogGroupTests.Answer("Закрыть ящик?");
                LogGroupTests.Answer("Закрыть ящик?");
                Ui.Until(() => start.Text == "НАЧАТЬ ПЕЧАТЬ" ? start : null);
                // The first portion is not printed again after continuing. 2 portions and 2 boxes
                // give exactly 4 records and 4 labels.
                Assert.Equal(new[] { "Ok", "CreateBox", "Ok", "CreateBox" }, records);
                Assert.Equal(4, Package.Labels(labels).Length);

                Ui.Press(Ui.Back, wait: false);
                LogGroupTests.Answer("Выйти в главное меню?");
                Assert.True(run.Wait(10000));
            });
        }
    }
}
