// Stands in for the Intermec printer SDK (a device): the printer's resident fonts ("Univers", "Andale Mono Bold",
// "CG Times", ...) mapped onto this machine's fonts of the same kind, and the fonts installed into /home/user/fonts.
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;

namespace Intermec.Printer
{
    internal static class Fonts
    {
        public const string InstalledFontsFolder = "/home/user/fonts";

        private static readonly object Sync = new object();
        private static readonly Bitmap MeasureBitmap = new Bitmap(1, 1);
        private static readonly Graphics MeasureGraphics = Graphics.FromImage(MeasureBitmap);
        private static readonly System.Collections.Generic.Dictionary<string, Font> Cache = new System.Collections.Generic.Dictionary<string, Font>();
        private static PrivateFontCollection s_installed;
        private static string s_installedStamp;
        private static DateTime s_checked;

        /// <summary>A font of the given name and height in pixels (at least 1); shared, so not to be disposed.</summary>
        public static Font Get(string name, float pixelHeight)
        {
            name = name ?? string.Empty;
            pixelHeight = Math.Max(1f, pixelHeight);
            lock (Sync)
            {
                var installed = Installed();
                var key = name + "|" + pixelHeight;
                Font font;
                if (!Cache.TryGetValue(key, out font))
                {
                    var style = name.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0 ? FontStyle.Bold : FontStyle.Regular;
                    font = new Font(Family(name, installed), pixelHeight, style, GraphicsUnit.Pixel);
                    Cache[key] = font;
                }
                return font;
            }
        }

        /// <summary>The extent that a string drawn with this font takes, as Graphics.MeasureString gives it.</summary>
        public static SizeF Measure(string text, Font font)
        {
            lock (Sync)
            {
                return MeasureGraphics.MeasureString(text ?? string.Empty, font);
            }
        }

        /// <summary>The extent of a string drawn with the given format (the display draws without GDI+'s padding).</summary>
        public static SizeF Measure(string text, Font font, StringFormat format)
        {
            lock (Sync)
            {
                return MeasureGraphics.MeasureString(text ?? string.Empty, font, PointF.Empty, format);
            }
        }

        private static FontFamily Family(string name, PrivateFontCollection installedFonts)
        {
            var installed = installedFonts.Families.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (installed != null)
                return installed;
            var lower = name.ToLowerInvariant();
            if (lower.Contains("mono") || lower.Contains("gothic") || lower.Contains("ocr"))
                return FontFamily.GenericMonospace;
            if (lower.Contains("times") || lower.Contains("schoolbook"))
                return FontFamily.GenericSerif;
            return FontFamily.GenericSansSerif;
        }

        /// <summary>
        /// The .ttf files in InstalledFontsFolder, loaded again (and the font cache emptied) when the folder's files
        /// change; the folder is looked at no more than once a second.
        /// </summary>
        private static PrivateFontCollection Installed()
        {
            if (s_installed != null && DateTime.UtcNow - s_checked < TimeSpan.FromSeconds(1))
                return s_installed;
            s_checked = DateTime.UtcNow;
            var files = Directory.Exists(InstalledFontsFolder)
                ? Directory.GetFiles(InstalledFontsFolder).Where(f => f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f).ToArray()
                : new string[0];
            var stamp = string.Join("|", files.Select(f => f + File.GetLastWriteTimeUtc(f).Ticks));
            if (s_installed == null || stamp != s_installedStamp)
            {
                var collection = new PrivateFontCollection();
                foreach (var file in files)
                {
                    try
                    {
                        collection.AddFontFile(file);
                    }
                    catch (Exception)
                    {
                        // a file that is no font is passed over
                    }
                }
                s_installed = collection;
                s_installedStamp = stamp;
                Cache.Clear();
            }
            return s_installed;
        }
    }
}
