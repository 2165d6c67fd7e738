using System;

namespace BusinessSolutions.Intermec.Gui.Controls
{
    /// <summary>
    /// GuiLib's button, with Click as a plain EventHandler.
    /// </summary>
    public class Button : GuiLib.Button
    {
        public new event EventHandler Click;

        public Button()
        {
            base.Click += (sender, args) =>
            {
                if (Click != null)
                    Click(this, args);
            };
        }

        /// <summary>
        /// Like FormatButton(caption, value), but pads to the given width instead of
        /// MaxButtonTextLen; nothing is cut when the two are longer.
        /// </summary>
        public static string FormatButton(string caption, string value, int width)
        {
            var padLen = width - caption.Length - value.Length;
            return caption + new string(' ', padLen > 0 ? padLen : 0) + value;
        }
    }
}
