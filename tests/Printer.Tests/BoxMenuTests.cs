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
            var next = Ui.Until(() => GuiLib.Application2.EventLoop == loop ? null : GuiLib.Application2.EventLoop);
            next.Push(null, new Intermec.Printer.UI.Keypad.KeyEventArgs { KeyChar = Ui.Enter }, GuiLib.EventLoop.EventType.KeyUp);
        }

        [Fact]
        public void TheMenuKeyOpensTheMenuWhoseOperatorChoiceSelectsTheOperator()
        {
            var project = Package.Installed(operators: true);
            var labels = Package.Printer();
            Package.ChooseEmulator();

            Host.Run(host =>
            {
                var box = new BoxForm(project, new Journal(project), null);
                var run = Task.Run(() => Application.ExecLoop(box));
                // the packing screen asks for the operator first
                Shown<SelectOperatorForm>();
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
                Ui.Press(Ui.Enter, wait: false);
                Assert.True(run.Wait(10000));
            });
        }
    }
}
