/*
 * Walks the packing screen's menu with keypad presses on an installed project. Shown waits until a
 * form of the given type has focus and has been shown. Pick sends Enter as a separate key-down and
 * key-up, the key-up going to whichever event loop is current after the key-down. Open steps down
 * to a button and opens the form it leads to. The tests check which operator and product get
 * selected, and that a change made from the menu restarts a batch.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Events;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class BoxMenuTests
    {
        private static T Shown<T>() where T : BusinessSolutions.Intermec.Gui.Forms.Form
        {
            var form = Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as T);
            Host.Shown(form);
            return form;
        }

        /// <summary>Enter on a list as the keypad gives it: the release comes to what is on top after the press.</summary>
        private static void Pick()
        {
            var loop = GuiLib.Application2.EventLoop;
            loop.Push(null, new Intermec.Printer.UI.Keypad.KeyEventArgs { KeyChar = Ui.Enter }, GuiLib.EventLoop.EventType.KeyDown);
            // Waits until the key-down has closed the list and another loop has taken over; the
            // key-up is pushed to that loop, as a real keypad would deliver it.
            var next = Ui.Until(() => GuiLib.Application2.EventLoop == loop ? null : GuiLib.Application2.EventLoop);
            next.Push(null, new Intermec.Printer.UI.Keypad.KeyEventArgs { KeyChar = Ui.Enter }, GuiLib.EventLoop.EventType.KeyUp);
        }

        /// <summary>Steps to the button'th button of the form on top and opens its form.</summary>
        private static void Open<T>(int button) where T : BusinessSolutions.Intermec.Gui.Forms.Form
        {
            for (var i = 0; i < button; i++)
                Ui.Press(Ui.Down);
            Ui.Press(Ui.Enter, wait: false);
            Shown<T>();
        }

        [Fact]
        public void TheMenuKeyOpensTheMenuWhoseOperatorChoiceSelectsTheOperator()
        {
            // A project with operators, so the packing screen asks for one before anything else.
            var project = Package.Installed(operators: true);
            var labels = Package.Printer();
            Package.ChooseEmulator();

            Host.Run(host =>
            {
                var box = new BoxForm(project, new Journal(project), null);
                var run = Task.Run(() => Application.ExecLoop(box));
                // the packing screen asks for the operator first
                Shown<SelectOperatorForm>();
                // Next moves to the second entry of the operator list.
                Ui.Press(Ui.Next);
                Pick();
                Shown<BoxForm>();
                Assert.Equal("Иванов", project.SelectedOperator["Name"]);

                // a scanned product code selects the product
                Package.Scan("4600002");
                Assert.Equal("Эдам", project.SelectedProduct["Name"]);

                Ui.Press((int)Keys.Menu, wait: false);
                Shown<BoxMenuForm>();
                Ui.Press(Ui.Down); // ЗАКРЫТЬ ПАЛЕТУ
                Ui.Press(Ui.Down); // ОПЕРАТОР
                Ui.Press(Ui.Enter, wait: false);
                Shown<SelectOperatorForm>();
                Ui.Press(Ui.Next);
                Pick();
                Shown<BoxForm>();
                Assert.Equal("Петров", project.SelectedOperator["Name"]);
                // the Enter that picked in a list is no portion on the packing screen
                Assert.Empty(Package.Labels(labels));

                Ui.Press(Ui.Back, wait: false);
                Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as GuiLib.MessageBox);
                Ui.Sync();
                // Back asks for confirmation and Enter accepts it, which ends the loop that
                // run.Wait checks.
                Ui.Press(Ui.Enter, wait: false);
                Assert.True(run.Wait(10000));
            });
        }

        [Fact]
        public void GroupMarking_ATaraOrCounterChangeInTheMenuRestartsTheBatch_ThoughALaterVisitChangesNothing()
        {
            var project = Package.Installed(operators: false);
            Package.Printer();

            Host.Run(host =>
            {
                var type = typeof(Program).Assembly.GetType("SimplePackingPrinter.BatchPrintingForm");
                var form = (BusinessSolutions.Intermec.Gui.Forms.Form)Activator.CreateInstance(type, project, new Journal(project), null);
                // With 3 labels required, a restarted batch sets m_needToPrintLabels back to 3.
                type.GetField("m_requiredLabels", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, 3);
                var run = Task.Run(() => Application.ExecLoop(form));
                Host.Shown(form);
                var needToPrint = type.GetField("m_needToPrintLabels", BindingFlags.NonPublic | BindingFlags.Instance);

                // the menu's buttons: ВЫБОР ТАРЫ, ПЕРЕМЕННЫЕ, СЧЕТЧИКИ
                foreach (var change in new Action[]
                {
                    () =>
                    {
                        Open<BoxTaraForm>(1);
                        Open<SelectTaraForm>(1);
                        Ui.Press(Ui.Next);                 // Ящик as the portion's tara
                        Pick();
                        Shown<BoxTaraForm>();
                        Ui.Press(Ui.Back, wait: false);
                        Shown<BoxMenuForm>();
                        // Focus is still on the button just used, so zero steps reopen it; this
                        // visit changes nothing.
                        Open<BoxTaraForm>(0);
                    },
                    () =>
                    {
                        Open<CountersEditSelectionForm>(3);
                        Open<BusinessSolutions.Intermec.Gui.Forms.ListViewForm>(1);
                        Ui.Press(Ui.Next);                 // СБРОСИТЬ ВСЕ
                        Ui.Press(Ui.Enter, wait: false);
                        LogGroupTests.Answer("Сбросить счетчики для всей номенклатуры?");
                        Ui.Press(Ui.Back, wait: false);
                        Shown<CountersEditSelectionForm>();
                        Ui.Press(Ui.Back, wait: false);
                        Shown<BoxMenuForm>();
                        Open<CountersEditSelectionForm>(0);
                    }
                })
                {
                    // Setting 1 makes the batch look partly printed. Opening the menu with Left
                    // then warns that the marking will be reset.
                    needToPrint.SetValue(form, 1);
                    Ui.Press((int)Keys.Left, wait: false);
                    LogGroupTests.Answer("При изменении параметров маркировка будет сброшена. Продолжить?");
                    Shown<BoxMenuForm>();
                    change();
                    // the later visit is left without a change
                    Ui.Press(Ui.Back, wait: false);
                    Shown<BoxMenuForm>();
                    Ui.Press(Ui.Back, wait: false);
                    Host.Shown(form);
                    // a change made in the menu starts the batch again: all the labels are left to print
                    Assert.Equal(3, needToPrint.GetValue(form));
                }

                Ui.Press(Ui.Back, wait: false);
                LogGroupTests.Answer("Выйти в главное меню?");
                Assert.True(run.Wait(10000));
            });
        }
    }
}
