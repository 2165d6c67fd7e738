using Intermec.Printer;

namespace GuiLib
{
    /// <summary>
    /// Width and Height act as the right and bottom edges, not as extents. The corner points and
    /// Size are derived on that basis.
    /// </summary>
    public struct Rect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Point Center
        {
            get
            {
                // Center adds half of Width and Height to X and Y, so it is only the midpoint when
                // X and Y are 0.
                return new Point(Width/2 + X, Height/2 + Y);
            }
        }

        public Size Size
        {
            get
            {
                return new Size(Width - X, Height - Y);
            }
        }

        public Point TopLeft
        {
            get
            {
                return new Point(X, Y);
            }
        }

        public Point TopRight
        {
            get
            {
                return new Point(Width, Y);
            }
        }

        public Point BottomLeft
        {
            get
            {
                return new Point(X, Height);
            }
        }

        public Point BottomRight
        {
            get
            {
                return new Point(Width, Height);
            }
        }
    }
}
