/*
 * Defines an image field label whose picture is held as a byte array and can be replaced by the
 * result of a formula. The Formula setter builds an NCalc expression and attaches the shared
 * custom-function handler. Draw later evaluates that expression and, when it yields a byte array
 * of at least two bytes, overwrites the stored image. The formula and the image bytes go through
 * custom serialization. Both editable properties raise plain and extended change notifications
 * that carry the previous value.
 */
using Common.Fonts;
using Common.Formula;
using Common.Formula.FormulaEditor;
using Common.Utils;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraPrinting;
using System;
using System.Linq;
using System.Runtime.Serialization;
using Utils8;
using System.Windows;
using System.CodeDom;
using System.Drawing.Design;
using DevExpress.Diagram.Core;
using DevExpress.Utils.Editors;
using DevExpress.XtraDiagram;
using System.Drawing;
using System.ComponentModel;

using NCalc;
using BSLogs;

namespace Common.Labels
{
    /// <summary>
    /// Класс фигуры "Поле изображения"
    /// </summary>
    [Serializable]
    public class ImageLabel : BaseImageLabel
    {
        private string m_formula;
        private Expression m_expression;

        /// <summary>
        /// Writes the formula text and raw image bytes before the base fields; the deserialization
        /// constructor reads back the same two keys.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("Formula", Formula);
            info.AddValue("Image", Image);

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Reconstruct from serialization information.
        /// </summary>
        /// <param name="info">Serialization info from the objectt that serialized this object.</param>
        /// <param name="context">Context.</param>
        public ImageLabel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Assigned through the property, so the expression is rebuilt and its function handler
            // attached during deserialization.
            Formula = info.GetString("Formula");

            Image = (byte[])info.GetValue("Image", typeof(byte[]));
        }

        public ImageLabel()
        {
        }

        /// <summary>
        /// Формула вычисляющая значение для поля
        /// </summary>
        [Browsable(true)]
        [DisplayName("Формула")]
        [Description("Формула по которой вычисляется значение поля изображения")]
        [Editor(typeof(FormulaUIEditor), typeof(UITypeEditor))]
        public string Formula
        {
            get => m_formula;
            set
            {
                if (value == m_formula)
                    return;

                var prevValue = m_formula;
                m_formula = value;

                // Null or empty text leaves no expression; Draw tests the formula text before it
                // touches the expression.
                m_expression = String.IsNullOrEmpty(m_formula) ? null : new Expression(m_formula);
                if (m_expression != null)
                    m_expression.EvaluateFunction += Functions.EvaluateFunction;

                OnPropertyChanged("Formula");
                OnPropertyChangedEx("Formula", prevValue, value);
            }
        }

        [Browsable(true)]
        [DisplayName("Изображение")]
        [Description("Изображение")]
        public Image ImageImageLabel
        {
            get
            {
               // Decodes the stored bytes on each read rather than caching an Image.
               return Utils.ImageFromByteArray(Image);
            }
            set
            {
                // The assigned picture is copied into a Bitmap, converted to another pixel format
                // and encoded as BMP before it is stored.
                byte[] imageBytes = Utils.ImageToByteArray(Utils.ConvertImageToBitPerPixelFormat(new System.Drawing.Bitmap(value)), System.Drawing.Imaging.ImageFormat.Bmp);
                if (imageBytes == Image)
                    return;

                // The previous picture is decoded before the bytes are replaced, so the extended
                // notification can carry both images.
                var prevValue = Utils.ImageFromByteArray(Image);
                Image = imageBytes;

                OnPropertyChanged("ImageImageLabel");
                OnPropertyChangedEx("ImageImageLabel", prevValue, Utils.ImageFromByteArray(Image));
            }
        }

        /// <summary>
        /// Вычисление изображения по формуле, если она задана
        /// </summary>
        public override void Draw(int? dpi)
        {
            // Whitespace-only formulas are skipped, and the expression must parse without errors
            // before it is evaluated.
            if (!String.IsNullOrWhiteSpace(m_formula) && !m_expression.HasErrors())
            {
                byte[] resultImage;
                try
                {
                    // The as cast turns any result that is not a byte array into null.
                    resultImage = m_expression.Evaluate() as byte[];
                }
                catch (Exception)
                {
                    // Evaluation failures are swallowed, so drawing goes on with the current
                    // image.
                    return;
                }
                // Errors, results other than byte[] and results of zero or one byte leave the
                // current image as it is.
                if (resultImage == null || resultImage.Length <= 1)
                    return;
                Image = resultImage;
            }
        }
    }
}
