using ZXing;

namespace SimplePacking.Label
{
    /// <summary>
    /// Barcode helpers of the label editor.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The symbology the sticker draws a printer barcode type with; null for types it can't
        /// draw (they show as a frame with the type name). Variants draw as their base code.
        /// </summary>
        public static BarcodeFormat? BarcodeTypeConverter(string barcodeType)
        {
            switch (barcodeType)
            {
                case "AZTEC": return BarcodeFormat.AZTEC;
                case "CODABAR": return BarcodeFormat.CODABAR;
                case "CODE39": case "CODE39A": case "CODE39C": case "HIBC39": return BarcodeFormat.CODE_39;
                case "CODE93": return BarcodeFormat.CODE_93;
                case "CODE128": case "CODE128A": case "CODE128B": case "CODE128C": case "HIBC128": case "ISBT128":
                case "EAN128": case "EAN128A": case "EAN128B": case "EAN128C": case "UCC128": return BarcodeFormat.CODE_128;
                case "DATAMATRIX": case "ISBTDM": return BarcodeFormat.DATA_MATRIX;
                case "EAN8": case "EAN8_CC": return BarcodeFormat.EAN_8;
                case "EAN13": case "EAN13_CC": return BarcodeFormat.EAN_13;
                case "INT2OF5": case "INT2OF5C": case "I2OF5A": case "DUN": case "UPCSCC": return BarcodeFormat.ITF;
                case "MSI": return BarcodeFormat.MSI;
                case "PDF417": case "MICROPDF417": return BarcodeFormat.PDF_417;
                case "PLESSEY": return BarcodeFormat.PLESSEY;
                case "QRCODE": return BarcodeFormat.QR_CODE;
                case "UPCA": case "UPCA_CC": return BarcodeFormat.UPC_A;
                case "UPCE": case "UPCE_CC": return BarcodeFormat.UPC_E;
                default: return null;
            }
        }
    }
}
