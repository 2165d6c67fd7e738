/*
 * Defines a symbol label whose shape is built from SVG bytes held in SymbolData. The bytes
 * themselves are serialized, and the shape is rebuilt from them on load, so no shape Id lookup is
 * involved.
 */
using Common.Fonts;
using Common.Utils;
using DevExpress.Diagram.Core;
using DevExpress.XtraPrinting;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Common.Labels
{
    /// <summary>
    /// Класс фигуры "Символ"
    /// </summary>
    [Serializable]
    public class SymbolLabel : BaseShapeLabel
    {
        private byte[] m_symbolData = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        public SymbolLabel()
        {
            MinSize = new System.Drawing.SizeF(0.5f, 1);
        }

        /// <summary>
        /// Данные фигуры
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public byte[] SymbolData
        {
            get { return m_symbolData; }
            set
            {
                // Reference comparison: assigning the same array skips the rebuild, while an equal
                // copy still rebuilds the shape.
                if (m_symbolData == value)
                    return;

                m_symbolData = value;
                CreateShapeDescription();
            }
        }

        /// <summary>
        /// Создание фигуры
        /// </summary>
        private void CreateShapeDescription()
        {
            using (MemoryStream stream = new MemoryStream(SymbolData))
            {
                // Fresh GUIDs for the id and name give each rebuilt shape its own identity, even
                // for identical SVG bytes.
                ShapeDescription description = ShapeDescription.CreateSvgShape(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), stream);
                Shape = description;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("SymbolData", SymbolData);

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Reconstruct from serialization information.
        /// </summary>
        /// <param name="info">Serialization info from the objectt that serialized this object.</param>
        /// <param name="context">Context.</param>
        public SymbolLabel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // A missing entry, or SVG data that cannot be turned into a shape, is logged;
            // deserialization does not fail and the label gets no rebuilt shape.
            try
            {
                SymbolData = (byte[])info.GetValue("SymbolData", typeof(byte[]));
            }
            catch (Exception ex)
            {
                BSLogs.Logger.Error(ex);
            }

            // Set again here because this constructor does not run the parameterless one that sets
            // it.
            MinSize = new System.Drawing.SizeF(0.5f, 1);
        }
    }
}
