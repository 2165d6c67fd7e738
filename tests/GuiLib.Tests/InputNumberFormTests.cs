using System.Threading;
using System.Threading.Tasks;
using GuiLib;
using Xunit;
using static Intermec.Printer.UI.Keypad;

namespace GuiLib.Tests
{
    [Collection("GuiLib")]
    public class InputNumberFormTests
    {
        /// <summary>
        /// Hands a key to the running form's loop, as the keypad does, and waits until what it set off has run; not for a
        /// key that closes the form, whose loop ends before the wait has its turn.
        /// </summary>
        private static void Press(int key, bool wait = true)
        {
            var loop = Application2.EventLoop;
            var done = new ManualResetEvent(false);
            loop.Push(null, new KeyEventArgs { KeyChar = key }, EventLoop.EventType.KeyDown);
            if (!wait)
                return;
            // a button pressed by the key queues its click behind this, so the wait is queued once more
            loop.Push(null, new ActionEventArgs(() =>
                loop.Push(null, new ActionEventArgs(() => done.Set()), EventLoop.EventType.Action)), EventLoop.EventType.Action);
            Assert.True(done.WaitOne(10000));
        }

        private static void Press(Keys key)
        {
            Press((int)key);
        }

        [Fact]
        public void KeypadAndButtons_EnterANegativeNumberWithinRangeAndDecimals()
        {
            var form = new InputNumberForm(0, 2, -10, 100);
            var run = Task.Run(() => Application2.Exec(form));
            SpinWait.SpinUntil(() => Application2.EventLoop != null && Application2.EventLoop == form.EventLoop, 10000);

            Press(16);                                   // focus the button grid
            for (var i = 0; i < 4; i++)
                Press(Keys.Right);                       // 7, 8, 9, C
            Press('\n');                                 // C takes the default "0" away
            Press('=');                                  // minus
            Press('5');
            Press('9');                                  // -59 is below the minimum
            Press(Keys.Down);
            Press(Keys.Down);                            // the "." button
            Press('\n');
            Press('2');
            Press('5');
            Press('7');                                  // a third decimal
            Press(Keys.Down);                            // Ok
            Press('\n', wait: false);

            Assert.True(run.Wait(10000));
            Assert.Equal(InputNumberForm.OK, form.Result);
            Assert.Equal(-5.25m, form.Value);
        }

        [Fact]
        public void KeypadAndButtons_TypeTowardsAMinimumAndOkOnlyWithinRange()
        {
            var form = new InputNumberForm(0, 0, 10, 100);
            var run = Task.Run(() => Application2.Exec(form));
            SpinWait.SpinUntil(() => Application2.EventLoop != null && Application2.EventLoop == form.EventLoop, 10000);

            Press(16);                                   // focus the button grid
            for (var i = 0; i < 4; i++)
                Press(Keys.Right);                       // 7, 8, 9, C
            Press('\n');                                 // C takes the default "0" away
            Press('1');                                  // below the minimum, on the way to 12
            for (var i = 0; i < 3; i++)
                Press(Keys.Down);                        // -, ., Ok
            Press('\n');                                 // 1 is out of range: the form stays
            Assert.False(run.IsCompleted);
            Press('2');
            Press('\n', wait: false);

            Assert.True(run.Wait(10000));
            Assert.Equal(InputNumberForm.OK, form.Result);
            Assert.Equal(12m, form.Value);
        }
    }
}
