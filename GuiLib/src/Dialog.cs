/*
 * A bordered panel control that centres itself on the canvas and routes keys and focus among its
 * child controls. The constructor, inside an Application2.InvokeAction delegate, creates a
 * background rectangle and four border lines on the invisible layer. Layout updates recompute
 * their screen positions, and visibility changes move them to a visible layer and add them to or
 * remove them from the canvas. Focus moves through children implementing IFocusable, ordered by
 * TabIndex. Key codes 15 and 16 step backward and forward when the focused child does not handle a
 * key, and disposal removes and disposes the drawn shapes.
 */
using static Intermec.Printer.UI.Canvas;
using static Intermec.Printer.UI.Keypad;
using System.Linq;

namespace GuiLib {
	public class Dialog : Control, IFocusable {
		private Rectangle m_rect = new Rectangle(0, 0, 0, 0);
		private Line m_leftLine = new Line();
		private Line m_rightLine = new Line();
		private Line m_topLine = new Line();
		private Line m_bottomLine = new Line();

		/// <summary>
		/// Child that currently receives keys; null until SelectNextControl or
		/// SelectPreviousControl first picks one.
		/// </summary>
		private IFocusable m_currentFocused;

		protected Dialog() {
			Application2.InvokeAction(delegate
			{
				m_rect.Layer = Application2.INVISIBLE_LAYER;
				m_rect.Color = Application2.Theme.Background;

				m_leftLine = new Line(0, 0, 0, 0);
				m_leftLine.Color = Application2.Theme.Foreground;
				m_leftLine.Layer = Application2.INVISIBLE_LAYER;

				m_rightLine = new Line(0, 0, 0, 0);
				m_rightLine.Color = Application2.Theme.Foreground;
				m_rightLine.Layer = Application2.INVISIBLE_LAYER;

				m_topLine = new Line(0, 0, 0, 0);
				m_topLine.Color = Application2.Theme.Foreground;
				m_topLine.Layer = Application2.INVISIBLE_LAYER;

				m_bottomLine = new Line(0, 0, 0, 0);
				m_bottomLine.Color = Application2.Theme.Foreground;
				m_bottomLine.Layer = Application2.INVISIBLE_LAYER;
			});
		}

		public virtual void OnLoaded() {
		}

		/// <summary>
		/// Gaining focus advances to the next child, so the first focus lands on the lowest
		/// TabIndex and a later one moves past the child focused before.
		/// </summary>
		public void OnGotFocus() {
			ThrowIfDisposed();

			SelectNextControl();
		}

		public void OnLeaveFocus() {
			ThrowIfDisposed();

			if (m_currentFocused != null) {
				m_currentFocused.OnLeaveFocus();
			}
		}

		protected void SelectNextControl() {
			ThrowIfDisposed();

			// Children are re-read on each call, so added or removed children join the order with
			// no extra bookkeeping; equal TabIndex values keep their order in Controls because
			// LINQ orderby is stable.
			var collection = (from c in Controls.OfType<IFocusable>() orderby c.TabIndex ascending select c).ToList();
			if (m_currentFocused != null) {
				// IndexOf gives -1 for a child no longer listed, making n 0 and restarting at the
				// first; with three children and the third focused, n is 3 and wraps to 0.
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

			var collection = (from c in Controls.OfType<IFocusable>() orderby c.TabIndex ascending select c).ToList();
			if (m_currentFocused != null) {
				int n = collection.IndexOf(m_currentFocused);

				// A focused control that is no longer in the list (-1) wraps to the last as well.
				if (n <= 0) {
					SelectControl(collection[collection.Count - 1]);
				} else {
					SelectControl(collection[n - 1]);
				}
			} else if (collection.Count > 0) {
				// With nothing focused, going back starts at the first child rather than the last.
				SelectControl(collection[0]);
			}
		}

		/// <summary>
		/// The old child is told it lost focus before the new one gains it, even when both are the
		/// same; passing null just clears focus.
		/// </summary>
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

		public virtual bool OnKeyDown(KeyEventArgs e) {
			ThrowIfDisposed();

			// The focused child sees the key first, and only if it returns false do codes 15 and
			// 16 move focus; the method returns true in every case, so the dialog always claims
			// the key.
			if (m_currentFocused != null && m_currentFocused.OnKeyDown(e)) {
				return true;
			}

			if (e.KeyChar == 15) {
				SelectPreviousControl();
			} else if (e.KeyChar == 16) {
				SelectNextControl();
			}

			return true;
		}

		public virtual bool OnKeyUp(KeyEventArgs e) {
			ThrowIfDisposed();

			if (m_currentFocused != null && m_currentFocused.OnKeyUp(e)) {
				return true;
			}

			return true;
		}

		public int TabIndex {
			get { return 0; }
		}

		public int DialogResult {
			get;
			protected set;
		}

		protected override void UpdateLayoutProtected() {
			base.UpdateLayoutProtected();

			UpdateLines();
		}

		private void UpdateLines() {
			ThrowIfDisposed();

			// Border geometry is in screen coordinates; a 100x50 dialog at screen (10,20) gets its
			// bottom line from (10,70) to (110,70) and its right line from (110,20) to (110,70).
			Intermec.Printer.Point p = PointToScreen(this.Location);

			// border
			m_rect.Point = p;
			m_rect.Size = this.Size;

			// vertical lines
			m_leftLine.Point = p;
			m_leftLine.EndPoint = new Intermec.Printer.Point(p.X, p.Y + this.Size.Height);

			m_rightLine.Point = new Intermec.Printer.Point(p.X + this.Size.Width, p.Y);
			m_rightLine.EndPoint = new Intermec.Printer.Point(p.X + this.Size.Width, p.Y + this.Size.Height);

			// horizontal lines
			m_topLine.Point = p;
			m_topLine.EndPoint = new Intermec.Printer.Point(p.X + this.Size.Width, p.Y);

			m_bottomLine.Point = new Intermec.Printer.Point(p.X, p.Y + this.Size.Height);
			m_bottomLine.EndPoint = new Intermec.Printer.Point(p.X + this.Size.Width, p.Y + this.Size.Height);
		}

		protected override void OnSizeChanged() {
			base.OnSizeChanged();

			// Every size change recentres the dialog: with a 400x300 canvas and a 200x100 dialog
			// the location becomes (100,100), and integer division rounds each half down.
			this.Location = new Intermec.Printer.Point(Application2.Canvas.Width / 2 - this.Size.Width / 2, Application2.Canvas.Height / 2 - this.Size.Height / 2);
		}

		protected override void OnVisibleChanged() {
			base.OnVisibleChanged();

			// Visible shapes sit GetLayer() above VISIBLE_BASE_LAYER, while hidden ones go to
			// INVISIBLE_LAYER and are also removed from the canvas.
			int layer = (this.Visible) ? Application2.VISIBLE_BASE_LAYER + GetLayer() : Application2.INVISIBLE_LAYER;
			m_leftLine.Layer = m_rightLine.Layer = m_topLine.Layer = m_bottomLine.Layer = m_rect.Layer = layer;
			if (this.Visible) {
				Application2.Canvas.AddObject(m_rect);
				Application2.Canvas.AddObject(m_leftLine);
				Application2.Canvas.AddObject(m_rightLine);
				Application2.Canvas.AddObject(m_topLine);
				Application2.Canvas.AddObject(m_bottomLine);
			} else {
				Application2.Canvas.RemoveObject(m_rect);
				Application2.Canvas.RemoveObject(m_leftLine);
				Application2.Canvas.RemoveObject(m_rightLine);
				Application2.Canvas.RemoveObject(m_topLine);
				Application2.Canvas.RemoveObject(m_bottomLine);
			}
		}

		protected override int GetBaseLayer() {
			return Application2.DIALOG_LAYER;
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			// Shapes are taken off the canvas before being disposed, inside an InvokeAction
			// delegate like their creation.
			if (disposing) {
				Application2.InvokeAction(delegate
				{
					Application2.Canvas.RemoveObject(m_rect);
					Application2.Canvas.RemoveObject(m_leftLine);
					Application2.Canvas.RemoveObject(m_rightLine);
					Application2.Canvas.RemoveObject(m_topLine);
					Application2.Canvas.RemoveObject(m_bottomLine);
					m_rect.Dispose();
					m_leftLine.Dispose();
					m_rightLine.Dispose();
					m_topLine.Dispose();
					m_bottomLine.Dispose();
				});
			}
		}
	}
}
