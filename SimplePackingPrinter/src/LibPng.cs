using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SimplePackingPrinter
{
    /// <summary>
    /// Writes 1-bit images as PNG files (through System.Drawing).
    /// </summary>
    internal static class LibPng
    {
        /// <summary>
        /// bits holds height rows of bytesPerLine bytes, a pixel per bit with the most significant
        /// bit first; a set bit is white, a clear bit black.
        /// </summary>
        public static void RenderToFile(byte[] bits, uint width, uint height, uint bytesPerLine, string path)
        {
            using (var bitmap = new Bitmap((int)width, (int)height, PixelFormat.Format1bppIndexed))
            {
                var palette = bitmap.Palette;
                palette.Entries[0] = Color.Black;
                palette.Entries[1] = Color.White;
                bitmap.Palette = palette;

                var data = bitmap.LockBits(new Rectangle(0, 0, (int)width, (int)height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
                int rowBytes = ((int)width + 7) / 8;
                for (int row = 0; row < height; row++)
                    Marshal.Copy(bits, row * (int)bytesPerLine, data.Scan0 + row * data.Stride, rowBytes);
                bitmap.UnlockBits(data);
                bitmap.Save(path, ImageFormat.Png);
            }
        }
    }
}
