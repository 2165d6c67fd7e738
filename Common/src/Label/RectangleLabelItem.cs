/*
 * A label item for a rectangle, with height and width (each 50 by default) and an outline width of
 * 1, all marked as DrawingProperty. Every setter ignores a repeated value, raises
 * PropertyChangedEx while the field still holds the old value, then assigns it and raises
 * PropertyChanged. The name "Rectangle" is shared by the DrawingType attribute and the XML element
 * that LabelTemplate.Deserialize searches for.
 */
using System.ComponentModel;

namespace Common.Label
{
    /// <summary>
    /// RectangleLabelItem
    /// </summary>
    [DrawingType(Name = "Rectangle")]
    public class RectangleLabelItem : LabelItem
    {
        public RectangleLabelItem()
        {       
        }

        /// <summary>
        /// The base constructor also copies this string into Name, so a new rectangle starts out
        /// named "Rectangle".
        /// </summary>
        protected override string ElementName
        {
            get { return "Rectangle"; }
        }

        /// <summary>
        /// The size values are not range-checked, so zero or negative numbers are kept as given.
        /// </summary>
        private int m_height = 50;

        /// <summary>
        /// высота
        /// </summary>
        [Category("RectangleLabelItem")]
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

                // The order differs from EllipseLabelItem. Here PropertyChangedEx runs before the
                // assignment, so its handlers see the previous value both in the event arguments
                // and in the property itself.
                OnPropertyChangedEx("Height", m_height, value);
                m_height = value;
                OnPropertyChanged("Height");
            }
        }

        private int m_width = 50;

        /// <summary>
        /// ширина
        /// </summary>
        [Category("RectangleLabelItem")]
        [DrawingProperty]
        public int Width
        {
            get
            {
                return m_width;
            }

            set
            {
                if (m_width == value)
                {
                    return;
                }

                OnPropertyChangedEx("Width", m_width, value);
                m_width = value;
                OnPropertyChanged("Width");
            }
        }

        private int m_lineWidth = 1;

        /// <summary>
        /// ширина линии
        /// </summary>
        [Category("RectangleLabelItem")]
        [DrawingProperty]
        public int LineWidth
        {
            get
            {
                return m_lineWidth;
            }

            set
            {
                if (m_lineWidth == value)
                {
                    return;
                }

                OnPropertyChangedEx("LineWidth", m_lineWidth, value);
                m_lineWidth = value;
                OnPropertyChanged("LineWidth");
            }
        }
    }
}
