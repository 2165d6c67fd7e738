/*
 * Draws a clickable, focusable button as six canvas objects: four outline lines, a filled
 * rectangle and a text label. The objects start on the invisible layer and off the canvas, are
 * added or removed whenever visibility changes, and are placed by the layout pass from the
 * control's screen position and text size. Focus, the Enter key and mouse presses recolour the
 * outline and text. Click is never raised inside an input handler; it is queued on the event loop
 * as an action, with keyboard or mouse input held off until that action has run.
 */
using System;
using Intermec.Printer;
using static Intermec.Printer.UI.Canvas;
using static Intermec.Printer.UI.Keypad;
using Rectangle = Intermec.Printer.UI.Canvas.Rectangle;

namespace GuiLib
{
    public class Button : Control, IFocusable
    {
        /// <summary>
        /// Chooses only the horizontal placement of the label in UpdateLayoutProtected; the label
        /// is always centred vertically.
        /// </summary>
        public enum ButtonTextAlignment
        {
            Left = 0,
            Center = 1,
            Right = 2,
        }

        /// <summary>
        /// Target width in characters for FormatButton; the total width in pixels is set by Size,
        /// not by this value.
        /// </summary>
        public const int MaxButtonTextLen = 25;

        /// <summary>
        /// Raised from OnClick, which runs as a queued event-loop action after an Enter key-down or
        /// a mouse-up.
        /// </summary>
        public event EventHandler<EventArgs> Click;

        /// <summary>
        /// The four outline segments and the label are drawn in Theme.Foreground and switch to
        /// Theme.Focused on focus or while pressed.
        /// </summary>
        private Line m_leftLine;
        private Line m_rightLine;
        private Line m_topLine;
        private Line m_bottomLine;
        /// <summary>
        /// The fill is drawn in Theme.Background and keeps that colour. It and the label are the
        /// only objects wired to the mouse handlers.
        /// </summary>
        private Rectangle m_rect;
        private Text m_text;

        private ButtonTextAlignment m_textAlignment;


        /// <summary>
        /// Every object gets zero geometry and INVISIBLE_LAYER and is not yet added to the canvas.
        /// It is placed by UpdateLayoutProtected and shown only once Visible becomes true.
        /// </summary>
        public Button()
        {
            Application2.InvokeAction(() =>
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

                m_rect = new Rectangle(0, 0, 0, 0);
                m_rect.Color = Application2.Theme.Background;
                m_rect.Layer = Application2.INVISIBLE_LAYER;
                // The fill and the label share the same handlers, so a press on either one starts
                // the same press and click sequence.
                m_rect.MouseDown += MouseDown;
                m_rect.MouseUp += MouseUp;

                m_text = new global::Intermec.Printer.UI.Canvas.Text(
                    0,
                    0,
                    string.Empty
                    );
                m_text.Color = Application2.Theme.Foreground;
                m_text.FontName = Application2.Theme.FontName;
                m_text.Height = Application2.Theme.FontSize;
                m_text.Layer = Application2.INVISIBLE_LAYER;
                m_text.MouseDown += MouseDown;
                m_text.MouseUp += MouseUp;
            });
        }

        /// <summary>
        /// Puts the value at the right end of a fixed-width line. For caption "Speed" (5) and value
        /// "4" (1), padLen is 25 - 5 - 1 = 19, which gives a 25-character string. If the two
        /// together exceed 25, no padding is added and the result is longer. A null argument throws
        /// NullReferenceException at Length.
        /// </summary>
        public static string FormatButton(string caption, string value)
        {
            var captionLen = caption.Length;
            var valueLen = value.Length;

            var padLen = MaxButtonTextLen - captionLen - valueLen;
            var pad = new string(' ', padLen > 0 ? padLen : 0);

            return caption + pad + value;
        }

        protected override void Dispose(bool disposing)
        {
            // The base call runs first and marks the control disposed, so the lambda below must
            // use the fields directly rather than the properties, which would throw.
            base.Dispose(disposing);

            if (disposing)
            {
                // Each object is taken off the canvas before it is disposed, so the canvas holds
                // no disposed object.
                Application2.InvokeAction(() =>
                {
                    Application2.Canvas.RemoveObject(m_leftLine);
                    m_leftLine.Dispose();

                    Application2.Canvas.RemoveObject(m_rightLine);
                    m_rightLine.Dispose();

                    Application2.Canvas.RemoveObject(m_topLine);
                    m_topLine.Dispose();

                    Application2.Canvas.RemoveObject(m_bottomLine);
                    m_bottomLine.Dispose();

                    Application2.Canvas.RemoveObject(m_rect);
                    m_rect.Dispose();

                    Application2.Canvas.RemoveObject(m_text);
                    m_text.Dispose();
                });
            }
        }

        /// <summary>
        /// Only the outline and label change colour; the fill stays Background. OnLeaveFocus
        /// restores Foreground.
        /// </summary>
        public void OnGotFocus()
        {
            ThrowIfDisposed();

            Application2.InvokeAction(() =>
            {
                m_leftLine.Color = Application2.Theme.Focused;
                m_rightLine.Color = Application2.Theme.Focused;
                m_topLine.Color = Application2.Theme.Focused;
                m_bottomLine.Color = Application2.Theme.Focused;
                m_text.Color = Application2.Theme.Focused;
            });
        }

        public void OnLeaveFocus()
        {
            ThrowIfDisposed();

            Application2.InvokeAction(() =>
            {
                m_leftLine.Color = Application2.Theme.Foreground;
                m_rightLine.Color = Application2.Theme.Foreground;
                m_topLine.Color = Application2.Theme.Foreground;
                m_bottomLine.Color = Application2.Theme.Foreground;
                m_text.Color = Application2.Theme.Foreground;
            });
        }

        public int TabIndex { get; set; }

        public bool OnKeyDown(KeyEventArgs keyArgs)
        {
            ThrowIfDisposed();

            // Only '\n' is handled and returns true; every other key returns false.
            if (keyArgs.KeyChar == '\n')
            {
                var loop = GetEventLoop();

                // The keyboard is blocked before anything is queued. The action that unblocks it
                // is pushed after the click action, so further key presses are ignored until the
                // loop reaches it.
                loop.InhibitKeyboard = true;

                loop.Push(this, new ActionEventArgs(OnClick), EventLoop.EventType.Action);
                loop.Push(this, new ActionEventArgs(() =>
                                 {
                                     loop.InhibitKeyboard = false;
                                 }), EventLoop.EventType.Action);

                return true;
            }

            return false;
        }

        public bool OnKeyUp(KeyEventArgs keyArgs)
        {
            ThrowIfDisposed();

            return false;
        }

        /// <summary>
        /// Unlike Text and the font properties, this property does not check for disposal. The
        /// setter lays out again and notifies only when the value actually changes.
        /// </summary>
        public ButtonTextAlignment TextAlignment
        {
            get
            {
                return m_textAlignment;
            }
            set
            {
                if (m_textAlignment == value)
                {
                    return;
                }

                m_textAlignment = value;

                // This is Control.UpdateLayout, which does nothing while layout is suspended; the
                // change then takes effect at ResumeLayout.
                Application2.InvokeAction(UpdateLayout);
                OnPropertyChanged("TextAlignment");
            }
        }

        public string Text
        {
            get
            {
                ThrowIfDisposed();

                return m_text.Data;
            }
            set
            {
                ThrowIfDisposed();

                // An unchanged value returns early, so there is no relayout and no
                // PropertyChanged.
                if (m_text.Data == value)
                {
                    return;
                }

                Application2.InvokeAction(() =>
                {
                    m_text.Data = value;
                    UpdateLayout();
                });

                OnPropertyChanged("Text");
            }
        }

        public string FontName
        {
            get
            {
                ThrowIfDisposed();

                return m_text.FontName;
            }
            set
            {
                ThrowIfDisposed();

                if (m_text.FontName == value)
                {
                    return;
                }

                Application2.InvokeAction(() =>
                {
                    m_text.FontName = value;
                    UpdateLayout();
                });
                OnPropertyChanged("FontName");
            }
        }

        /// <summary>
        /// The font size is stored as the label's Height, which the constructor sets from
        /// Theme.FontSize.
        /// </summary>
        public int FontSize
        {
            get
            {
                ThrowIfDisposed();

                return m_text.Height;
            }
            set
            {
                ThrowIfDisposed();

                if (m_text.Height == value)
                {
                    return;
                }

                Application2.InvokeAction(() =>
                {
                    m_text.Height = value;
                    UpdateLayout();
                });

                OnPropertyChanged("FontSize");
            }
        }


        /// <summary>
        /// Measures the label with the final argument true; UpdateLayoutProtected passes false. On
        /// PM series printers each side is at least 32, so a 20×14 measurement becomes 32×32 and
        /// 80×14 becomes 80×32.
        /// </summary>
        public override Size PreferredSize()
        {
            var ms = Application2.MeasureString(Text, FontSize, FontName, true);
            if (Application2.IsPMSeries)
            {
                ms.Width = Math.Max(32, ms.Width);
                ms.Height = Math.Max(32, ms.Height);
            }
            return ms;
        }


        protected override void OnVisibleChanged()
        {
            // The base call passes the change on to child controls before this control's own
            // objects are handled.
            base.OnVisibleChanged();

            Application2.InvokeAction(() =>
            {
                // The fill sits at VISIBLE_BASE_LAYER plus the nesting depth from GetLayer, and
                // the outline and label sit one layer above so they draw over the fill. For a
                // button whose single owner has base layer 0, the fill is at VISIBLE_BASE_LAYER +
                // 1 and the rest at + 2.
                m_rect.Layer = Visible ? Application2.VISIBLE_BASE_LAYER + GetLayer() : Application2.INVISIBLE_LAYER;
                m_text.Layer = m_bottomLine.Layer = m_topLine.Layer = m_rightLine.Layer = m_leftLine.Layer = Visible ? m_rect.Layer + 1 : Application2.INVISIBLE_LAYER;

                // Showing adds all six objects to the canvas and hiding removes them, along with
                // the layer change above.
                if (Visible)
                {
                    Application2.Canvas.AddObject(m_leftLine);
                    Application2.Canvas.AddObject(m_rightLine);
                    Application2.Canvas.AddObject(m_topLine);
                    Application2.Canvas.AddObject(m_bottomLine);
                    Application2.Canvas.AddObject(m_rect);
                    Application2.Canvas.AddObject(m_text);
                }
                else
                {
                    Application2.Canvas.RemoveObject(m_leftLine);
                    Application2.Canvas.RemoveObject(m_rightLine);
                    Application2.Canvas.RemoveObject(m_topLine);
                    Application2.Canvas.RemoveObject(m_bottomLine);
                    Application2.Canvas.RemoveObject(m_rect);
                    Application2.Canvas.RemoveObject(m_text);
                }
            });
        }

        protected override void UpdateLayoutProtected()
        {
            Application2.InvokeAction(() =>
            {
                // Location is relative to the owner, so it is converted by adding the locations of
                // all ancestors.
                var screenPos = PointToScreen(Location);

                m_rect.Point = screenPos;
                m_rect.Size = Size;

                // The outline runs along the rectangle's edges. The right and bottom lines lie at
                // X + Width and Y + Height, one pixel past a Width-wide span that starts at X.
                m_leftLine.Point = screenPos;
                m_leftLine.EndPoint = new Point(screenPos.X, screenPos.Y + Size.Height);

                m_rightLine.Point = new Point(screenPos.X + (Size.Width), screenPos.Y);
                m_rightLine.EndPoint = new Point(screenPos.X + (Size.Width), screenPos.Y + (Size.Height));

                m_topLine.Point = screenPos;
                m_topLine.EndPoint = new Point(screenPos.X + (Size.Width), screenPos.Y);

                m_bottomLine.Point = new Point(screenPos.X, screenPos.Y + Size.Height);
                m_bottomLine.EndPoint = new Point(screenPos.X + (Size.Width), screenPos.Y + Size.Height);

                m_text.Size = Application2.MeasureString(Text, FontSize, FontName, false);

                // Example with Width 100, Height 32, label 40×14 and Padding 4. Every case uses Y
                // + (16 - 7) = Y + 9. Left gives X + 4, Center gives X + 4 + (50 - 20) = X + 34,
                // and Right gives X + 100 - 40 - 4 = X + 56. Integer division truncates odd sizes.
                switch (m_textAlignment)
                {
                    case ButtonTextAlignment.Left:
                        m_text.Point = new Point(screenPos.X + Application2.Theme.Padding, 
                                                 screenPos.Y + (Size.Height / 2 - m_text.Size.Height / 2));
                        break;
                    case ButtonTextAlignment.Center:
                        m_text.Point = new Point(screenPos.X + Application2.Theme.Padding + (Size.Width / 2 - m_text.Size.Width / 2), 
                                                 screenPos.Y + (Size.Height / 2 - m_text.Size.Height / 2));
                        break;
                    case ButtonTextAlignment.Right:
                        m_text.Point = new Point(screenPos.X + Size.Width - m_text.Size.Width - Application2.Theme.Padding, 
                                                 screenPos.Y + (Size.Height / 2 - m_text.Size.Height / 2));
                        break;
                }
            });

            // Runs after this control's objects are placed; Control's version does nothing.
            base.UpdateLayoutProtected();
        }

        /// <summary>
        /// Setting InhibitMouse here makes any further mouse-down or mouse-up ignored until the
        /// queued action has restored the colours and raised Click.
        /// </summary>
        private void MouseUp(object sender, Intermec.Printer.UI.Canvas.MouseEventArgs e)
        {
            if (GetEventLoop().InhibitMouse)
            {
                return;
            }

            GetEventLoop().InhibitMouse = true;

            Application2.EventLoop.Push(this, new ActionEventArgs(() =>
            {
                try
                {
                    m_leftLine.Color = Application2.Theme.Foreground;
                    m_rightLine.Color = Application2.Theme.Foreground;
                    m_topLine.Color = Application2.Theme.Foreground;
                    m_bottomLine.Color = Application2.Theme.Foreground;
                    m_text.Color = Application2.Theme.Foreground;

                    OnClick();
                }
                finally
                {
                    // Clearing the flag in finally re-enables the mouse even when a Click handler
                    // throws.
                    GetEventLoop().InhibitMouse = false;
                }
            }), EventLoop.EventType.Action);
        }

        /// <summary>
        /// Mouse-down only reads the flag and queues the pressed colour. Mouse-up starts the
        /// inhibit and queues the click.
        /// </summary>
        private void MouseDown(object sender, Intermec.Printer.UI.Canvas.MouseEventArgs e)
        {
            if (GetEventLoop().InhibitMouse)
            {
                return;
            }

            Application2.EventLoop.Push(this, new ActionEventArgs(() =>
            {
                m_leftLine.Color = Application2.Theme.Focused;
                m_rightLine.Color = Application2.Theme.Focused;
                m_topLine.Color = Application2.Theme.Focused;
                m_bottomLine.Color = Application2.Theme.Focused;
                m_text.Color = Application2.Theme.Focused;
            }), EventLoop.EventType.Action);
        }

        /// <summary>
        /// Raises Click only when there are subscribers.
        /// </summary>
        private void OnClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }
}
