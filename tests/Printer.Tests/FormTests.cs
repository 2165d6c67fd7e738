/*
 * Drives forms through the GUI event loop as the program does: each form runs Application.ExecLoop
 * on its own task, the test waits with Host.Shown until that form is on top, and key presses from
 * Ui close it again. The tests cover grid placement by BuildLayout, delivery of posted events to
 * the topmost form, a closing form that waits on a thread which calls back into the loop, and the
 * result ShowDialog gives for each set of buttons.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;
using Intermec.Printer;
using Xunit;

namespace Printer.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Two columns and three rows: a button on row 1 spanning both columns, a label on row 2
        /// column 2, and a one-cell button on row 3 in the first column.
        /// </summary>
        private class GridForm : Form
        {
            public Button Wide;
            public Label Right;
            public Button Single;

            protected override void BuildLayout(FormLayoutBuilder builder)
            {
                Wide = builder.AddButton(1, 1, 2);
                Right = builder.AddLabel(2, 2);
                Single = builder.AddButton(row: 3);
            }
        }

        [Fact]
        public void BuildLayout_PlacesControlsOnTheGridByRowColumnAndSpanCountedFromOne()
        {
            Host.Run(host =>
            {
                var form = new GridForm();
                var run = Task.Run(() => Application.ExecLoop(form));
                Host.Shown(form);

                var grid = form.Controls.OfType<GuiLib.GridLayout>().Single();
                // Cell and row sizes come from the grid itself, so the checks hold for any screen
                // size, given the 2 columns and 3 rows of the layout.
                int cell = grid.Size.Width / 2, row = grid.Size.Height / 3, padding = GuiLib.Application2.Theme.Padding;
                // The grid starts below the top 32 pixels of the form, not at its top.
                Assert.True(grid.Location.Y > 32);
                // Locations are relative to the grid and zero-based: row 1 column 1 is (0, 0), row
                // 2 column 2 is (cell, row).
                Assert.Equal(new Point(0, 0), form.Wide.Location);
                // Each control is inset by the theme padding on both sides, so a two-column span
                // is cell * 2 minus two paddings wide.
                Assert.Equal(new Size(cell * 2 - padding * 2, row - padding * 2), form.Wide.Size);
                Assert.Equal(new Point(cell, row), form.Right.Location);
                Assert.Equal(new Point(0, row * 2), form.Single.Location);
                Assert.Equal(new Size(cell - padding * 2, row - padding * 2), form.Single.Size);

                // Back closes the main form, which must end its ExecLoop task within 10 seconds.
                Ui.Press(Ui.Back, wait: false);
                Assert.True(run.Wait(10000));
            });
            // Once the main form has closed, the application has ended and its canvas is gone.
            Assert.Null(GuiLib.Application2.Canvas);
        }

        private class Posted : IEvent
        {
        }

        /// <summary>
        /// Records every event except input, which it reports as unhandled so that Back still
        /// closes the form.
        /// </summary>
        private class Recorder : Form
        {
            public readonly List<IEvent> Events = new List<IEvent>();

            protected override bool OnEvent(IEvent evt)
            {
                if (evt is InputEvent)
                    return false;
                Events.Add(evt);
                return true;
            }
        }

        [Fact]
        public void PostEvent_ReachesTheOnEventOfTheFormOnTop()
        {
            // Init is called here rather than through Host.Run, because the main form must itself
            // be a Recorder.
            Application.Init();
            var host = new Recorder();
            var hostRun = Task.Run(() => Application.ExecLoop(host));
            Host.Shown(host);
            var child = new Recorder();
            var childRun = Task.Run(() => Application.ExecLoop(child));
            Host.Shown(child);

            // While the child is on top, the first posted event must reach only the child; after
            // Back closes the child, the host is on top and gets the second.
            var first = new Posted();
            Application.PostEvent(first);
            Ui.Sync();
            Ui.Press(Ui.Back, wait: false);
            Assert.True(childRun.Wait(10000));
            Host.Shown(host);
            var second = new Posted();
            Application.PostEvent(second);
            Ui.Sync();

            Assert.Equal(new IEvent[] { first }, child.Events);
            Assert.Equal(new IEvent[] { second }, host.Events);
            Ui.Press(Ui.Back, wait: false);
            Assert.True(hostRun.Wait(10000));
        }

        private class WaitingForm : Form
        {
            public int Answer;

            /// <summary>Waits, as batch printing does, for a thread that hands its work to this form's loop.</summary>
            protected override bool OnClosing()
            {
                // The thread hands its lambda to the event loop and waits for the result while the
                // loop thread is still inside OnClosing.
                var worker = new Thread(() => Answer = EventLoop.InvokeForResult(() => 42));
                worker.Start();
                // Returns whether the thread finished within 10 seconds; if the loop could not run
                // the call while closing, Join would time out, Answer would stay 0 and the
                // assertion below would fail.
                return worker.Join(10000);
            }
        }

        [Fact]
        public void Closing_WaitsForAThreadThatHandsItsWorkToTheLoop()
        {
            Host.Run(host =>
            {
                var form = new WaitingForm();
                var run = Task.Run(() => Application.ExecLoop(form));
                Host.Shown(form);
                Ui.Press(Ui.Back, wait: false);
                // 15 seconds leaves room beyond the 10-second join in OnClosing.
                Assert.True(run.Wait(15000));
                Assert.Equal(42, form.Answer);
                Host.Shown(host);
            });
        }

        [Fact]
        public void ShowDialog_AnswersByTheButtonPressedAndTheButtonsAsked()
        {
            // Each case gives the buttons shown, whether to move to the second button with Down,
            // and the result expected.
            var cases = new[]
            {
                (DialogButtons.OkCancel, false, DialogResult.OK),
                (DialogButtons.OKCancel, true, DialogResult.Cancel),
                (DialogButtons.YesNo, false, DialogResult.Yes),
                (DialogButtons.YesNo, true, DialogResult.No),
                (DialogButtons.Continue, false, DialogResult.Ok),
            };
            Host.Run(host =>
            {
                foreach (var (buttons, second, expected) in cases)
                {
                    var run = Task.Run(() => Dialog.ShowDialog(host, "?", buttons));
                    // Waits until the dialog's message box is on top before any key is pressed.
                    Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as GuiLib.MessageBox);
                    Ui.Sync();
                    if (second)
                        Ui.Press(Ui.Down);
                    Ui.Press(Ui.Enter, wait: false);
                    Assert.True(run.Wait(10000));
                    Assert.Equal(expected, run.Result);
                    // The host must be on top again before the next dialog opens.
                    Host.Shown(host);
                }
            });
        }
    }
}
