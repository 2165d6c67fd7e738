/*
 * Declares a font service contract: list family names, build fonts, and fetch or register raw font
 * bytes by family.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SimplePacking.Fonts
{
    public interface IFontsService
    {
        IList<string> FontFamilies { get; }
        Font MakeFont(string family, float emSize);

        byte[] GetFontDataByName(string family);

        void CleanKnownFonts();

        void SetKnownFont(string family, byte[] data);
    }
}
