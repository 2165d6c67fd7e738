/*
 * Defines a line label whose geometry comes from SVG bytes: assigning SymbolData rebuilds the
 * label's shape through the diagram library's SVG shape factory.
 */
using Common.Fonts;
using Common.Utils;
using DevExpress.Diagram.Core;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using System.IO;
using Utils8;
using System.Windows;
using System.CodeDom;
using System.Drawing;

namespace Common.Labels
{
    /// <summary>
    /// Класс фигуры "Линия"
    /// </summary>
    public class LineLabel : BaseShapeLabel
    {
        private byte[] m_symbolData = null;

        /// <summary>
        /// Данные фигуры
        /// </summary>
        public byte[] SymbolData
        {
            get {  return m_symbolData; }
            // Every assignment rebuilds the shape, even when the same array is assigned again.
            set
            {
                m_symbolData = value;
                DrawShape();
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public LineLabel()
        {
            MinSize = new System.Drawing.SizeF(0.5f, 1);
        }

        /// <summary>
        /// Создание фигуры на основе данных svg
        /// </summary>
        private void DrawShape()
        {
            // Null data is ignored, so the previously set shape stays in place.
            if (SymbolData != null)
            {
                using (MemoryStream stream = new MemoryStream(SymbolData))
                {
                    // Every line uses one fixed id and name, while SymbolLabel generates fresh
                    // ones for each build.
                    ShapeDescription description = ShapeDescription.CreateSvgShape("Линия", "Линия", stream);
                    SetShape(description);
                }
            }
        }
    }
}
