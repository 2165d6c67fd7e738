namespace BusinessSolutions.Intermec.Gui.Controls
{
    /// <summary>
    /// A named display colour; it hands on to the printer's Color.
    /// </summary>
    public sealed class Color
    {
        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color Green = new Color(0, 255, 0);
        public static readonly Color Red = new Color(255, 0, 0);

        internal readonly global::Intermec.Printer.Color Value;

        private Color(int r, int g, int b)
        {
            Value = new global::Intermec.Printer.Color(r, g, b);
        }
    }
}
