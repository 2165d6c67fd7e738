/*
 * A label item that describes an ellipse by its height, width and outline width, each starting at
 * 50, 50 and 1. Every setter ignores a repeated value, stores the new one, then raises
 * PropertyChangedEx with the old and new values and finally PropertyChanged. The "Ellipse" name is
 * used both as the DrawingType name and as the XML element name that LabelTemplate.Deserialize
 * searches for.
 */
using System.ComponentModel;

namespace Common.Label
{
    [DrawingType(Name = "Ellipse")]
    public class EllipseLabelItem : LabelItem
    {
        public EllipseLabelItem()
        {
        }

        /// <summary>
        /// Must stay "Ellipse": Serialize uses it as the element name, and the base constructor
        /// copies it into Name as the default.
        /// </summary>
        protected override string ElementName
        {
            get { return "Ellipse"; }
        }

        private int m_height = 50;

        /// <summary>
        /// высота
        /// </summary>
        [DrawingProperty]
        [Category("EllipseLabelItem")]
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

                // The old value is kept before the assignment so that PropertyChangedEx receives
                // both values, for example 50 and 80, while handlers already see the new value in
                // the field.
                var before = m_height;
                m_height = value;
                OnPropertyChangedEx("Height", before, value);
                OnPropertyChanged("Height");
            }
        }

        private int m_width = 50;

        /// <summary>
        /// ширина
        /// </summary>
        [DrawingProperty]
        [Category("EllipseLabelItem")]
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

                var before = m_width;
                m_width = value;
                OnPropertyChangedEx("Width", before, value);
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// None of these three setters checks the range, so zero and negative sizes are stored as
        /// they are.
        /// </summary>
        private int m_lineWidth = 1;

        /// <summary>
        /// ширина линии
        /// </summary>
        [DrawingProperty]
        [Category("EllipseLabelItem")]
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

                var before = m_lineWidth;
                m_lineWidth = value;
                OnPropertyChangedEx("LineWidth", before, value);
                OnPropertyChanged("LineWidth");
            }
        }
    }
}
