using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;

namespace BusinessSolutions.Intermec.Gui
{
    /// <summary>
    /// A form's event loop as other threads and the form itself reach it: it hands work on to the
    /// GuiLib loop the form runs on. Work called on the loop's own thread runs at once unless it is
    /// deferred (queued behind the event being handled).
    /// </summary>
    public class EventLoop
    {
        private readonly Form m_form;

        internal EventLoop(Form form)
        {
            m_form = form;
        }

        public void InvokeAsync(Action action, bool deferred = false)
        {
            if (deferred || !m_form.OnLoopThread)
            {
                if (Post(action))
                    return;
            }
            action();
        }

        public void InvokeSync(Action action)
        {
            InvokeForResult<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Runs the function on the loop and waits for it (while the form is closing, on this thread); an exception it
        /// throws is thrown here.
        /// </summary>
        public T InvokeForResult<T>(Func<T> func)
        {
            if (m_form.OnLoopThread || m_form.Closing)
                return func();

            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                bool posted = Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                if (!posted)
                    return func();
                done.WaitOne();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>
        /// A message that finds the form not yet loaded (or its loop gone) is dropped.
        /// </summary>
        public void QueueMessage(IEvent msg, bool deferred)
        {
            InvokeAsync(() =>
            {
                if (m_form.OnLoopThread)
                    m_form.DispatchEvent(msg);
            }, deferred);
        }

        /// <summary>
        /// False when the form runs no loop (not shown, or closed).
        /// </summary>
        private bool Post(Action action)
        {
            GuiLib.EventLoop loop = ((GuiLib.Control)m_form).EventLoop;
            if (loop == null)
                return false;
            loop.Push(m_form, new GuiLib.ActionEventArgs(action), GuiLib.EventLoop.EventType.Action);
            return true;
        }
    }
}
