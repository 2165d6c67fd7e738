/*
 * A single-thread event queue. Push appends an event under a lock from any thread and signals a
 * wait handle. The thread started by Exec wakes, drains the whole queue as one batch and
 * dispatches each event outside the lock. Key events go to Focusable unless the keyboard is
 * inhibited, scanner and scale events go to their listeners, and Action events run their delegate
 * on the loop thread. Only the last scale event of a batch is kept, and it runs after the others.
 * A Quit event ends the thread, and Exec blocks until then.
 */
using static Intermec.Printer.UI.Keypad;
using System;
using System.Collections.Generic;
using System.Threading;
using BSScaleLib;

namespace GuiLib {
	/// <summary>
	/// Wraps a delegate so Push can queue it as an Action event that runs on the loop thread.
	/// </summary>
	public class ActionEventArgs : EventArgs {
		public Action Action;

		public ActionEventArgs(Action action) {
			this.Action = action;
		}
	}

	public class EventLoop {
		public enum EventType {
			Scale,
			Scanner,
			KeyDown,
			KeyUp,
			MouseDown,
			MouseUp,
			Quit,
			Action
		}

		class Item {
			public System.Object Sender;
			public EventArgs Args;
			public EventLoop.EventType EventType;

			public Item() {
			}
		}

		/// <summary>
		/// Guards the queue and the inhibit flags; dispatching happens without holding it.
		/// </summary>
		private readonly object m_lockObj = new object();
		private readonly Queue<Item> m_eventQueue = new Queue<Item>();
		/// <summary>
		/// Auto-reset, so several Push calls before the thread wakes leave one signal; no item is
		/// lost because each wake drains the whole queue.
		/// </summary>
		private readonly AutoResetEvent m_waitHandle = new AutoResetEvent(false);

		private bool m_inhibitMouse = false;
		private bool m_inhibitKeyboard = false;
		private Thread m_thread;

		public EventLoop() {
		}

		public IFocusable Focusable {
			get;
			set;
		}

		public IScannerListener ScannerListener {
			get;
			set;
		}

		public IScaleListener ScaleListener {
			get;
			set;
		}

		public bool InhibitKeyboard {
			get {
				lock (m_lockObj) {
					return m_inhibitKeyboard;
				}
			}
			set {
				lock (m_lockObj) {
					m_inhibitKeyboard = value;
				}
			}
		}

		public bool InhibitMouse {
			get {
				lock (m_lockObj) {
					return m_inhibitMouse;
				}
			}
			set {
				lock (m_lockObj) {
					m_inhibitMouse = value;
				}
			}
		}

		private void ThreadProc() {
			while (true) {
				m_waitHandle.WaitOne();

				List<Item> items;

				lock (m_lockObj) {
					items = new List<Item>(m_eventQueue.Count);
					Item lastScaleEvent = null;

					while (m_eventQueue.Count > 0) {
						Item item = m_eventQueue.Dequeue();
						if (item.EventType == EventType.Scale) {
							lastScaleEvent = item;
						} else {
							items.Add(item);
						}
					}

					// Only process last scale event.
					if (lastScaleEvent != null) {
						items.Add(lastScaleEvent);
					}
				}

				foreach (Item item in items) {
					// An exception from one handler is logged and the batch continues with the
					// next item.
					try {

						// Quit returns as soon as it is reached, dropping later items in the same
						// batch, including a scale event moved to the end.
						if (item.EventType == EventType.Quit) return;

						ProcessItem(item);

					} catch (Exception e) {
						Log.Print(e);
					}
				}
			}
		}

		private void ProcessItem(Item item) {
			switch (item.EventType) {
				case EventType.KeyDown:
					System.Console.WriteLine(string.Format("{0}:key down {1}", System.Threading.Thread.CurrentThread.Name, InhibitKeyboard));
					// The flag is read at dispatch, not at Push, so setting it also discards keys
					// already queued.
					if (!InhibitKeyboard) {
						if (Focusable != null) {
							Focusable.OnKeyDown((KeyEventArgs)item.Args);
						}
					}
					break;
				case EventType.KeyUp:
					System.Console.WriteLine(string.Format("{0}:key up {1}", System.Threading.Thread.CurrentThread.Name, InhibitKeyboard));
					if (!InhibitKeyboard) {
						if (Focusable != null) {
							Focusable.OnKeyUp((KeyEventArgs)item.Args);
						}
					}
					break;
				case EventType.Action:
					((ActionEventArgs)item.Args).Action.Invoke();
					break;
				case EventType.Scanner:
					if (ScannerListener != null) {
						ScannerListener.OnScannered((ScannerEventArgs)item.Args);
					}
					break;
				case EventType.Scale:
					if (ScaleListener != null) {
						ScaleListener.OnWeightChanged((WeightChangedEventArgs)item.Args);
					}
					break;
			}
		}

		public void Push(System.Object sender, EventArgs args, EventType evtType) {
			var item = new Item { Sender = sender, Args = args, EventType = evtType };

			lock (m_lockObj) {
				m_eventQueue.Enqueue(item);
			}

			m_waitHandle.Set();
		}

		public void Exec() {
			Exec("unnamed loop");
		}

		public void Exec(string loopName) {
			m_thread = new Thread(ThreadProc);
			m_thread.Name = loopName;
			m_thread.Start();
			// Blocks the caller until the loop thread returns after a Quit event.
			m_thread.Join();
		}

		public void Quit() {
			Push(this, EventArgs.Empty, EventType.Quit);
		}

		/// <summary>
		/// Requires Exec to have created the thread first.
		/// </summary>
		public void WaitForQuit() {
			m_thread.Join();
		}
	}
}
