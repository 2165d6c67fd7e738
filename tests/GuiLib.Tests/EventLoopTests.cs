using System;
using System.Collections.Generic;
using BSScaleLib;
using GuiLib;
using Xunit;

namespace GuiLib.Tests
{
    public class EventLoopTests
    {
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
    }
}
