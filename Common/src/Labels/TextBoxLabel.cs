/*
 * Defines a text field label whose text is computed from an NCalc formula, with its font, text
 * colour, background, border, alignment and shape. The Formula setter rebuilds the expression and
 * announces a Content change. Content evaluates the expression on each read and returns a
 * placeholder message instead of throwing. Alignment presents the DevExpress horizontal and
 * vertical text options as one combined TextAlignment value, and ForeColor narrows the appearance
 * colour to white, black or transparent. Custom serialization stores the formula, colours,
 * alignment, border width, font settings and shape, with the shape kept by Id and restored from
 * Utils.ShapeDescriptions.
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
    /// Класс фигуры "Текстовое поле"
    /// </summary>
    [Serializable]
    public class TextBoxLabel : BaseShapeLabel
    {
        private string m_formula;
        private Expression m_expression;

        /// <summary>
        /// Saves the shape by its Id (null when no shape is set).
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Alignment is saved as the combined TextAlignment value, so the two separate axis
            // properties need no entries of their own.
            info.AddValue("Formula", Formula);
            info.AddValue("ForeColor", Appearance.ForeColor);
            info.AddValue("BackColor", Appearance.BackColor);
            info.AddValue("Alignment", Alignment);
            info.AddValue("Id", ShapeTextBoxLabel?.Id);
            info.AddValue("BorderWidth", BorderWidth);
            // Read back inside a try block in the deserialization constructor, so data without
            // this entry still loads.
            info.AddValue("FontEx", FontEx);

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Extended font settings, kept apart from Appearance.Font and hidden from the property
        /// grid.
        /// </summary>
        private FontEx m_fontEx = new FontEx();
        /// <summary>
        /// Holds the last colour seen or set through ForeColor; the setter reports it as the
        /// previous value in its change notification.
        /// </summary>
        private LabelItemColorEnum m_foreColor = LabelItemColorEnum.Black;

        /// <summary>
        /// Reconstruct from serialization information.
        /// </summary>
        /// <param name="info">Serialization info from the objectt that serialized this object.</param>
        /// <param name="context">Context.</param>
        public TextBoxLabel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Goes through the property, so the expression is rebuilt and change notifications are
            // raised during deserialization.
            Formula = info.GetString("Formula");
            Appearance.ForeColor = (System.Drawing.Color)info.GetValue("ForeColor", Appearance.ForeColor.GetType());
            Appearance.BackColor = (System.Drawing.Color)info.GetValue("BackColor", Appearance.BackColor.GetType());
            // Setting Alignment splits the stored value back into horizontal and vertical options.
            Alignment = (TextAlignment)info.GetValue("Alignment", Alignment.GetType());
            var shapeId = info.GetString("Id");
            // An unknown or null Id leaves the shape null.
            ShapeTextBoxLabel = Utils.ShapeDescriptions().FirstOrDefault(x => x.Id == shapeId);


            // Border colour is not serialized, so it is reset to black as in the default
            // constructor.
            Appearance.BorderColor = System.Drawing.Color.Black;
            // Set through the property, which raises notifications only when the stored size
            // differs from the current one.
            BorderWidth = info.GetInt32("BorderWidth");

            try
            {
                // A missing or unreadable entry is logged, and the FontEx created by the field
                // initializer is kept.
                FontEx = (FontEx)info.GetValue("FontEx", FontEx.GetType());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TextBoxLabel()
        {
            // Defaults: transparent background, black text, border size 0 and a black border
            // colour.
            Appearance.BackColor = System.Drawing.Color.Transparent;
            Appearance.ForeColor = System.Drawing.Color.Black;
            Appearance.BorderSize = 0;
            Appearance.BorderColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// Формула, по которой вычисляется текст поля
        /// </summary>
        [Browsable(true)]
        [DisplayName("Формула")]
        [Description("Формула по которой вычисляется значение текстового поля")]
        [Editor(typeof(FormulaUIEditor), typeof(UITypeEditor))]
        public string Formula
        {
            get => m_formula;
            set
            {
                // Unchanged text returns early without rebuilding the expression.
                if (value == m_formula)
                    return;

                var prevValue = m_formula;
                m_formula = value;

                // Null or empty text leaves no expression, and Content reports that case with a
                // placeholder message.
                m_expression = String.IsNullOrEmpty(m_formula) ? null : new Expression(m_formula);
                if (m_expression != null)
                    m_expression.EvaluateFunction += Functions.EvaluateFunction;

                OnPropertyChanged("Formula");
                OnPropertyChangedEx("Formula", prevValue, value);
                // Content depends on the formula, so listeners are told that it changed as well.
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// Текст текстового поля (по формуле)
        /// </summary>
        public override string Content
        {
            get {
                // Each failure path returns a quoted message instead of text: no expression, a
                // formula with parse errors, a null or whitespace result, or an exception during
                // evaluation.
                if (m_expression == null)
                    return "'Нет формулы либо результата вычисления формулы'";

                if (m_expression.HasErrors())
                    return "'Есть ошибки в формуле'";

                try
                {
                    // Evaluated on every read; nothing is cached.
                    var exp = m_expression.Evaluate();
                    if (exp == null || String.IsNullOrWhiteSpace(exp.ToString()))
                        return "'Нет формулы либо результата вычисления формулы'";

                    // Any non-empty result is shown through its ToString, so numbers are formatted
                    // with the current culture.
                    return exp.ToString();
                }
                catch (Exception)
                {
                    // Evaluation exceptions become a message, so reading Content does not throw
                    // from evaluation.
                    return "'Ошибки в вычислении значения формулы'";
                }
            }
        }
            
    
        /// <summary>
        /// Шрифт текстового поля
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Шрифт")]
        [System.ComponentModel.Description("Шрифт текста")]
        public System.Drawing.Font Font
        {
            // Reads and writes Appearance.Font directly, so the font is kept with the other
            // appearance settings.
            get => Appearance.Font;
            set
            {
                // Reference comparison of Font objects; an equal but distinct Font still counts as
                // a change.
                if (value == Appearance.Font)
                    return;

                var prevValue = Appearance.Font;
                Appearance.Font = value;

                OnPropertyChanged("Font");
                OnPropertyChangedEx("Font", prevValue, value);
            }
        }

        /// <summary>
        /// Расширенный шрифт текстового поля
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public FontEx FontEx
        {
            get => m_fontEx;
            set
            {
                // Plain assignment with no change notification.
                m_fontEx = value;
            }
        }

        /// <summary>
        /// Цвет текста 
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Цвет текста")]
        [System.ComponentModel.Description("Цвет текста. Может быть белый и черный")]
        [System.ComponentModel.TypeConverter(typeof(Label2024EnumConverter))]
        public LabelItemColorEnum ForeColor
        {
            get
            {
                // Maps the appearance colour to the enum and refreshes the cache; any colour other
                // than white, black or transparent reads as Transparent without updating the
                // cache.
                if(Appearance.ForeColor == System.Drawing.Color.White)
                {
                    m_foreColor = LabelItemColorEnum.White;
                    return LabelItemColorEnum.White;
                }
                else
                    if(Appearance.ForeColor == System.Drawing.Color.Black)
                    {
                        m_foreColor = LabelItemColorEnum.Black;
                        return LabelItemColorEnum.Black;
                    }
                else
                        if (Appearance.ForeColor == System.Drawing.Color.Transparent)
                {
                    m_foreColor = LabelItemColorEnum.Transparent;
                    return LabelItemColorEnum.Transparent;
                }
                return LabelItemColorEnum.Transparent;
            }
            set
            {
                // Reading the getter brings the cached m_foreColor up to the Appearance colour.
                if (value == ForeColor)
                    return; 

                // Example: with white text, assigning Black records White as the previous value
                // and sets Appearance.ForeColor to Color.Black.
                LabelItemColorEnum prevValue = m_foreColor;
                m_foreColor = value;

                // Only the three enum members listed change the appearance colour; any other value
                // updates just the cache.
                switch(m_foreColor)
                {
                    case LabelItemColorEnum.White:
                        Appearance.ForeColor = System.Drawing.Color.White;
                        break;
                    case LabelItemColorEnum.Black:
                        Appearance.ForeColor = System.Drawing.Color.Black;
                        break;
                    case LabelItemColorEnum.Transparent:
                        Appearance.ForeColor = System.Drawing.Color.Transparent;
                        break;
                }

                OnPropertyChanged("ForeColor");
                OnPropertyChangedEx("ForeColor", prevValue, value);
            }
        }

        /// <summary>
        /// Получение значения выравнивания текста по горизонтали и по вертикали
        /// </summary>
        private TextAlignment HVAlignmebtToTextAlignment()
        {
            // Each of the nine horizontal and vertical combinations maps to one TextAlignment; any
            // other combination, such as a Default option, falls back to TopLeft.
            if(Appearance.TextOptions.HAlignment == HorzAlignment.Near &&
               Appearance.TextOptions.VAlignment == VertAlignment.Top)
            {
                return TextAlignment.TopLeft;
            }
            else
                if(Appearance.TextOptions.HAlignment == HorzAlignment.Center &&
                   Appearance.TextOptions.VAlignment == VertAlignment.Top)
                {
                      return TextAlignment.TopCenter;
                }
            else
                    if (Appearance.TextOptions.HAlignment == HorzAlignment.Far &&
                       Appearance.TextOptions.VAlignment == VertAlignment.Top)
                {
                        return TextAlignment.TopRight;
                }
            else
                        if (Appearance.TextOptions.HAlignment == HorzAlignment.Near &&
                           Appearance.TextOptions.VAlignment == VertAlignment.Center)
                {
                      return TextAlignment.MiddleLeft;
                }
            else
                            if (Appearance.TextOptions.HAlignment == HorzAlignment.Center &&
                               Appearance.TextOptions.VAlignment == VertAlignment.Center)
                {
                          return TextAlignment.MiddleCenter;
                }
            else
                                if (Appearance.TextOptions.HAlignment == HorzAlignment.Far &&
                                   Appearance.TextOptions.VAlignment == VertAlignment.Center)
                {
                              return TextAlignment.MiddleRight;
                }
            else
                                    if (Appearance.TextOptions.HAlignment == HorzAlignment.Near &&
                                       Appearance.TextOptions.VAlignment == VertAlignment.Bottom)
                {
                                  return TextAlignment.BottomLeft;
                }
            else
                                        if (Appearance.TextOptions.HAlignment == HorzAlignment.Center &&
                                           Appearance.TextOptions.VAlignment == VertAlignment.Bottom)
                {
                                      return TextAlignment.BottomCenter;
                }
            else
                                            if (Appearance.TextOptions.HAlignment == HorzAlignment.Far &&
                                               Appearance.TextOptions.VAlignment == VertAlignment.Bottom)
                {
                                              return TextAlignment.BottomRight;
                }

            return TextAlignment.TopLeft;
        }
        /// <summary>
        /// Возвращает выравнивание текста по горизонтали
        /// </summary>
        private HorzAlignment TextAlignmentToHAlignment(TextAlignment textAlignment)
        {
            // Decides by the enum member's name: a name containing Left gives Near, otherwise one
            // containing Center gives Center, otherwise Far. Example: TopCenter gives Center and
            // BottomRight gives Far.
            if(textAlignment.ToString().Contains("Left"))
            {
                return HorzAlignment.Near;
            }
            else
                if(textAlignment.ToString().Contains("Center"))
                {
                    return HorzAlignment.Center;
                }

            return HorzAlignment.Far;
        }

        /// <summary>
        /// Возвращает выравнивание текста по вертикальной оси
        /// </summary>
        private VertAlignment TextAlignmentToVAlignment(TextAlignment textAlignment)
        {
            // Same name test for the vertical axis: Top gives Top, Middle gives Center, and
            // anything else gives Bottom. Example: MiddleLeft gives Center.
            if (textAlignment.ToString().Contains("Top"))
            {
                return VertAlignment.Top;
            }
            else
                if (textAlignment.ToString().Contains("Middle"))
                {
                    return VertAlignment.Center;
                }

            return VertAlignment.Bottom;
        }
        /// <summary>
        /// Выравнивание текста по горизотали и по вертикали
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Выравнивание")]
        [System.ComponentModel.Description("Выравнивание текста по горизонтали и вертикали")]
        public TextAlignment Alignment
        {
            // Recomputed from the appearance options on every read; no TextAlignment is stored.
            get => HVAlignmebtToTextAlignment();
            set
            {
                // The previous options are captured before the change, so the extended
                // notifications can report them.
                var prevHorzAlignment = Appearance.TextOptions.HAlignment;
                var prevVertAlignment = Appearance.TextOptions.VAlignment;

                var hAlignment = TextAlignmentToHAlignment(value);
                var vAlignment = TextAlignmentToVAlignment(value);

                // Returns early when both axes already match, so no notifications are raised.
                if (hAlignment == Appearance.TextOptions.HAlignment && vAlignment == Appearance.TextOptions.VAlignment)
                    return;

                Appearance.TextOptions.HAlignment = hAlignment;
                Appearance.TextOptions.VAlignment = vAlignment;

                OnPropertyChanged("Alignment");
                // The extended notifications are raised per axis under the names of the
                // HorzAlignment and VertAlignment properties, while the plain one uses Alignment.
                OnPropertyChangedEx("HorzAlignment", prevHorzAlignment, hAlignment);
                OnPropertyChangedEx("VertAlignment", prevVertAlignment, vAlignment);
            }
        }

        /// <summary>
        /// Direct access to the horizontal option without change notifications; hidden from the
        /// property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public HorzAlignment HorzAlignment
        {
            get => Appearance.TextOptions.HAlignment;
            set
            {
                Appearance.TextOptions.HAlignment = value;
            }
        }

        /// <summary>
        /// Vertical counterpart of HorzAlignment, also hidden and without notifications.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public VertAlignment VertAlignment
        {
            get => Appearance.TextOptions.VAlignment;
            set
            {
                Appearance.TextOptions.VAlignment = value;
            }
        }

        /// <summary>
        /// Фигура
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Тип фигуры")]
        [System.ComponentModel.Description("Тип фигуры текстового поля")]
        public ShapeDescription ShapeTextBoxLabel
        {
            get { return Shape; }
            set
            {
                // Reference comparison with the current shape. Serialization stores only the
                // shape's Id, so a shape missing from Utils.ShapeDescriptions is not restored on
                // load.
                if (value == Shape)
                    return;

                var prevValue = Shape;
                Shape = value;

                OnPropertyChanged("ShapeTextBoxLabel");
                OnPropertyChangedEx("ShapeTextBoxLabel", prevValue, value);
            }
        }

        /// <summary>
        /// Толщина рамки
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Рамка")]
        [System.ComponentModel.Description("Толщина рамки")]
        public int BorderWidth
        {
            get
            {
                return Appearance.BorderSize;
            }
            set
            {
                // Backed directly by Appearance.BorderSize; an unchanged value raises no
                // notification.
                if (value == Appearance.BorderSize)
                    return;

                var prevValue = Appearance.BorderSize;
                Appearance.BorderSize = value;

                OnPropertyChanged("BorderWidth");
                OnPropertyChangedEx("BorderWidth", prevValue, value);
            }
        }
    }
}
