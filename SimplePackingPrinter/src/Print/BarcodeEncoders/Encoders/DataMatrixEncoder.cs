using System.Collections.Generic;
using ZXing;
using ZXing.Datamatrix;
using ZXing.Datamatrix.Encoder;

namespace SimplePackingPrinter.Print.BarcodeEncoders.Encoders
{
    public enum DataMatrixSize
    {
        /// <summary>The smallest size that holds the value.</summary>
        Automatic
    }

    /// <summary>
    /// Data Matrix (ECC200) on ZXing.Net's DataMatrixWriter.
    /// </summary>
    public class DataMatrixEncoder : SymbolEncoder
    {
        /// <param name="square">Only square symbols.</param>
        /// <param name="rectangular">Only rectangular symbols.</param>
        /// <param name="quietZone">Light modules around the symbol.</param>
        public DataMatrixEncoder(Symbology symbology, string value, DataMatrixSize size, bool square, bool rectangular, int quietZone, EncodingMode encodingMode)
            : base(value, new DataMatrixWriter(), BarcodeFormat.DATA_MATRIX, new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.DATA_MATRIX_SHAPE, square ? SymbolShapeHint.FORCE_SQUARE : rectangular ? SymbolShapeHint.FORCE_RECTANGLE : SymbolShapeHint.FORCE_NONE },
                { EncodeHintType.MARGIN, quietZone },
                { EncodeHintType.GS1_FORMAT, encodingMode == EncodingMode.GS1 }
            })
        {
        }
    }
}
