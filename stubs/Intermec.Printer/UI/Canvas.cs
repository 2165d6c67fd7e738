// Stands in for the Intermec printer SDK (a device): Intermec.Printer.UI.Canvas, the printer's display. Here it is one
// Windows Forms window of the display's size ("Display Width"/"Display Height" in the stand-in's settings file) that
// draws the objects added to it (Text, Line, Rectangle) in layer order; layer 0 is the invisible layer. Canvas.Timer
// ticks on the thread that is inside Run, and clicks on Text and Rectangle objects are the touch screen's presses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

namespace Intermec.Printer.UI
{
    public class Canvas : IDisposable
    {
        private static int s_version;

        private readonly object m_sync = new object();
        private readonly List<Base> m_objects = new List<Base>();
        private readonly CanvasWindow m_window;

        public Canvas()
        {
            Width = StandInSettings.GetInt(StandInSettings.DisplayWidth);
            Height = StandInSettings.GetInt(StandInSettings.DisplayHeight);
            m_window = new CanvasWindow(this);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>Adds an object to the display; adding one that is already there changes nothing.</summary>
        public void AddObject(Base obj)
        {
            lock (m_sync)
            {
                if (!m_objects.Contains(obj))
                    m_objects.Add(obj);
            }
            Changed();
        }

        public void RemoveObject(Base obj)
        {
            lock (m_sync)
            {
                m_objects.Remove(obj);
            }
            Changed();
        }

        /// <summary>Redraws the display now when called on its thread, else at its next repaint.</summary>
        public void Refresh()
        {
            Changed();
            if (!m_window.InvokeRequired && m_window.IsHandleCreated)
                m_window.Refresh();
        }

        /// <summary>Shows the display and handles its input and timers until Exit.</summary>
        public void Run()
        {
            System.Windows.Forms.Application.Run(m_window);
        }

        public void Exit()
        {
            if (m_window.InvokeRequired)
                m_window.BeginInvoke(new Action(m_window.Close));
            else
                m_window.Close();
        }

        public void Dispose()
        {
            m_window.Dispose();
        }

        internal static int Version
        {
            get { return Volatile.Read(ref s_version); }
        }

        internal static void Changed()
        {
            Interlocked.Increment(ref s_version);
        }

        /// <summary>The visible objects, lowest layer first; objects of one layer in the order they were added.</summary>
        internal List<Base> VisibleObjects()
        {
            lock (m_sync)
            {
                return m_objects.Where(o => o.Layer > 0).OrderBy(o => o.Layer).ToList();
            }
        }

        /// <summary>The topmost visible Text or Rectangle under the point, or null.</summary>
        internal Base HitTest(int x, int y)
        {
            var objects = VisibleObjects();
            objects.Reverse();
            return objects.FirstOrDefault(o => o.Contains(x, y));
        }

        /// <summary>What the canvas objects have in common: a position, a colour, a layer and presses (Text, Rectangle).</summary>
        public abstract class Base : IDisposable
        {
            private Point m_point;
            private Color m_color = new Color(255, 255, 255);
            private int m_layer;

            public Point Point
            {
                get { return m_point; }
                set { m_point = value; Changed(); }
            }

            public Color Color
            {
                get { return m_color; }
                set { m_color = value; Changed(); }
            }

            public int Layer
            {
                get { return m_layer; }
                set { m_layer = value; Changed(); }
            }

            public void Dispose()
            {
            }

            internal abstract void Paint(Graphics g);

            /// <summary>The area that takes presses, from Point; none for an object that takes none.</summary>
            internal virtual Size? PressArea
            {
                get { return null; }
            }

            internal bool Contains(int x, int y)
            {
                var area = PressArea;
                return area.HasValue && x >= Point.X && y >= Point.Y && x < Point.X + area.Value.Width && y < Point.Y + area.Value.Height;
            }

            internal void OnMouse(bool down)
            {
                var handler = down ? MouseDown : MouseUp;
                if (handler != null)
                    handler(this, new MouseEventArgs());
            }

            public event EventHandler<MouseEventArgs> MouseDown;
            public event EventHandler<MouseEventArgs> MouseUp;
        }

        public class MouseEventArgs : EventArgs
        {
        }

        public class Text : Base
        {
            private string m_data;
            private string m_fontName;
            private int m_height = 16;
            private Size? m_size;

            public Text(int x, int y, string data)
            {
                Point = new Point(x, y);
                m_data = data;
            }

            public Text(int x, int y, string data, string fontName, int height, Color color)
                : this(x, y, data)
            {
                m_fontName = fontName;
                m_height = height;
                Color = color;
            }

            public string Data
            {
                get { return m_data; }
                set { m_data = value; Changed(); }
            }

            public string FontName
            {
                get { return m_fontName; }
                set { m_fontName = value; Changed(); }
            }

            /// <summary>The font's height in pixels.</summary>
            public int Height
            {
                get { return m_height; }
                set { m_height = value; Changed(); }
            }

            /// <summary>The box the text is drawn in: as set, else the extent the text takes.</summary>
            public Size Size
            {
                get
                {
                    if (m_size.HasValue)
                        return m_size.Value;
                    SizeF extent;
                    using (var format = DisplayFormat())
                        extent = Fonts.Measure(m_data, Font, format);
                    return new Size((int)Math.Ceiling(extent.Width), (int)Math.Ceiling(extent.Height));
                }
                set { m_size = value; Changed(); }
            }

            private Font Font
            {
                get { return Fonts.Get(m_fontName, m_height); }
            }

            internal override void Paint(Graphics g)
            {
                var size = Size;
                using (var brush = new SolidBrush(Color.ToSystemColor()))
                using (var format = DisplayFormat())
                    g.DrawString(m_data ?? string.Empty, Font, brush, new RectangleF(Point.X, Point.Y, size.Width, size.Height), format);
            }

            /// <summary>Text is measured and drawn without GDI+'s padding, so a width measured for it holds all of it.</summary>
            private static StringFormat DisplayFormat()
            {
                var format = (StringFormat)StringFormat.GenericTypographic.Clone();
                format.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.MeasureTrailingSpaces;
                return format;
            }

            internal override Size? PressArea
            {
                get { return Size; }
            }
        }

        public class Line : Base
        {
            private Point m_endPoint;

            public Line()
            {
            }

            public Line(int x1, int y1, int x2, int y2)
            {
                Point = new Point(x1, y1);
                m_endPoint = new Point(x2, y2);
            }

            public Point EndPoint
            {
                get { return m_endPoint; }
                set { m_endPoint = value; Changed(); }
            }

            internal override void Paint(Graphics g)
            {
                using (var pen = new Pen(Color.ToSystemColor()))
                    g.DrawLine(pen, Point.X, Point.Y, m_endPoint.X, m_endPoint.Y);
            }
        }

        /// <summary>A filled rectangle.</summary>
        public class Rectangle : Base
        {
            private Size m_size;

            public Rectangle(int x, int y, int width, int height)
            {
                Point = new Point(x, y);
                m_size = new Size(width, height);
            }

            public Size Size
            {
                get { return m_size; }
                set { m_size = value; Changed(); }
            }

            internal override void Paint(Graphics g)
            {
                using (var brush = new SolidBrush(Color.ToSystemColor()))
                    g.FillRectangle(brush, Point.X, Point.Y, m_size.Width, m_size.Height);
            }

            internal override Size? PressArea
            {
                get { return m_size; }
            }
        }

        public class TimerEventArgs : EventArgs
        {
        }

        /// <summary>Ticks on the thread that created it while that thread is inside Canvas.Run.</summary>
        public class Timer : IDisposable
        {
            private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();

            public Timer()
            {
                m_timer.Tick += (sender, e) =>
                {
                    var handler = Tick;
                    if (handler != null)
                        handler(this, new TimerEventArgs());
                };
            }

            public event EventHandler<TimerEventArgs> Tick;

            /// <summary>Milliseconds between ticks.</summary>
            public int Interval
            {
                get { return m_timer.Interval; }
                set { m_timer.Interval = value; }
            }

            public bool Enabled
            {
                get { return m_timer.Enabled; }
                set { m_timer.Enabled = value; }
            }

            public void Start()
            {
                m_timer.Start();
            }

            public void Stop()
            {
                m_timer.Stop();
            }

            public void Dispose()
            {
                m_timer.Dispose();
            }
        }
    }
}
