/*
 * Turns the caller's QR options into ZXing.Net encode hints, and the SymbolEncoder base encodes
 * with them. The quiet zone, error correction level and GS1 flag are always set, while a fixed
 * version is set only when one is asked for.
 */
using System.Collections.Generic;
using ZXing;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

namespace SimplePackingPrinter.Print.BarcodeEncoders.Encoders
{
    /// <summary>
    /// QR Code (ISO 18004) on ZXing.Net's QRCodeWriter.
    /// </summary>
    public class QRCodeEncoder : SymbolEncoder
    {
        /// <param name="quietZone">Light modules around the symbol.</param>
        /// <param name="version">The symbol version (size), 1 to 40; 0 for the smallest that fits.</param>
        public QRCodeEncoder(Symbology symbology, string value, int quietZone, QRCodeErrorLevel errorLevel, int version, EncodingMode encodingMode)
            : base(value, new QRCodeWriter(), BarcodeFormat.QR_CODE, Hints(quietZone, errorLevel, version, encodingMode))
        {
        }

        private static IDictionary<EncodeHintType, object> Hints(int quietZone, QRCodeErrorLevel errorLevel, int version, EncodingMode encodingMode)
        {
            var hints = new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.MARGIN, quietZone },
                { EncodeHintType.ERROR_CORRECTION, ErrorLevel(errorLevel) },
                { EncodeHintType.GS1_FORMAT, encodingMode == EncodingMode.GS1 }
            };
            // A version of 0 or below leaves QR_VERSION out, so the writer picks the smallest
            // version that holds the value at the chosen level. For example, a version of 5 fixes
            // a 37×37-module symbol, since the size is 17 + 4 × 5 modules.
            if (version > 0)
                hints.Add(EncodeHintType.QR_VERSION, version);
            return hints;
        }

        /// <summary>
        /// Any value other than Low, Quartile or High gives level M. The QR levels L, M, Q and H
        /// recover about 7%, 15%, 25% and 30% of the codewords, so a higher level makes a larger
        /// symbol for the same value.
        /// </summary>
        private static ErrorCorrectionLevel ErrorLevel(QRCodeErrorLevel errorLevel)
        {
            switch (errorLevel)
            {
                case QRCodeErrorLevel.Low:
                    return ErrorCorrectionLevel.L;
                case QRCodeErrorLevel.Quartile:
                    return ErrorCorrectionLevel.Q;
                case QRCodeErrorLevel.High:
                    return ErrorCorrectionLevel.H;
                default:
                    return ErrorCorrectionLevel.M;
            }
        }
    }
}
