using System.Collections.Generic;
using System.Linq;
using ZXing;
using ZXing.Common;

namespace SimplePackingPrinter.Print.BarcodeEncoders.Encoders
{
    /// <summary>
    /// One row of a 2D symbol: a byte per module, 1 for a dark module and 0 for a light one.
    /// </summary>
    public class SymbolRow
    {
        private readonly byte[] m_data;

        internal SymbolRow(byte[] data)
        {
            m_data = data;
        }

        public int ModuleCount
        {
            get { return m_data.Length; }
        }

        public byte[] GetRowData()
        {
            return m_data;
        }
    }

    /// <summary>
    /// Encodes a value into the modules of a 2D symbol; the encoding is handed on to a ZXing.Net
    /// writer, asked for one pixel per module.
    /// </summary>
    public abstract class SymbolEncoder
    {
        private readonly string m_value;
        private readonly Writer m_writer;
        private readonly BarcodeFormat m_format;
        private readonly IDictionary<EncodeHintType, object> m_hints;

        protected SymbolEncoder(string value, Writer writer, BarcodeFormat format, IDictionary<EncodeHintType, object> hints)
        {
            m_value = value;
            m_writer = writer;
            m_format = format;
            m_hints = hints;
        }

        /// <summary>
        /// The symbol's rows from top to bottom, quiet zone included.
        /// </summary>
        public List<SymbolRow> EncodeData()
        {
            BitMatrix matrix = m_writer.encode(m_value, m_format, 0, 0, m_hints);
            return Enumerable.Range(0, matrix.Height)
                .Select(y => new SymbolRow(Enumerable.Range(0, matrix.Width).Select(x => matrix[x, y] ? (byte)1 : (byte)0).ToArray()))
                .ToList();
        }
    }
}
