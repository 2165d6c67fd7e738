/*
 * Tests GuiLib's EventLoop and Application2: the order in which a queued batch of actions and
 * scale events runs, the handing back of the current loop when a nested dialog exits, and stopping
 * the application thread after it has already ended. The class belongs to the "GuiLib" collection,
 * so the shared fixture has started Application2 and xUnit runs these tests one at a time with the
 * other GuiLib tests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BSScaleLib;
using GuiLib;
using Xunit;

namespace GuiLib.Tests
{
    [Collection("GuiLib")]
    public class EventLoopTests
    {
        /// <summary>
        /// Writes each weight it is told about into the same log as the actions, so one list shows
        /// the order of both.
        /// </summary>
        private class ScaleRecorder : IScaleListener
        {
            public readonly List<string> Log;

            public ScaleRecorder(List<string> log)
            {
                Log = log;
            }

            public void OnWeightChanged(WeightChangedEventArgs e)
            {
                Log.Add("weight " + e.WeightInfo.Weight);
            }
        }

        [Fact]
        public void Exec_RunsABatchInOrderWithOnlyTheNewestWeightLastAndSurvivesAFailingAction()
        {
            var log = new List<string>();
            var loop = new EventLoop { ScaleListener = new ScaleRecorder(log) };
            Action<string> action = name => loop.Push(this, new ActionEventArgs(() => log.Add(name)), EventLoop.EventType.Action);

            action("a");
            loop.Push(this, new WeightChangedEventArgs(new WeightInfo(1m)), EventLoop.EventType.Scale);
            loop.Push(this, new ActionEventArgs(() => { throw new InvalidOperationException(); }), EventLoop.EventType.Action);
            loop.Push(this, new WeightChangedEventArgs(new WeightInfo(2m)), EventLoop.EventType.Scale);
            action("b");
            loop.Push(this, new ActionEventArgs(loop.Quit), EventLoop.EventType.Action);
            loop.Exec();

            Assert.Equal(new[] { "a", "b", "weight 2" }, log);
        }

        /// <summary>
        /// Queues the action on the given loop with no sender.
        /// </summary>
        private static void Run(EventLoop loop, Action action)
        {
            loop.Push(null, new ActionEventArgs(action), EventLoop.EventType.Action);
        }

        [Fact]
        public void ExitDialog_MakesTheLoopOfTheDialogBeneathCurrentAgain()
        {
            using (var lower = new MessageBox("lower", 0))
            using (var upper = new MessageBox("upper", 0))
            {
                // Exec blocks its task until the dialog exits; the spin waits until the lower
                // dialog's loop is the current one.
                var run = Task.Run(() => Application2.Exec(lower));
                Assert.True(SpinWait.SpinUntil(() => Application2.EventLoop != null && Application2.EventLoop == lower.EventLoop, 10000));
                var lowerLoop = lower.EventLoop;
                // Run from inside the lower loop, so the upper dialog's Exec nests within it.
                Run(lowerLoop, () => Application2.Exec(upper));
                Assert.True(SpinWait.SpinUntil(() => Application2.EventLoop != null && Application2.EventLoop == upper.EventLoop, 10000));

                // Exiting the upper dialog clears its EventLoop and makes the lower loop current
                // again, as the next two checks show.
                Run(upper.EventLoop, Application2.ExitDialog);
                Assert.True(SpinWait.SpinUntil(() => upper.EventLoop == null, 10000));
                Assert.Same(lowerLoop, Application2.EventLoop);
                // Exiting the lower dialog lets the task's Exec return.
                Run(lowerLoop, Application2.ExitDialog);
                Assert.True(run.Wait(10000));
            }
        }

        [Fact]
        public void Stop_AfterExitJoinsTheEndedApplicationThread()
        {
            // Exit ends the application thread, and Canvas turning null shows it has ended; Stop
            // must then still return, and Start brings Canvas back so later tests and the
            // fixture's own Stop find a running thread.
            Application2.Exit();
            Assert.True(SpinWait.SpinUntil(() => Application2.Canvas == null, 10000));

            Application2.Stop();
            Application2.Start();
            Assert.NotNull(Application2.Canvas);
        }
    }
}
