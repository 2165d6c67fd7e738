namespace SimplePacking.Label.Sticker
{
    /// <summary>
    /// The resolution label coordinates are counted in. Items and template sizes are printer dots
    /// (Project sizes templates at 8 dots per mm for 203 dpi, 12 otherwise, and the printer prints
    /// X and Y as dots), so it is the open project's printer DPI; the sticker draws one dot as one
    /// screen pixel at scale 1.
    /// </summary>
    public static class Utils
    {
        private const int DefaultDpi = 203;

        public static float GetDpiX()
        {
            return Sticker.Current?.LabelEditor?.Project?.ProjectSettings.Dpi ?? DefaultDpi;
        }

        public static float GetDpiY()
        {
            return GetDpiX();
        }
    }
}
