/*
 * Turns the item's current value into a ZXing module matrix and draws it. Matrix encodes the value
 * only when it differs from the last one it saw and keeps the result, and both ContentSize and
 * DrawContent read it, so the size on the sticker follows the encoded value. Changing Type on the
 * item picks the symbology again through the label Utils converter and clears the remembered
 * value. A value that is blank, has no symbology or fails to encode is drawn as a gray frame
 * showing the type name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Common;
using Common.Label;
using System.Drawing.Design;
using SimplePacking.Formula;
using ZXing;
using ZXing.Common;

namespace SimplePacking.Label.Sticker.Views.Barcodes
{
    /// <summary>
    /// Draws the barcode of the formula's value: one module is BarWidthNarrow label pixels wide;
    /// a linear code is Height high, a 2D code square modules.
    /// </summary>
    public class BarcodeLabelItemView : BaseView
    {
        /// <summary>
        /// A margin of 0 leaves the quiet zone out of the matrix, so every column is a module and
        /// the drawn width is exactly the modules times Module.
        /// </summary>
        private static readonly Dictionary<EncodeHintType, object> mS_hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 0 } };
        private readonly BarcodeLabelItem m_item;
        /// <summary>
        /// Null means the current Type has no symbology the sticker can draw, and Matrix then stays
        /// null.
        /// </summary>
        private BarcodeFormat? m_format;
        /// <summary>
        /// The value the current m_matrix was made from; Matrix compares it with the item's value
        /// by string equality to decide whether to encode again.
        /// </summary>
        private string m_encodedValue;
        private BitMatrix m_matrix;

        public BarcodeLabelItemView(Project project, BarcodeLabelItem barcodeLabelItem, BarcodeFormat? format) : base(project, barcodeLabelItem)
        {
            m_item = barcodeLabelItem;
            m_format = format;
            // Fires for the item's own changes, which BaseView forwards, so a Type set through the
            // grid or elsewhere both land here.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(BarcodeLabelItem.Type))
                {
                    m_format = global::SimplePacking.Label.Utils.BarcodeTypeConverter(m_item.Type);
                    // Clearing the remembered value makes the next Matrix read encode a non-null
                    // value again with the new format.
                    m_encodedValue = null;
                }
            };
        }

        [Category("Штрихкод"), DisplayName("Тип"), TypeConverter(typeof(BarcodeLabelItem.Barcodes))]
        public string Type
        {
            get => m_item.Type;
            set => m_item.Type = value;
        }

        [Category("Штрихкод"), DisplayName("Формула"), Editor(typeof(FormulaUIEditor), typeof(UITypeEditor))]
        public string Formula
        {
            get => m_item.Formula;
            set => m_item.Formula = value;
        }

        [Category("Штрихкод"), UnitDisplayName("Высота"), TypeConverter(typeof(PointToUnitTypeConverterY))]
        public int Height
        {
            get => m_item.Height;
            set => m_item.Height = value;
        }

        [Category("Штрихкод"), DisplayName("Узкий модуль")]
        public int BarWidthNarrow
        {
            get => m_item.BarWidthNarrow;
            set => m_item.BarWidthNarrow = value;
        }

        [Category("Штрихкод"), DisplayName("Широкий модуль")]
        public int BarWidthWide
        {
            get => m_item.BarWidthWide;
            set => m_item.BarWidthWide = value;
        }

        /// <summary>
        /// Clamped so a BarWidthNarrow of 0 or below still draws one pixel per module instead of
        /// nothing.
        /// </summary>
        private int Module => Math.Max(1, m_item.BarWidthNarrow);

        /// <summary>
        /// The modules of the current value, or null when the value can't be drawn as this type.
        /// </summary>
        private BitMatrix Matrix
        {
            get
            {
                var value = m_item.Value;
                if (value == m_encodedValue)
                    return m_matrix;
                m_encodedValue = value;
                m_matrix = null;
                if (m_format.HasValue && !string.IsNullOrWhiteSpace(value))
                {
                    try
                    {
                        // Width and height of 1 ask for the smallest output, and IsLinear counts
                        // on a linear code coming back one row high.
                        m_matrix = new MultiFormatWriter().encode(value, m_format.Value, 1, 1, mS_hints);
                    }
                    catch (Exception)
                    {
                        // Not encodable as this type: drawn as a frame.
                    }
                }
                return m_matrix;
            }
        }

        /// <summary>
        /// A linear code is one row of modules that is stretched to Height when drawn; a 2D code
        /// has more than one row.
        /// </summary>
        private bool IsLinear(BitMatrix matrix) => matrix.Height == 1;

        /// <summary>
        /// The width follows the value and the module; only a linear code's height is free.
        /// </summary>
        public override void Resize(int dx, int dy)
        {
            // dx is ignored because the width is set by the value and the module; for a 2D code
            // the changed Height is stored but ContentSize does not use it.
            Height = Math.Max(1, Height + dy);
        }

        protected override Size ContentSize
        {
            get
            {
                var matrix = Matrix;
                if (matrix == null)
                    return new Size(100, Math.Max(10, m_item.Height));
                // For example a 95-module EAN-13 at BarWidthNarrow 2 is 190 wide and Height high,
                // and a 21 by 21 QR code at 3 is 63 by 63.
                return new Size(matrix.Width * Module, IsLinear(matrix) ? m_item.Height : matrix.Height * Module);
            }
        }

        protected override void DrawContent(Graphics g)
        {
            var matrix = Matrix;
            if (matrix == null)
            {
                var size = ContentSize;
                // One pixel less than the size keeps the right and bottom lines inside the content
                // box.
                g.DrawRectangle(Pens.Gray, 0, 0, size.Width - 1, size.Height - 1);
                g.DrawString(m_item.Type, SystemFonts.DefaultFont, Brushes.Gray, 2, 2);
                return;
            }
            // Cells are placed Module apart in both directions; a linear code's single row is
            // drawn Height high, a 2D code's cells as squares.
            var height = IsLinear(matrix) ? m_item.Height : Module;
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    if (matrix[x, y])
                        g.FillRectangle(Brushes.Black, x * Module, y * Module, Module, height);
        }
    }
}
