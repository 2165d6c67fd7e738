// Stands in for the Intermec printer SDK (a device): Intermec.Printer.Color, a display colour.
namespace Intermec.Printer
{
    /// <summary>
    /// An RGB colour compared component by component and convertible to a System.Drawing colour.
    /// </summary>
    public struct Color
    {
        private readonly int m_r;
        private readonly int m_g;
        private readonly int m_b;

        public Color(int r, int g, int b)
        {
            m_r = r;
            m_g = g;
            m_b = b;
        }

        internal System.Drawing.Color ToSystemColor()
        {
            return System.Drawing.Color.FromArgb(m_r, m_g, m_b);
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.m_r == b.m_r && a.m_g == b.m_g && a.m_b == b.m_b;
        }

        public static bool operator !=(Color a, Color b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }

        public override int GetHashCode()
        {
            return (m_r << 16) | (m_g << 8) | m_b;
        }
    }
}
