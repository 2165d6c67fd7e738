/*
 * Draws a rectangular outline as four separate canvas lines that follow the control's screen
 * position, size and visibility. The constructor creates the lines on the invisible layer. Showing
 * the control moves them to a visible layer and adds them to the canvas, and hiding moves them
 * back and removes them. Each layout update recomputes their endpoints from the screen location
 * and size. Every change to the lines or the canvas is wrapped in Application2.InvokeAction.
 */
using static Intermec.Printer.UI.Canvas;

namespace GuiLib {
	/// <summary>
	/// A bare rectangular border of four lines around the control's bounds, with no fill.
	/// </summary>
	public class Frame : Control {
		private Line m_leftLine;
		private Line m_rightLine;
		private Line m_topLine;
		private Line m_bottomLine;

		/// <summary>
		/// The lines start with zero length and only get real coordinates when UpdateLines runs
		/// during layout.
		/// </summary>
		public Frame() {
			Application2.InvokeAction(delegate
			{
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

		/// <summary>
		/// Unlike Dialog, the layer and canvas changes are made inside InvokeAction.
		/// </summary>
		protected override void OnVisibleChanged() {
			base.OnVisibleChanged();

			Application2.InvokeAction(delegate
			{
				// The visible layer is offset from VISIBLE_BASE_LAYER by GetLayer(), so the border
				// is stacked by the control's own layer rather than on one fixed layer.
				int layer = (this.Visible) ? Application2.VISIBLE_BASE_LAYER + GetLayer() : Application2.INVISIBLE_LAYER;
				m_leftLine.Layer = m_rightLine.Layer = m_topLine.Layer = m_bottomLine.Layer = layer;
				if (this.Visible) {
					Application2.Canvas.AddObject(m_leftLine);
					Application2.Canvas.AddObject(m_rightLine);
					Application2.Canvas.AddObject(m_topLine);
					Application2.Canvas.AddObject(m_bottomLine);
				} else {
					Application2.Canvas.RemoveObject(m_leftLine);
					Application2.Canvas.RemoveObject(m_rightLine);
					Application2.Canvas.RemoveObject(m_topLine);
					Application2.Canvas.RemoveObject(m_bottomLine);
				}
			});
		}

		protected override void UpdateLayoutProtected() {
			base.UpdateLayoutProtected();

			UpdateLines();
		}

		private void UpdateLines() {
			Application2.InvokeAction(delegate
			{
				// Example: a screen location of (10,20) and a size of 100x50 give a right line
				// from (110,20) to (110,70) and a bottom line from (10,70) to (110,70).
				Intermec.Printer.Point p = PointToScreen(Location);
				Intermec.Printer.Size size = Size;

				// vertical lines
				m_leftLine.Point = p;
				m_leftLine.EndPoint = new Intermec.Printer.Point(p.X, p.Y + size.Height);

				m_rightLine.Point = new Intermec.Printer.Point(p.X + size.Width, p.Y);
				m_rightLine.EndPoint = new Intermec.Printer.Point(p.X + size.Width, p.Y + size.Height);

				// horizontal lines
				m_topLine.Point = p;
				m_topLine.EndPoint = new Intermec.Printer.Point(p.X + size.Width, p.Y);

				m_bottomLine.Point = new Intermec.Printer.Point(p.X, p.Y + size.Height);
				m_bottomLine.EndPoint = new Intermec.Printer.Point(p.X + size.Width, p.Y + size.Height);
			});
		}

		/// <summary>
		/// The getter reads only the left line, since the setter keeps all four lines the same
		/// colour.
		/// </summary>
		public Intermec.Printer.Color BorderColor {
			get {
				return m_leftLine.Color;
			}
			set {
				Application2.InvokeAction(delegate
				{
					// Refresh is needed so the new colour shows while the frame is already
					// visible.
					m_leftLine.Color = m_rightLine.Color = m_topLine.Color = m_bottomLine.Color = value;
					Application2.Canvas.Refresh();
				});
			}
		}

		/// <summary>
		/// Each line is taken off the canvas before it is disposed, whether or not the frame is
		/// currently visible.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			if (disposing) {
				Application2.InvokeAction(delegate
				{
					Application2.Canvas.RemoveObject(m_leftLine);
					m_leftLine.Dispose();
					Application2.Canvas.RemoveObject(m_rightLine);
					m_rightLine.Dispose();
					Application2.Canvas.RemoveObject(m_topLine);
					m_topLine.Dispose();
					Application2.Canvas.RemoveObject(m_bottomLine);
					m_bottomLine.Dispose();
				});
			}
		}
	}
}
