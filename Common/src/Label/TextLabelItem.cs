/*
 * A text label item whose content is the Formula inherited from DynamicLabelItem, plus a font,
 * height, slant and optional inline formatting start and end positions. The font must be one of
 * the fixed PossibleFonts names, and the nested Fonts converter offers that list as a drop-down in
 * a property grid. The height is checked against HeightRange through Utils.CheckRange. The other
 * settings take any value. The constructor sets a literal formula, so a new text item has content
 * to show before the user edits it.
 */
using Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Common.Label
{
    /// <summary>
    /// TextLabelItem
    /// </summary>
    [DrawingType(Name = "Text")]
    public class TextLabelItem : DynamicLabelItem
    {
        /// <summary>
        /// Returning true from GetStandardValuesSupported makes a property grid show the list from
        /// GetStandardValues. GetStandardValuesExclusive is not overridden and keeps its default of
        /// false, so typed names are still allowed through to the FontName setter.
        /// </summary>
        public class Fonts : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// Each call wraps the shared static PossibleFonts array in a new collection.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(PossibleFonts);
            }
        }

        /// <summary>
        /// The single quotes make the formula an NCalc string literal. Setting Formula here builds
        /// the NCalc expression, so Value evaluates to that text at once.
        /// </summary>
        public TextLabelItem()
        {
            Formula = @"'текст'";
        }

        [Browsable(false)]
        public string[] FontNames
        {
            get { return PossibleFonts; }
        }

        /// <summary>
        /// Static fields are initialized before any instance field, so PossibleFonts is already
        /// filled here even though it is declared later. The default font is therefore "Univers".
        /// </summary>
        private string m_fontName = PossibleFonts[0];

        /// <summary>
        /// имя шрифта
        /// </summary>
        [Category("TextLabelItem")]
        [TypeConverter(typeof(Fonts))]
        [DrawingProperty]
        public string FontName
        {
            get
            {
                return m_fontName;
            }

            set
            {
                if (m_fontName == value)
                {
                    return;
                }

                // Names are matched exactly against the list, including case. An unknown name, or
                // null, throws ArgumentException before any event is raised.
                if (!PossibleFonts.Contains(value))
                {
                    throw new ArgumentException(String.Format(
                            "value {0} is not possible for FontName property", value)
                    );
                }

                OnPropertyChangedEx("FontName", m_fontName, value);
                m_fontName = value;
                OnPropertyChanged("FontName");
            }
        }

        /// <summary>
        /// Being a nullable byte, each position is either null or a number from 0 to 255. The ==
        /// comparison treats two nulls as equal, so setting null again raises nothing.
        /// </summary>
        private System.Nullable<byte> m_inlineFormattingStart;

        /// <summary>
        /// если начало жирного символа 
        /// </summary>
        [Category("TextLabelItem")]
        [DrawingProperty]        
        public byte? InlineFormattingStart
        {
            get
            {
                return m_inlineFormattingStart;
            }

            set
            {
                if (m_inlineFormattingStart == value)
                {
                    return;
                }

                OnPropertyChangedEx("InlineFormattingStart", m_inlineFormattingStart, value);                
                m_inlineFormattingStart = value;
                OnPropertyChanged("InlineFormattingStart");
            }
        }

        private System.Nullable<byte> m_inlineFormattingEnd;

        /// <summary>
        /// если конец жирного символа 
        /// </summary>
        [Category("TextLabelItem")]
        [DrawingProperty]
        public byte? InlineFormattingEnd
        {
            get
            {
                return m_inlineFormattingEnd;
            }

            set
            {
                if (m_inlineFormattingEnd == value)
                {
                    return;
                }

                OnPropertyChangedEx("InlineFormattingEnd", m_inlineFormattingEnd, value);
                m_inlineFormattingEnd = value;
                OnPropertyChanged("InlineFormattingEnd");
            }
        }

        private int m_height = 12;

        /// <summary>
        /// высота
        /// </summary>
        [Category("TextLabelItem")]
        [DrawingProperty]
        public int Height
        {
            get
            {
                return m_height;
            }

            set
            {
                if (m_height == value)
                {
                    return;
                }

                // HeightRange has bounds 3 and 60. The default of 12 lies between them, and a
                // repeated value returns before the check.
                Utils.Utils.CheckRange(value, Comparer<Int32>.Default, HeightRange);

                var before  = m_height;
                m_height = value;
                OnPropertyChangedEx("Height", before, value);
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Slant is not range-checked. Its PropertyChangedEx fires before the assignment, as in
        /// FontName, whereas Height fires it after.
        /// </summary>
        private int m_slant;

        /// <summary>
        /// курсив
        /// </summary>
        [Category("TextLabelItem")]
        [DrawingProperty]
        public int Slant
        {
            get
            {
                return m_slant;
            }

            set
            {
                if (m_slant == value)
                {
                    return;
                }

                OnPropertyChangedEx("Slant", m_slant, value);
                m_slant = value;
                OnPropertyChanged("Slant");
            }
        }

        /// <summary>
        /// Диапазон допустимой высоты строк
        /// </summary>
        public static readonly Range<Int32> HeightRange = new Range<Int32>(3, 60);



        /// <summary>
        /// поддерживаемые шрифты
        /// </summary>
        public static readonly string[] PossibleFonts = 
            {
                "Univers",
                "Andale Mono",
                "Andale Mono Bold",
                "CG Times",
                "CG Times Bold",
                "Century Schoolbook Roman",
                "Letter Gothic",
                "OCR A",
                "OCR B",
                "Univers Bold",
                "Univers Condensed Bold",
                "Univers Extra Condensed"
            };

        protected override string ElementName
        {
            get { return "Text"; }
        }
    }
}
