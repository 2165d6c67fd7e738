using System;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Forms;
using Xunit;

namespace Printer.Tests
{
    /// <summary>Runs a test over a main form, as the program does; closing that form ends the application.</summary>
    internal static class Host
    {
        public static void Run(Action<Form> test)
        {
            Application.Init();
            var host = new Form();
            var run = Task.Run(() => Application.ExecLoop(host));
            Shown(host);
            test(host);
            Ui.Press(Ui.Back, wait: false);
            Assert.True(run.Wait(10000));
        }

        /// <summary>Waits until the form is on top and its layout is built.</summary>
        public static void Shown(Form form)
        {
            Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable == form ? form : null);
            Ui.Sync();
        }
    }
}
