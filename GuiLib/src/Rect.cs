/*
 * Rectangle held as two corners: X and Y are the top-left, and Width and Height are the right and
 * bottom edge coordinates. The size, centre and corners are all derived from those four values.
 */
using Intermec.Printer;

namespace GuiLib
{
    public struct Rect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// For X 10 and Width 50 the centre x is 30.
        /// </summary>
        public Point Center
        {
            get
            {
                // Width and Height are the right and bottom edges, so the midpoint is half their
                // sums with X and Y.
                return new Point((X + Width)/2, (Y + Height)/2);
            }
        }

        public Size Size
        {
            get
            {
                // With X 10 and Width 50 the width is 40; corners given in reverse order give a
                // negative size.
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
