/*
 * Runs one UI thread that owns the canvas, the keypad and a 10 ms tick timer, and lets other
 * threads run work on it by queuing actions that each tick drains. Forms and dialogs sit on two
 * stacks: showing one hides the previous top of its stack, gives it its own event loop and blocks
 * in that loop until it quits. Keypad, scanner and scale events are pushed into whichever loop is
 * current. A background thread polls USB and serial port names and rebuilds scanner or scale
 * controls on the thread pool when they change. Start must run before PostAction, InvokeAction or
 * Stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intermec.Printer;
using Intermec.Printer.UI;
using System.Threading;
using Intermec.Printer.Communication;
using BSScaleLib;

namespace GuiLib
{
    public static class Application2
    {
        /// <summary>
        /// Loop of the form or dialog shown last; it is set to null while one closes and then to
        /// the loop of whatever becomes current.
        /// </summary>
        public static EventLoop EventLoop { get; private set; }

        /// <summary>
        /// Canvas layer numbers; ThreadProc puts its background rectangle at INVISIBLE_LAYER + 1,
        /// just above layer 0.
        /// </summary>
        public static int VISIBLE_BASE_LAYER = 500;
        public static int INVISIBLE_LAYER = 0;
        public static int DIALOG_LAYER = 10000;

        /// <summary>
        /// Guards mS_actions between threads that post actions and the tick handler that drains
        /// them.
        /// </summary>
        private static readonly Object mS_syncObject = new Object();
        /// <summary>
        /// ExitDialog returns to the top dialog while any remain and only then to the top form.
        /// </summary>
        private static readonly Stack<StackItem> mS_forms = new Stack<StackItem>();
        private static readonly Stack<StackItem> mS_dialogs = new Stack<StackItem>();

        private static Canvas mS_canvas = null;
        private static Canvas.Timer mS_tickTimer = null;
        private static Keypad mS_keypad = null;
        /// <summary>
        /// Set by ThreadProc once canvas, timer and keypad exist, which is what lets Start return.
        /// </summary>
        private static AutoResetEvent mS_startEvent = new AutoResetEvent(false);
        /// <summary>
        /// Created and cleared by ThreadProc, so it exists only while the UI thread runs.
        /// </summary>
        private static Queue<InvokeItem> mS_actions = null;
        private static Thread mS_thread = null;
        /// <summary>
        /// Target for keypad, scanner and scale events; while it is null those events are dropped.
        /// </summary>
        private static StackItem mS_currentStackItem = null;
        private static List<ScannerControl> mS_scannerControls = new List<ScannerControl>();
        private static List<BSScaleLib.ScaleControl> mS_scaleControls = new List<BSScaleLib.ScaleControl>();
        /// <summary>
        /// Polled by PortsMonitorThread; ThreadProc sets it after the canvas stops running.
        /// </summary>
        private static bool mS_usbHostChangedThreadExit = false;

        private static Theme mS_theme = new Theme();
        private static string mS_scaleId;
        /// <summary>
        /// Keyed by FactorItem, whose value equality lets a freshly built key find an earlier
        /// entry.
        /// </summary>
        private static Dictionary<FactorItem, int> mS_spaceFactors = new Dictionary<FactorItem, int>();

        
        /// <summary>
        /// The setter only schedules RestartScale on the thread pool, so the new id takes effect
        /// after the setter returns; RestartScale's lock keeps overlapping restarts from
        /// interleaving.
        /// </summary>
        public static string ScaleId
        {
            get { return mS_scaleId; }
            set
            {
                mS_scaleId = value;
                ThreadPool.QueueUserWorkItem(obj => RestartScale());
            }
        }

        /// <summary>
        /// False leaves scanners and scales to the caller: no port is opened here.
        /// </summary>
        public static bool MonitorPorts { get; set; } = true;

        /// <summary>
        /// Case-insensitive substring test on the product name; Start uses it to set the theme font
        /// size to 14.
        /// </summary>
        public static bool IsPMSeries
        {
            get { return PrinterInfo.ProductName.ToLower().Contains("pm"); }
        }

        public static Theme Theme
        {
            get { return mS_theme; }
        }

        #region Bug measure string
        /// <summary>
        /// Returns the widest line and the summed line heights. Each width is reduced by a per-font
        /// space factor: twice the width of "W" minus the width of "WW" leaves the extra width one
        /// measured string carries beyond its glyphs.
        /// </summary>
        public static Size MeasureString(string str, int fontSize, string fontName, bool includePadding)
        {
            FactorItem fi = new FactorItem() { FontName = fontName, FontSize = fontSize };
            int spaceFactor;
            if (!mS_spaceFactors.ContainsKey(fi))
            {
                using (Canvas.Text textSpace = new Canvas.Text(0, 0, string.Empty))
                {
                    textSpace.FontName = fontName;
                    textSpace.Height = fontSize;
                    textSpace.Data = "W";
                    Size size1 = textSpace.Size;

                    textSpace.Data = "WW";
                    Size size2 = textSpace.Size;

                    // Example: "W" measuring 20 and "WW" measuring 36 gives 40 - 36 = 4, so every
                    // line width below is reduced by 4.
                    spaceFactor = (size1.Width * 2 - size2.Width);
                    mS_spaceFactors.Add(fi, spaceFactor);
                }
            }
            else
            {
                spaceFactor = mS_spaceFactors[fi];
            }

            // Removing carriage returns makes CRLF and LF text split into the same lines; an empty
            // string still yields one empty line, so Max and Sum have an element.
            string[] lines = str.Replace("\r", string.Empty).Split('\n');
            Size[] sizes = new Size[lines.Length];
            using (Canvas.Text text = new Canvas.Text(0, 0, string.Empty))
            {
                text.FontName = fontName;
                text.Height = fontSize;

                for (int i = 0; i < lines.Length; i++)
                {
                    text.Data = lines[i];
                    Size size = text.Size;
                    size.Width -= spaceFactor;
                    // Padding is added on both sides, hence twice Theme.Padding.
                    if (includePadding)
                        size.Width += Theme.Padding * 2;
                    sizes[i] = size;
                }
            }
            // Example: lines of 50x16 and 80x16 give 80 wide and 32 high.
            return new Size(sizes.Max(x => x.Width), sizes.Sum(x => x.Height));
        }

        /// <summary>
        /// Uses the theme's current font name and size.
        /// </summary>
        public static Size MeasureString(string str, bool includePadding)
        {
            return MeasureString(str, Theme.FontSize, Theme.FontName, includePadding);
        }
        #endregion

        /// <summary>
        /// Application thread body.
        /// </summary>
        private static void ThreadProc()
        {
            // Started before the canvas exists; it returns at once when MonitorPorts is false.
            Thread portMonitorThread = new Thread(PortsMonitorThread);
            portMonitorThread.Start();

            // The queue must exist before the timer starts, because the tick handler dequeues from
            // it.
            mS_actions = new Queue<InvokeItem>();
            mS_canvas = new Canvas();

            mS_tickTimer = new Canvas.Timer() { Interval = 10, Enabled = true };
            mS_tickTimer.Tick += OnTickTimer_Tick;
            mS_tickTimer.Start();

            mS_keypad = new Keypad();
            mS_keypad.KeyDown += OnKeypad_KeyDown;
            mS_keypad.KeyUp += OnKeypad_KeyUp;
            // Signalled only after the keypad handlers are attached, so once Start returns,
            // posting actions and receiving keys both work.
            mS_startEvent.Set();

            using (Canvas.Rectangle rect = new Canvas.Rectangle(0, 0, mS_canvas.Width, mS_canvas.Height)
            {
                Color = Theme.Background
            })
            {
                // A full-size rectangle in the theme background colour, placed on the lowest
                // visible layer used here.
                rect.Layer = INVISIBLE_LAYER + 1;
                mS_canvas.AddObject(rect);

                // Blocks until canvas Exit runs on this thread; everything after this is shutdown.
                mS_canvas.Run();

                Log.Print("Exiting");
                // The monitor is stopped and joined first so it schedules no further restarts
                // while the controls are disposed.
                mS_usbHostChangedThreadExit = true;
                portMonitorThread.Join();

                Log.Print("Close scanners");
                // Takes the same lock as RestartScanner, so disposal never interleaves with a
                // rebuild running on the thread pool.
                lock (mS_restartScannerLockObject)
                {
                    foreach (ScannerControl ctl in mS_scannerControls)
                    {
                        try
                        {
                            ctl.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Log.Print(ex);
                        }
                    }
                    mS_scannerControls.Clear();
                }
                Log.Print("Close scanners ok");

                Log.Print("Close scales");
                // Same lock as RestartScale, for the same reason.
                lock (mS_restartScaleLockObject)
                {
                    foreach (BSScaleLib.ScaleControl ctl in mS_scaleControls)
                    {
                        try
                        {
                            ctl.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Log.Print(ex);
                        }
                    }
                    mS_scaleControls.Clear();
                }
                Log.Print("Close ok");
            }

            // The keypad is unhooked and disposed only after the canvas loop has ended and no more
            // key events are wanted.
            mS_keypad.KeyDown -= OnKeypad_KeyDown;
            mS_keypad.KeyUp -= OnKeypad_KeyUp;
            mS_keypad.Dispose();

            mS_tickTimer.Tick -= OnTickTimer_Tick;
            mS_tickTimer.Stop();
            mS_tickTimer.Dispose();
            mS_tickTimer = null;

            mS_canvas.Dispose();
            mS_canvas = null;

            // Actions still queued at this point are dropped without being run.
            mS_actions.Clear();
            mS_actions = null;
        }

        /// <summary>
        /// Keeps a snapshot of port names and compares it every 200 ms; the comparison is
        /// order-sensitive. A USB change restarts scanners and a serial change restarts scales,
        /// both on the thread pool so polling continues. Ports already present at start cause no
        /// restart here.
        /// </summary>
        static void PortsMonitorThread()
        {
            if (!MonitorPorts)
                return;
            string[] usbPorts = USBHost.GetPortNames();
            string[] serialPorts = SerialPort.GetPortNames();
            while (!mS_usbHostChangedThreadExit)
            {
                System.Threading.Thread.Sleep(200);
                string[] newUsbPorts = USBHost.GetPortNames();
                if (!Enumerable.SequenceEqual(usbPorts, newUsbPorts))
                {
                    usbPorts = newUsbPorts;
                    ThreadPool.QueueUserWorkItem(obj => RestartScanner());
                    
                }
                string[] newSerialPorts = SerialPort.GetPortNames();
                if (!Enumerable.SequenceEqual(serialPorts, newSerialPorts))
                {
                    serialPorts = newSerialPorts;
                    ThreadPool.QueueUserWorkItem(obj => RestartScale());
                }
            }
        }

        /// <summary>
        /// Serialises RestartScanner calls with each other and with scanner disposal in ThreadProc.
        /// </summary>
        static object mS_restartScannerLockObject = new object();
        /// <summary>
        /// Disposes every scanner control, then opens one per current USB host port. A port whose
        /// constructor throws is logged and skipped, so the list holds only controls that opened.
        /// </summary>
        public static void RestartScanner()
        {
            lock (mS_restartScannerLockObject)
            {
                Log.Print("Application.RestartScanner begin");
                foreach (ScannerControl ctl in mS_scannerControls)
                {
                    try
                    {
                        ctl.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Print(ex);
                    }
                }
                mS_scannerControls.Clear();

                string[] ports = USBHost.GetPortNames();
                foreach (var port in ports)
                {
                    try
                    {
                        ScannerControl scannerControl = new ScannerControl(port);
                        scannerControl.Scanned += ScannerControl_Scanned;
                        mS_scannerControls.Add(scannerControl);
                    }
                    catch (Exception ex)
                    {
                        Log.Print(ex);
                    }
                }
                Log.Print("Application.RestartScanner end");
            }
        }


        /// <summary>
        /// Serialises RestartScale calls with each other and with scale disposal in ThreadProc.
        /// </summary>
        static object mS_restartScaleLockObject = new object();
        /// <summary>
        /// Unhooks and disposes every scale control, then builds new ones for mS_scaleId. Failures
        /// are logged per control and skipped, as in RestartScanner.
        /// </summary>
        public static void RestartScale()
        {
            lock (mS_restartScaleLockObject)
            {
                Log.Print("Application.RestartScale begin");
                foreach (BSScaleLib.ScaleControl ctl in mS_scaleControls)
                {
                    try
                    {
                        // Unhooking before Dispose stops a disposed control from raising weight
                        // events into the current loop.
                        ctl.WeightChanged -= OnScaleControl_WeightChanged;
                        ctl.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Print(ex);
                    }


                }
                mS_scaleControls.Clear();

                // For this one fixed identifier a single control is created with an empty port
                // name; any other id gets one control per serial port.
                if (mS_scaleId == "b24f5945-4511-485a-b853-e722d38f1252")
                {
                    try
                    {
                        BSScaleLib.ScaleControl ctl = new BSScaleLib.ScaleControl(mS_scaleId, string.Empty);

                        ctl.WeightChanged += OnScaleControl_WeightChanged;

                        mS_scaleControls.Add(ctl);
                    }
                    catch (Exception ex)
                    {
                        Log.Print(ex);
                    }
                }
                else
                {
                    string[] ports = SerialPort.GetPortNames();

                    foreach (var port in ports)
                    {
                        try
                        {
                            BSScaleLib.ScaleControl scaleCtl = new BSScaleLib.ScaleControl(mS_scaleId, port);

                            scaleCtl.WeightChanged += OnScaleControl_WeightChanged;

                            mS_scaleControls.Add(scaleCtl);
                        }
                        catch (Exception ex)
                        {
                            Log.Print(ex);
                        }
                        
                    }
                }
                Log.Print("Application.RestartScale end");
            }
        }

        /// <summary>
        /// Neither this handler nor the scanner one touches the form; each pushes the event into
        /// the current loop, and with nothing shown the event is dropped.
        /// </summary>
        private static void OnScaleControl_WeightChanged(object sender, BSScaleLib.WeightChangedEventArgs e)
        {
            if (mS_currentStackItem != null)
            {
                mS_currentStackItem.Loop.Push(sender, e, EventLoop.EventType.Scale);
            }
        }

        private static void ScannerControl_Scanned(object sender, ScannerEventArgs e)
        {
            if (mS_currentStackItem != null)
            {
                mS_currentStackItem.Loop.Push(sender, e, EventLoop.EventType.Scanner);
            }
        }


        /// <summary>
        /// True when the caller is not the UI thread; throws if Start has not run yet.
        /// </summary>
        private static bool PostRequered()
        {
            if (mS_thread == null)
                throw new InvalidOperationException("Start must be called before call PostRequered");

            int currentThreadId = Thread.CurrentThread.ManagedThreadId;
            return (currentThreadId != mS_thread.ManagedThreadId);
        }

        /// <summary>
        /// Keypad's keydown event handler.
        /// </summary>
        private static void OnKeypad_KeyDown(object sender, Keypad.KeyEventArgs e)
        {
            // A fresh args object carrying only the key character is pushed instead of the
            // keypad's own instance.
            Keypad.KeyEventArgs args = new Keypad.KeyEventArgs()
            {
                KeyChar = e.KeyChar
            };

            if (mS_currentStackItem != null)
            {
                mS_currentStackItem.Loop.Push(sender, args, EventLoop.EventType.KeyDown);
            }
        }

        /// <summary>
        /// Keypad's keyup event handler.
        /// </summary>
        private static void OnKeypad_KeyUp(object sender, Keypad.KeyEventArgs e)
        {
            Keypad.KeyEventArgs args = new Keypad.KeyEventArgs()
            {
                KeyChar = e.KeyChar
            };

            if (mS_currentStackItem != null)
            {
                mS_currentStackItem.Loop.Push(sender, args, EventLoop.EventType.KeyUp);
            }
        }

        /// <summary>
        /// Throws on a second call while running. Printer info and scale enumeration are set up
        /// before the UI thread starts, and the call blocks until ThreadProc signals that canvas,
        /// timer and keypad exist.
        /// </summary>
        public static void Start()
        {
            if (mS_thread != null)
                throw new InvalidOperationException("Application2 already started");

            PrinterInfo.Init();
            ScaleEnumerator.Enumerate();
            if (IsPMSeries)
            {
                mS_theme.FontSize = 14;
            }

            mS_thread = new Thread(ThreadProc);
            mS_thread.Start();

            mS_startEvent.WaitOne();
        }

        public static void Stop()
        {
            if (mS_thread == null)
                throw new InvalidOperationException("Start must be called before call Stop");

            // Exit is posted so the canvas leaves Run on its own thread. Joining then waits for
            // ThreadProc to finish its cleanup. After Exit the canvas is already gone.
            if (mS_canvas != null)
                PostAction(mS_canvas.Exit);
            mS_thread.Join();
            // Clearing the thread lets Start pass its already-started check again.
            mS_thread = null;
        }

        /// <summary>
        /// Runs on the UI thread through the action queue. Dialogs are quit first, then forms, each
        /// one waited for before the next is popped, and only then is the canvas told to exit,
        /// which ends Run in ThreadProc.
        /// </summary>
        public static void Exit()
        {
            PostAction(() =>
            {
                while (mS_dialogs.Count > 0)
                {
                    StackItem item = mS_dialogs.Pop();
                    item.Loop.Quit();
                    item.Loop.WaitForQuit();
                }

                while (mS_forms.Count > 0)
                {
                    StackItem item = mS_forms.Pop();
                    item.Loop.Quit();
                    item.Loop.WaitForQuit();
                }

                mS_canvas.Exit();
            });
        }

        /// <summary>
        /// Application tick timer's handler.
        /// </summary>
        private static void OnTickTimer_Tick(object sender, Canvas.TimerEventArgs e)
        {
            // Actions are moved to a local list under the lock and run outside it, so an action
            // that posts another does not block on mS_syncObject; the new one runs on a later
            // tick.
            List<InvokeItem> invokeItems = new List<InvokeItem>();
            lock (mS_syncObject)
            {
                while (mS_actions.Count > 0)
                    invokeItems.Add(mS_actions.Dequeue());
            }

            foreach (InvokeItem item in invokeItems)
            {
                try
                {
                    item.Action();
                }
                catch (Exception ex)
                {
                    Log.Print(ex);
                }
                finally
                {
                    item.IsFinished = true;
                    item.WaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Returns at once; the returned item can be waited on until the tick handler has run the
        /// action.
        /// </summary>
        public static InvokeItem PostAction(Action action)
        {
            if (mS_thread == null)
                throw new InvalidOperationException("Start must be called before call PostAction");

            return QueueAction(action);
        }

        /// <summary>
        /// Synchronous: from another thread it posts the action and waits, while on the UI thread
        /// it runs the action directly, because that thread would otherwise wait on a tick only it
        /// can process.
        /// </summary>
        public static void InvokeAction(Action action)
        {
            InternalInvoke(action);
        }

        private static void InternalInvoke(Action action)
        {
            if (PostRequered())
            {
                var ret = PostAction(action);
                ret.WaitForFinished();
            }
            else
            {
                action();
            }
        }

        private static InvokeItem QueueAction(Action action)
        {
            lock (mS_syncObject)
            {
                InvokeItem ret = new InvokeItem(action);
                mS_actions.Enqueue(ret);
                return ret;
            }
        }

        // Not thread-safe
        public class InvokeItem
        {
            public readonly Action Action;
            public readonly AutoResetEvent WaitHandle = new AutoResetEvent(false);
            public InvokeItem(Action action)
            {
                Action = action;
            }

            public bool IsFinished { get; internal set; }

            /// <summary>
            /// Returns without waiting when the action already ran; otherwise it blocks until the
            /// tick handler sets the handle.
            /// </summary>
            public void WaitForFinished()
            {
                if (IsFinished)
                    return;

                WaitHandle.WaitOne();
            }
        }

        /// <summary>
        /// Null before ThreadProc creates the canvas and after shutdown disposes it.
        /// </summary>
        public static Canvas Canvas
        {
            get { return mS_canvas; }
        }

        /// <summary>
        /// Blocks until the form's loop quits.
        /// </summary>
        public static void Exec(Form form)
        {
            ExecForm(form);
        }

        /// <summary>
        /// Blocks until the dialog's loop quits.
        /// </summary>
        public static void Exec(Dialog dialog)
        {
            ExecDialog(dialog);
        }

        /// <summary>
        /// Holds either a form or a dialog, never both as used here, together with the loop that
        /// serves it.
        /// </summary>
        private class StackItem
        {
            public Form Form;
            public Dialog Dialog;
            public EventLoop Loop;
        }

        /// <summary>
        /// Value equality on font name and size makes it usable as a dictionary key for the
        /// space-factor cache.
        /// </summary>
        private class FactorItem
        {
            public string FontName;
            public int FontSize;

            public override bool Equals(object obj)
            {
                return ((FactorItem)obj).FontName == FontName && ((FactorItem)obj).FontSize == FontSize;
            }

            public override int GetHashCode()
            {
                return (FontName == null ? 0 : FontName.GetHashCode()) ^ FontSize;
            }
        }

        /// <summary>
        /// Hides the previous top form, makes this form current and blocks in its loop. OnLoaded is
        /// queued as the loop's first event, so it runs inside the new loop. Once Exec returns, the
        /// form's loop reference is cleared.
        /// </summary>
        public static void ExecForm(Form form)
        {
            StackItem old = mS_forms.Count == 0 ? null : mS_forms.Peek();
            if (old != null)
            {
                old.Form.Visible = false;
            }
            StackItem item = new StackItem();
            item.Form = form;
            item.Loop = new EventLoop()
            {
                Focusable = form,
                ScannerListener = form as IScannerListener,
                ScaleListener = form as IScaleListener
            };
            
            form.EventLoop = item.Loop;
            mS_forms.Push(item);
            mS_currentStackItem = item;
            item.Form.Visible = true;
            EventLoop = item.Loop;
            item.Loop.Push(item.Loop, new ActionEventArgs(form.OnLoaded), EventLoop.EventType.Action);
            item.Loop.Exec(form.GetType().ToString());
            form.EventLoop = null;
        }

        /// <summary>
        /// Pops and quits the top form's loop, which lets its ExecForm call return, then shows the
        /// form beneath and makes it current, or leaves no current item when the stack is empty.
        /// </summary>
        public static void ExitForm()
        {
            StackItem item = mS_forms.Pop();
            if (item != null)
            {
                item.Loop.Quit();
                item.Form.Visible = false;
                EventLoop = null;
            }
            mS_currentStackItem = mS_forms.Count == 0 ? null : mS_forms.Peek();
            if (mS_currentStackItem != null)
            {
                EventLoop = mS_currentStackItem.Loop;
                mS_currentStackItem.Form.Visible = true;
            }
        }

        /// <summary>
        /// Works like ExecForm but on the dialog stack; only the previous dialog is hidden, not the
        /// form beneath.
        /// </summary>
        public static void ExecDialog(Dialog dlg)
        {
            StackItem old = mS_dialogs.Count == 0 ? null : mS_dialogs.Peek();
            if (old != null)
            {
                old.Dialog.Visible = false;
            }

            StackItem item = new StackItem();
            item.Dialog = dlg;
            item.Loop = new EventLoop()
            {
                Focusable = dlg,
                ScannerListener = dlg as IScannerListener,
                ScaleListener = dlg as IScaleListener
            };
            dlg.EventLoop = item.Loop;
            mS_dialogs.Push(item);
            mS_currentStackItem = item;
            EventLoop = item.Loop;
            item.Dialog.Visible = true;
            item.Loop.Push(item.Loop, new ActionEventArgs(dlg.OnLoaded), EventLoop.EventType.Action);
            item.Loop.Exec(dlg.GetType().ToString());
            dlg.EventLoop = null;
        }

        /// <summary>
        /// After popping, the next dialog becomes current if one remains; otherwise the top form is
        /// restored and shown.
        /// </summary>
        public static void ExitDialog()
        {
            StackItem item = mS_dialogs.Pop();
            if (item != null)
            {
                item.Loop.Quit();
                item.Dialog.Visible = false;
                EventLoop = null;
            }
            if (mS_dialogs.Count > 0)
            {
                mS_currentStackItem = mS_dialogs.Peek();
                EventLoop = mS_currentStackItem.Loop;
                mS_currentStackItem.Dialog.Visible = true;
            }
            else
            {
                mS_currentStackItem = mS_forms.Count == 0 ? null : mS_forms.Peek();
                if (mS_currentStackItem != null)
                {
                    EventLoop = mS_currentStackItem.Loop;
                    mS_currentStackItem.Form.Visible = true;
                }
            }
        }
    }
}
