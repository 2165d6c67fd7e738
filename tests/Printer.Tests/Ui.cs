using System;
using System.Threading;
using GuiLib;
using Xunit;

// The tests share one display and the application's static state: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Printer.Tests
{
    /// <summary>Drives the display as the printer's keypad does.</summary>
    internal static class Ui
    {
        public static T Until<T>(Func<T> get) where T : class
        {
            T value = null;
            Assert.True(SpinWait.SpinUntil(() => (value = get()) != null, 10000));
            return value;
        }

        /// <summary>Waits until the current loop has run what is queued on it now (and what that queues).</summary>
        public static void Sync()
        {
            var loop = Application2.EventLoop;
            var done = new ManualResetEvent(false);
            loop.Push(null, new ActionEventArgs(() =>
                loop.Push(null, new ActionEventArgs(() => done.Set()), EventLoop.EventType.Action)), EventLoop.EventType.Action);
            Assert.True(done.WaitOne(10000));
        }

        /// <summary>Presses and releases a key on the loop on top; waits for it unless the key closes or opens a window.</summary>
        public static void Press(int key, bool wait = true)
        {
            var loop = Application2.EventLoop;
            loop.Push(null, new Intermec.Printer.UI.Keypad.KeyEventArgs { KeyChar = key }, EventLoop.EventType.KeyDown);
            loop.Push(null, new Intermec.Printer.UI.Keypad.KeyEventArgs { KeyChar = key }, EventLoop.EventType.KeyUp);
            if (wait)
                Sync();
        }

        public const int Enter = '\n';
        public const int Back = '\t';
        public const int Down = (int)Intermec.Printer.UI.Keypad.Keys.Down;
        /// <summary>The next field key (Tab), which moves through a list.</summary>
        public const int Next = 16;
    }
}
