/*
 * A text label item laid out inside a box. It adds the box height and width, the box line width,
 * horizontal and vertical shifts of the content, a width enlargement and two delimiter strings to
 * everything TextLabelItem provides. Public static Range fields hold the bounds for the numeric
 * settings. Each of those setters first ignores a repeated value, then passes the new value to
 * Utils.CheckRange with its range before storing it and raising PropertyChangedEx followed by
 * PropertyChanged. Because it only overrides ElementName, it serializes under "TextBox" and is
 * loaded by its own block in LabelTemplate.Deserialize.
 */
using Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Common.Label
{
    /// <summary>
    /// TextBoxLabelItem
    /// </summary>
    [DrawingType(Name = "TextBox")]
    public class TextBoxLabelItem : TextLabelItem
    {
        /// <summary>
        /// The TextLabelItem constructor still runs first, so a new box starts with the same
        /// default formula and font. The base LabelItem constructor sets Name from this class's
        /// ElementName.
        /// </summary>
        public TextBoxLabelItem()
        {
        }

        /// <summary>
        /// Диапазон допустимой высоты блока
        /// </summary>
        public static readonly Range<Int32> BoxHeightRange = new Range<Int32>(1, 6000);

        /// <summary>
        /// Диапазон допустимой ширины линии 
        /// </summary>
        public static readonly Range<Int32> BoxLineWidthRange = new Range<Int32>(0, 6000);

        /// <summary>
        /// Горизонтальный сдвиг содержимого
        /// </summary>
        public static readonly Range<Int32> HorizontalOffsetRange = new Range<Int32>(-100, 100);

        /// <summary>
        /// Вертикальный сдвиг содержимого
        /// </summary>
        public static readonly Range<Int32> VerticalOffsetRange = new Range<Int32>(-100, 100);

        /// <summary>
        /// Диапазон допустимой ширины рамки текста
        /// </summary>
        public static readonly Range<Int32> BoxWidthRange = new Range<Int32>(1, 6000);

        /// <summary>
        /// Диапазон допустимого растягивания ширины
        /// </summary>
        public static readonly Range<Int32> WidthEnlargementRange = new Range<Int32>(1, 1000);

        /// <summary>
        /// Overriding the "Text" name of the base class keeps text boxes apart from plain text
        /// elements both in the XML and in the default Name.
        /// </summary>
        protected override string ElementName
        {
            get { return "TextBox"; }
        }

        private int m_boxHeight = 100;

        /// <summary>
        /// высота блока в котором расположен текст
        /// </summary>
        [DrawingProperty]
        [Category("TextBoxLabelItem")]
        public int BoxHeight
        {
            get
            {
                return m_boxHeight;
            }

            set
            {
                if (m_boxHeight == value)
                {
                    return;
                }

                // The equality check comes before this range check, so setting the current value
                // again never reaches CheckRange. The default of 100 lies within the bounds 1 and
                // 6000.
                Utils.Utils.CheckRange(value, Comparer<Int32>.Default, BoxHeightRange);

                var before = m_boxHeight;
                m_boxHeight = value;
                OnPropertyChangedEx("BoxHeight", before, value);
                OnPropertyChanged("BoxHeight");
            }
        }

        /// <summary>
        /// Starts at 0 (no box lines), the low end of BoxLineWidthRange.
        /// </summary>
        private int m_boxLineWidth;

        /// <summary>
        /// ширина линий
        /// </summary>
        [DrawingProperty]
        [Category("TextBoxLabelItem")]       
        public int BoxLineWidth
        {
            get
            {
                return m_boxLineWidth;
            }

            set
            {
                if (m_boxLineWidth == value)
                {
                    return;
                }

                // BoxLineWidthRange starts at 0, unlike the box size ranges, so a box without
                // lines can be set again after being changed.
                Utils.Utils.CheckRange(value, Comparer<Int32>.Default, BoxLineWidthRange);

                var before = m_boxLineWidth;
                m_boxLineWidth = value;
                OnPropertyChangedEx("BoxLineWidth", before, value);
                OnPropertyChanged("BoxLineWidth");
            }
        }

        private int m_horizontalOffset;

        /// <summary>
        /// горизонтальный сдвиг
        /// </summary>
        [Category("TextBoxLabelItem")]
        [DrawingProperty]
        public int HorizontalOffset
        {
            get
            {
                return m_horizontalOffset;
            }

            set
            {
                if (m_horizontalOffset == value)
                {
                    return;
                }

                // Both offsets start at 0, in the middle of their bounds of -100 and 100. The
                // vertical offset uses its own range object with the same bounds.
                Utils.Utils.CheckRange(value, Comparer<Int32>.Default, HorizontalOffsetRange);
                var before = m_horizontalOffset;
                m_horizontalOffset = value;
                OnPropertyChangedEx("HorizontalOffset", before, value);
                OnPropertyChanged("HorizontalOffset");
            }
        }

        /// <summary>
        /// The delimiter defaults are a newline and a hyphen. Neither delimiter setter checks its
        /// value, so an empty string or null is stored as it is.
        /// </summary>
        private string m_lineDelimiterProperty = "\n";

        /// <summary>
        /// разделитель строк
        /// </summary>
        [Category("TextBoxLabelItem")]
        [DrawingProperty]
        public string LineDelimiterProperty
        {
            get
            {
                return m_lineDelimiterProperty;
            }

            set
            {
                if (m_lineDelimiterProperty == value)
                {
                    return;
                }

                var before = m_lineDelimiterProperty;
                m_lineDelimiterProperty = value;
                OnPropertyChangedEx("LineDelimiterProperty", before, value);
                OnPropertyChanged("LineDelimiterProperty");
            }
        }

        /// <summary>
        /// Only the equality test guards this setter. Like LineDelimiterProperty, it has no range
        /// object.
        /// </summary>
        private string m_softDelimiterProperty = "-";

        /// <summary>
        /// разделитель слов
        /// </summary>
        [DrawingProperty]
        [Category("TextBoxLabelItem")]
        public string SoftDelimiterProperty
        {
            get
            {
                return m_softDelimiterProperty;
            }

            set
            {
                if (m_softDelimiterProperty == value)
                {
                    return;
                }

                var before = m_softDelimiterProperty;
                m_softDelimiterProperty = value;
                OnPropertyChangedEx("SoftDelimiterProperty", before, value);
                OnPropertyChanged("SoftDelimiterProperty");
            }
        }

        private int m_verticalOffset;

        /// <summary>
        /// вертикальный сдвиг
        /// </summary>
        [DrawingProperty]
        [Category("TextBoxLabelItem")]
        public int VerticalOffset
        {
            get
            {
                return m_verticalOffset;
            }

            set
            {
                if (m_verticalOffset == value)
                {
                    return;
                }

                // The checking order matches HorizontalOffset: compare, then CheckRange with
                // VerticalOffsetRange, and only then store the value and raise events.
                Utils.Utils.CheckRange(value, Comparer<Int32>.Default, VerticalOffsetRange);

                var before = m_verticalOffset;
                m_verticalOffset = value;
                OnPropertyChangedEx("VerticalOffset", before, value);
                OnPropertyChanged("VerticalOffset");
            }
        }

        private int m_boxWidth = 100;

        /// <summary>
        /// ширина блока в котором расположен текст
        /// </summary>
        [DrawingProperty]
        [Category("TextBoxLabelItem")]
        public int BoxWidth
        {
            get
            {
                return m_boxWidth;
            }

            set
            {
                if (m_boxWidth == value)
                {
                    return;
                }

                // BoxWidthRange has the same bounds, 1 and 6000, as BoxHeightRange. The default
                // width of 100 satisfies them.
                Utils.Utils.CheckRange(value, Comparer<Int32>.Default, BoxWidthRange);

                var before = m_boxWidth;
                m_boxWidth = value;
                OnPropertyChangedEx("BoxWidth", before, value);
                OnPropertyChanged("BoxWidth");
            }
        }

        /// <summary>
        /// Starts at 100, which lies within WidthEnlargementRange, whose bounds are 1 and 1000.
        /// </summary>
        private int m_widthEnlargement = 100;

        /// <summary>
        /// на сколько процентов от BoxWidth можно растянуть BoxWidth
        /// </summary>
        [DrawingProperty]
        [Category("TextBoxLabelItem")]
        public int WidthEnlargement
        {
            get
            {
                return m_widthEnlargement;
            }

            set
            {
                if (m_widthEnlargement == value)
                {
                    return;
                }

                // As with the other checked setters, events are raised only after CheckRange
                // returns.
                Utils.Utils.CheckRange(value, Comparer<Int32>.Default, WidthEnlargementRange);

                var before = m_widthEnlargement;
                m_widthEnlargement = value;
                OnPropertyChangedEx("WidthEnlargement", before, value);
                OnPropertyChanged("WidthEnlargement");
            }
        }
    }
}
