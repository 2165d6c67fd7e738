using Common;
using Common.Label;
using ZXing;

namespace SimplePacking.Label.Sticker.Views.Barcodes
{
    public static class BarcodesTypes
    {
        /// <summary>
        /// The view of a barcode item drawn as the given symbology (null: a frame with the type).
        /// </summary>
        public static BaseView BarcodeType(Project project, BarcodeFormat? format, Sticker sticker, BarcodeLabelItem barcodeLabelItem)
        {
            return new BarcodeLabelItemView(project, barcodeLabelItem, format);
        }
    }
}
