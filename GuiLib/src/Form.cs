/*
 * A full-screen window control made of a background rectangle and a header line at y=32 with a
 * caption above it. When Application2.IsPMSeries is true, it also shows an "X" close button that
 * exits the form. The form passes keys first to the focused child and moves focus on codes 15 and
 * 16 among children with a non-negative TabIndex. It then hands the key to ProcessKeyDown or
 * ProcessKeyUp for subclasses. Shapes are created on the invisible layer inside
 * Application2.InvokeAction, placed on VISIBLE_BASE_LAYER when shown, and removed and disposed on
 * Dispose.
 */
using Intermec.Printer;
using static Intermec.Printer.UI.Canvas;
using static Intermec.Printer.UI.Keypad;
using Intermec.Printer.Status;
using System;
using System.Linq;

namespace GuiLib {
	public class Form : Control, IFocusable {
		public Form() {
			Application2.InvokeAction(delegate
			{
				m_formRect = new Rectangle(0, 0, Application2.Canvas.Width, Application2.Canvas.Height);
				m_formRect.Color = Application2.Theme.Background;
				m_formRect.Layer = Application2.INVISIBLE_LAYER;

				m_headerLine = new Line(0, 32, Application2.Canvas.Width, 32);
				m_headerLine.Color = Application2.Theme.Foreground;
				m_headerLine.Layer = Application2.INVISIBLE_LAYER;

				m_caption = new Text(Application2.Theme.Margin, 1, string.Empty);
				m_caption.Size = new Intermec.Printer.Size(Application2.Canvas.Width - Application2.Theme.Margin * 2, 30);
				m_caption.Color = Application2.Theme.Foreground;
				m_caption.Height = Application2.Theme.FontSize;
				m_caption.FontName = Application2.Theme.FontName;
				m_caption.Layer = Application2.INVISIBLE_LAYER;

				if (Application2.IsPMSeries) {
					m_closeButton = new Button();
					// TabIndex -1 keeps the close button out of key focus cycling, because the
					// focus queries take only TabIndex >= 0; it still responds to Click.
					m_closeButton.TabIndex = -1;
					m_closeButton.Text = "X";
					m_closeButton.FontSize = 16;
					m_closeButton.Size = new Intermec.Printer.Size(24, 24);
					m_closeButton.TextAlignment = Button.ButtonTextAlignment.Center;
					m_closeButton.Click += OnClickCloseButton;
					// With a 24-wide button, an offset of 26 from the right edge leaves a 2-unit
					// gap, and Y 4 keeps it inside the 32-high header.
					m_closeButton.Location = new Intermec.Printer.Point(m_formRect.Size.Width - 26, 4);
					Controls.Add(m_closeButton);
				}
			});
		}

		private void OnClickCloseButton(object sender, EventArgs e) {
			Application2.ExitForm();
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			if (disposing) {
				Application2.InvokeAction(delegate
				{
					Application2.Canvas.RemoveObject(m_formRect);
					m_formRect.Dispose();
					Application2.Canvas.RemoveObject(m_headerLine);
					m_headerLine.Dispose();
					Application2.Canvas.RemoveObject(m_caption);
					m_caption.Dispose();
				});
			}
		}

		public string Caption {
			get {
				return m_caption.Data;
			}
			set {
				ThrowIfDisposed();

				// Unchanged text returns early, so no InvokeAction runs and no PropertyChanged
				// notification is raised.
				if (m_caption.Data == value) {
					return;
				}

				Application2.InvokeAction(delegate
				{
					m_caption.Data = value;
				});

				OnPropertyChanged("Caption");
			}
		}

		protected override void OnVisibleChanged() {
			base.OnVisibleChanged();

			// Unlike Dialog, no GetLayer() offset is added, so the form's shapes sit on
			// VISIBLE_BASE_LAYER itself, below dialog layers.
			int layer = (this.Visible) ? Application2.VISIBLE_BASE_LAYER : Application2.INVISIBLE_LAYER;
			m_caption.Layer = m_headerLine.Layer = m_formRect.Layer = layer;
			if (this.Visible) {
				Application2.Canvas.AddObject(m_formRect);
				Application2.Canvas.AddObject(m_headerLine);
				Application2.Canvas.AddObject(m_caption);
			} else {
				Application2.Canvas.RemoveObject(m_formRect);
				Application2.Canvas.RemoveObject(m_headerLine);
				Application2.Canvas.RemoveObject(m_caption);
			}
		}

		public virtual void OnStatusChanged(StatusEventArgs args) {
		}

		public virtual void OnScanner(string data) {
		}

		public virtual void OnLoaded() {
		}

		protected void SelectNextControl() {
			ThrowIfDisposed();

			// Only children with TabIndex >= 0 take part; a focused child outside this list gives
			// IndexOf -1, so the next pick restarts at the first.
			var collection = (from c in Controls.OfType<IFocusable>() where c.TabIndex >= 0 orderby c.TabIndex ascending select c).ToList();
			if (m_currentFocused != null) {
				int n = collection.IndexOf(m_currentFocused) + 1;

				if (n == collection.Count) {
					n = 0;
				}

				SelectControl(collection[n]);
			} else if (collection.Count > 0) {
				SelectControl(collection[0]);
			}
		}

		protected void SelectPreviousControl() {
			ThrowIfDisposed();

			var collection = (from c in Controls.OfType<IFocusable>() where c.TabIndex >= 0 orderby c.TabIndex ascending select c).ToList();
			if (m_currentFocused != null) {
				int n = collection.IndexOf(m_currentFocused);

				// A focused control that is no longer in the list (-1) wraps to the last as well.
				if (n <= 0) {
					SelectControl(collection[collection.Count - 1]);
				} else {
					SelectControl(collection[n - 1]);
				}
			} else if (collection.Count > 0) {
				SelectControl(collection[0]);
			}
		}

		protected void SelectControl(IFocusable focusable) {
			ThrowIfDisposed();

			if (m_currentFocused != null) {
				m_currentFocused.OnLeaveFocus();
			}

			m_currentFocused = focusable;

			if (m_currentFocused != null) {
				m_currentFocused.OnGotFocus();
			}
		}

		/// <summary>
		/// Unlike Dialog.OnKeyDown, ProcessKeyDown still runs after focus moves on codes 15 and 16,
		/// whenever the focused child did not handle the key; the result is always true.
		/// </summary>
		public bool OnKeyDown(KeyEventArgs e) {
			ThrowIfDisposed();

			if (m_currentFocused != null && m_currentFocused.OnKeyDown(e)) {
				return true;
			}

			if (e.KeyChar == 15) {
				SelectPreviousControl();
			} else if (e.KeyChar == 16) {
				SelectNextControl();
			}

			ProcessKeyDown(e);

			return true;
		}

		/// <summary>
		/// Focus changes on the form itself leave m_currentFocused and its child untouched.
		/// </summary>
		public void OnGotFocus() {
		}

		public void OnLeaveFocus() {
		}

		public int TabIndex {
			get { return 0; }
		}

		public bool OnKeyUp(KeyEventArgs e) {
			ThrowIfDisposed();

			if (m_currentFocused != null && m_currentFocused.OnKeyUp(e)) {
				return true;
			}

			ProcessKeyUp(e);

			return true;
		}

		protected virtual void ProcessKeyDown(KeyEventArgs e) {
		}

		protected virtual void ProcessKeyUp(KeyEventArgs e) {
		}

		/// <summary>
		/// Area below the header line: with the header at y=32 and a 240-high form, Y is 33 and
		/// Height 207, with X 0 and the full width.
		/// </summary>
		protected Rect ClientRect {
			get {
				ThrowIfDisposed();

				Rect rc = new Rect();

				rc.X = 0;
				rc.Y = m_headerLine.Point.Y + 1;
				rc.Width = m_formRect.Size.Width;
				rc.Height = m_formRect.Size.Height - rc.Y;

				return rc;
			}
		}

		private Rectangle m_formRect;
		private Line m_headerLine;
		private Text m_caption;
		/// <summary>
		/// Changed only through SelectControl.
		/// </summary>
		private IFocusable m_currentFocused;
		/// <summary>
		/// Null unless Application2.IsPMSeries was true at construction.
		/// </summary>
		private Button m_closeButton;
	}
}
