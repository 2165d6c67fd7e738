// Stands in for the Intermec printer SDK (a device): the printer's display, touch screen and keypad as one Windows
// Forms window. It paints the Canvas, turns clicks into presses on its objects and keys into Keypad events.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Intermec.Printer.UI
{
    internal sealed class CanvasWindow : Form
    {
        private readonly Canvas m_canvas;
        private readonly Timer m_repaintTimer = new Timer { Interval = 30 };
        private readonly Dictionary<Keys, int> m_pressedChars = new Dictionary<Keys, int>();
        private int m_paintedVersion = -1;
        private Canvas.Base m_pressed;
        private Keys m_lastKeyCode;

        public CanvasWindow(Canvas canvas)
        {
            m_canvas = canvas;
            Text = "Printer display";
            ClientSize = new System.Drawing.Size(canvas.Width, canvas.Height);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.Manual;
            Location = new System.Drawing.Point(0, 0);
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.Black;
            m_repaintTimer.Tick += (sender, e) =>
            {
                if (m_paintedVersion != Canvas.Version)
                    Invalidate();
            };
            m_repaintTimer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            m_paintedVersion = Canvas.Version;
            e.Graphics.Clear(System.Drawing.Color.Black);
            foreach (var obj in m_canvas.VisibleObjects())
                obj.Paint(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_pressed = m_canvas.HitTest(e.X, e.Y);
            if (m_pressed != null)
                m_pressed.OnMouse(true);
        }

        /// <summary>The release goes to the object that took the press.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var pressed = m_pressed;
            m_pressed = null;
            if (pressed != null)
                pressed.OnMouse(false);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            int code;
            if (ControlKey(keyData & Keys.KeyCode, (keyData & Keys.Shift) != 0, out code))
            {
                Keypad.Dispatch(true, code);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            m_lastKeyCode = e.KeyCode;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (char.IsControl(e.KeyChar))
                return;
            m_pressedChars[m_lastKeyCode] = e.KeyChar;
            Keypad.Dispatch(true, e.KeyChar);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            int code;
            if (ControlKey(e.KeyCode, e.Shift, out code))
            {
                Keypad.Dispatch(false, code);
            }
            else if (m_pressedChars.TryGetValue(e.KeyCode, out code))
            {
                m_pressedChars.Remove(e.KeyCode);
                Keypad.Dispatch(false, code);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_repaintTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The printer's keys that are no characters: Enter is '\n', Escape the cancel key '\t', Page Up and Page Down
        /// the page keys '\r' and 14, Shift+Tab and Tab the previous and next field keys 15 and 16, the arrows the
        /// Keypad.Keys codes, and F1 or the context-menu key the menu key (the code after the arrows).
        /// </summary>
        private static bool ControlKey(Keys key, bool shift, out int code)
        {
            switch (key)
            {
                case Keys.Enter: code = '\n'; return true;
                case Keys.Escape: code = '\t'; return true;
                case Keys.PageUp: code = '\r'; return true;
                case Keys.PageDown: code = 14; return true;
                case Keys.Tab: code = shift ? 15 : 16; return true;
                case Keys.Up: code = (int)Keypad.Keys.Up; return true;
                case Keys.Down: code = (int)Keypad.Keys.Down; return true;
                case Keys.Left: code = (int)Keypad.Keys.Left; return true;
                case Keys.Right: code = (int)Keypad.Keys.Right; return true;
                case Keys.F1:
                case Keys.Apps: code = (int)Keypad.Keys.Right + 1; return true;
                default: code = 0; return false;
            }
        }
    }
}
