/*
 * Runs a caller's work on its own thread while a modal dialog shows a message and, optionally, a
 * progress bar. ProgressDialog sets the worker's Progress callback, so ReportProgress calls from
 * the work update the label and bar through Application2.InvokeAction. OnLoaded starts the thread,
 * and when the work ends it pushes an ExitDialog action onto the dialog's event loop, which lets
 * ExecDialog in Show return. Show then rethrows the work's exception, if any, or returns its
 * result.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace BusinessSolutions.Intermec.Gui.Forms
{
    /// <summary>
    /// Work run off the display's threads; it reports its progress through ReportProgress.
    /// </summary>
    public class BackgroundWorker
    {
        private readonly Func<BackgroundWorker, object> m_work;

        internal Action<int, string> Progress;

        private BackgroundWorker(Func<BackgroundWorker, object> work)
        {
            m_work = work;
        }

        public static BackgroundWorker Create(Func<BackgroundWorker, object> work)
        {
            return new BackgroundWorker(work);
        }

        public void ReportProgress(int percent, string message)
        {
            // Until a dialog sets Progress, reports are dropped.
            if (Progress != null)
                Progress(percent, message);
        }

        internal object Run()
        {
            return m_work(this);
        }
    }

    /// <summary>
    /// A GuiLib dialog with a message and a progress bar, shown while a worker runs; it closes when
    /// the work is done.
    /// </summary>
    public class ProgressDialog : GuiLib.Dialog
    {
        private readonly BackgroundWorker m_worker;
        private readonly GuiLib.Label m_label = new GuiLib.Label { Text = string.Empty };
        private readonly GuiLib.ProgressBar m_progressBar = new GuiLib.ProgressBar();
        private object m_result;
        private Exception m_error;

        /// <summary>
        /// An indeterminate dialog shows the message only, without the bar.
        /// </summary>
        private ProgressDialog(BackgroundWorker worker, bool indeterminate)
        {
            m_worker = worker;
            int margin = GuiLib.Application2.Theme.Margin;
            // The dialog takes 90% of the canvas width, and the contents leave a margin on each
            // side. For example, canvas 320 and margin 5 give 288 - 10 = 278, and the dialog is
            // 278 + 10 = 288 wide.
            int width = (int)(GuiLib.Application2.Canvas.Width * 0.9) - margin * 2;
            int lineHeight = GuiLib.Application2.MeasureString("X", true).Height;
            m_label.Location = new global::Intermec.Printer.Point(margin, margin);
            m_label.Size = new global::Intermec.Printer.Size(width, lineHeight);
            Controls.Add(m_label);
            // Bottom tracks the lower edge of the contents so far. The 30 pixel bar and its margin
            // are added only when the bar is shown.
            int bottom = margin + lineHeight;
            if (!indeterminate)
            {
                m_progressBar.Location = new global::Intermec.Printer.Point(margin, bottom + margin);
                m_progressBar.Size = new global::Intermec.Printer.Size(width, 30);
                Controls.Add(m_progressBar);
                bottom += margin + 30;
            }
            Size = new global::Intermec.Printer.Size(width + margin * 2, bottom + margin);

            // The callback runs on the worker thread, so the control changes are handed to the
            // display. An indeterminate dialog still sets the bar's value even though the bar is
            // never added.
            m_worker.Progress = (percent, message) => GuiLib.Application2.InvokeAction(() =>
            {
                m_progressBar.Value = percent;
                m_label.Text = message;
            });
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // The loop is read here, before the thread starts.
            GuiLib.EventLoop loop = EventLoop;
            new Thread(() =>
            {
                try
                {
                    m_result = m_worker.Run();
                }
                catch (Exception e)
                {
                    m_error = e;
                }
                finally
                {
                    // Pushing in finally closes the dialog even when the work throws; without it
                    // ExecDialog would not return.
                    loop.Push(this, new GuiLib.ActionEventArgs(GuiLib.Application2.ExitDialog), GuiLib.EventLoop.EventType.Action);
                }
            }) { IsBackground = true, Name = "progress worker" }.Start();
        }

        /// <summary>
        /// Runs the worker while the dialog is shown and returns what the work returned; an
        /// exception from the work is thrown here.
        /// </summary>
        public static object Show(ICanvasProvider owner, BackgroundWorker worker, bool indeterminate)
        {
            Form.ShownCount++;
            using (var dialog = new ProgressDialog(worker, indeterminate))
            {
                GuiLib.Application2.ExecDialog(dialog);
                if (dialog.m_error != null)
                    ExceptionDispatchInfo.Capture(dialog.m_error).Throw();
                return dialog.m_result;
            }
        }
    }
}
