/*
 * A label item for a line, with coordinates X1 and Y1 (both 50 by default) and a line width of 1.
 * The setters ignore a repeated value, raise PropertyChangedEx while the field still holds the old
 * value, then assign it and raise PropertyChanged. "Line" serves both as the DrawingType name and
 * as the XML element name that LabelTemplate.Deserialize looks up.
 */
using System.ComponentModel;

namespace Common.Label
{
    /// <summary>
    /// LineLabelItem
    /// </summary>
    [DrawingType(Name = "Line")]
    public class LineLabelItem : LabelItem
    {
        public LineLabelItem()
        {

        }

        protected override string ElementName
        {
            get { return "Line"; }
        }

        /// <summary>
        /// X1 and Y1 have no DrawingProperty attribute, unlike LineWidth and the inherited
        /// Direction or Name. No range is checked.
        /// </summary>
        private int m_x1 = 50;

        /// <summary>
        /// координата X 1
        /// </summary>
        [Category("LineLabelItem")]
        public int X1
        {
            get
            {
                return m_x1;
            }

            set
            {
                if (m_x1 == value)
                {
                    return;
                }

                // The old value is passed from the field before the assignment. A
                // PropertyChangedEx handler that reads X1 therefore still gets the previous value,
                // for example 50 when it is set to 70.
                OnPropertyChangedEx("X1", m_x1, value);
                m_x1 = value;
                OnPropertyChanged("X1");
            }
        }

        private int m_y1 = 50;

        /// <summary>
        /// координата Y1
        /// </summary>
        [Category("LineLabelItem")]
        public int Y1
        {
            get
            {
                return m_y1;
            }

            set
            {
                if (m_y1 == value)
                {
                    return;
                }

                OnPropertyChangedEx("Y1", m_y1, value);
                m_y1 = value;
                OnPropertyChanged("Y1");
            }
        }

        private int m_lineWidth = 1;

        /// <summary>
        /// ширина линии
        /// </summary>
        [Category("LineLabelItem")]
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
