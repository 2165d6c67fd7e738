/*
 * Draws its Text as one canvas Text object per line, stacked downward from the label's screen
 * position and cut off at the label's height. Every canvas change runs through
 * Application2.InvokeAction. A layout pass throws away the current objects and builds new ones.
 * Visibility changes move the existing objects between layers and add them to or remove them from
 * the canvas.
 */
using Intermec.Printer;
using static Intermec.Printer.UI.Canvas;
using System.Collections.Generic;

namespace GuiLib
{
    public class Label : Control
    {
        private string m_text;
        private Color m_color = Application2.Theme.Foreground;
        private int m_fontSize = Application2.Theme.FontSize;
        private string m_fontName = Application2.Theme.FontName;
        /// <summary>
        /// The canvas objects this label owns. Each rebuild removes them from the canvas and
        /// disposes them.
        /// </summary>
        private readonly List<Text> m_canvasTexts = new List<Text>();

        public Label ()
        {
        }

        #region Overriden method
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Application2.InvokeAction(() => RemoveFromCanvas(m_canvasTexts));
            }
        }

        private void RemoveFromCanvas(List<Text> canvases)
        {
            foreach (Text canvas in canvases)
            {
                Application2.Canvas.RemoveObject(canvas);
                canvas.Dispose();
            }
        }

        protected override void UpdateLayoutProtected ()
        {
            Application2.InvokeAction(() =>
            {
                // The old objects are removed and disposed before the list is cleared, so none
                // stay on the canvas.
                RemoveFromCanvas(m_canvasTexts);
                m_canvasTexts.Clear();
                if (string.IsNullOrEmpty(Text))
                {
                    return;
                }
                // Removing "\r" lets CRLF and LF text split the same way. "a\r\nb" gives "a" and
                // "b".
                var lines = Text.Replace("\r", string.Empty).Split('\n');
                Point position = PointToScreen(Location);
                int height = 0;
                foreach (string line in lines)
                {
                    var textCanvas = new Text(position.X, position.Y, line, m_fontName, m_fontSize, m_color);
                    // Each line gets the label's full width and keeps its measured height.
                    textCanvas.Size = new Size(Size.Width, textCanvas.Size.Height);
                    height += textCanvas.Size.Height;
                    if (height > Size.Height)
                    {
                        textCanvas.Dispose();
                        break;
                    }
                    position.Y += textCanvas.Size.Height;
                    m_canvasTexts.Add(textCanvas);
                    // Hidden labels still keep their objects, on the invisible layer and off the
                    // canvas, so OnVisibleChanged can add them later.
                    if (Visible)
                    {
                        textCanvas.Layer = Application2.VISIBLE_BASE_LAYER + GetLayer();
                        Application2.Canvas.AddObject(textCanvas);
                    }
                    else
                    {
                        textCanvas.Layer = Application2.INVISIBLE_LAYER;
                    }
                }
                Application2.Canvas.Refresh();
            });
        }
        #endregion

        #region Properties
        public string Text
        {
            get
            {
                ThrowIfDisposed();
                return m_text;
            }
            set
            {
                ThrowIfDisposed();
                // Setting the same text skips the rebuild and the change notification.
                if (m_text == value)
                {
                    return;
                }
                m_text = value;
                UpdateLayout();
                OnPropertyChanged("Text");
            }
        }

        public Color TextColor
        {
            get
            {
                ThrowIfDisposed();
                return m_color;
            }
            set
            {
                ThrowIfDisposed();
                if (m_color == value)
                {
                    return;
                }
                m_color = value;
                // The colour is changed on the existing objects without a rebuild, unlike the font
                // properties.
                Application2.InvokeAction(() => m_canvasTexts.ForEach(x => x.Color = m_color));
                OnPropertyChanged("TextColor");
            }
        }
            public int FontSize
        {
            get
            {
                ThrowIfDisposed();
                return m_fontSize;
            }
            set
            {
                ThrowIfDisposed();
                if (m_fontSize == value)
                {
                    return;
                }
                m_fontSize = value;
                UpdateLayout();
                OnPropertyChanged("FontSize");
            }
        }

        public string FontName
        {
            get
            {
                ThrowIfDisposed();
                return m_fontName;
            }
            set
            {
                ThrowIfDisposed();
                if (m_fontName == value)
                {
                    return;
                }
                m_fontName = value;
                UpdateLayout();
                OnPropertyChanged("FontName");
            }
        }
        #endregion

        #region Overriden methods
        public override Size PreferredSize()
        {
            Size size = default(Size);
            // Measures Text with the label's own font and size. The size is whatever the action
            // writes.
            Application2.InvokeAction(() => size = Application2.MeasureString(Text, FontSize, FontName, true));
            return size;
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            // The layer is worked out once and applied to every line, and each line is then added
            // to or removed from the canvas.
            int layer = Visible ? Application2.VISIBLE_BASE_LAYER + GetLayer() : Application2.INVISIBLE_LAYER;
            m_canvasTexts.ForEach(x =>
            {
                x.Layer = layer;
                if (Visible)
                {
                    Application2.Canvas.AddObject(x);
                }
                else
                {
                    Application2.Canvas.RemoveObject(x);
                }
            });
        }
        #endregion
    }
}
