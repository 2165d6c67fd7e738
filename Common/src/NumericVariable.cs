/*
 * Holds a decimal variable with an inclusive MinValue..MaxValue range and a count of decimal
 * places. Each property setter ignores unchanged values and otherwise raises OnPropertyChangedEx
 * with old and new values, then OnPropertyChanged. Validate and GetDefaultValue fall back to
 * MinValue, and Serialize writes the properties into a "Numeric" element.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Common
{
    public class NumericVariable : Variable
    {
        private decimal m_minValue;
        private decimal m_maxValue;
        
	[Browsable(true)]
        [DisplayName("Минимальное значение")]
        [Description("Минимальное значение")]
        public decimal MinValue
        {
            get
            {
                return m_minValue;
            }
            set
            {
                // Assigning the current value returns early, so no notification is raised.
                if (m_minValue == value)
                {
                    return;
                }

                // With the default range 0..100, setting MinValue to 150 throws and leaves the
                // minimum unchanged, so to move the whole range upward, raise MaxValue first.
                if (value > MaxValue)
                {
                    throw new InvalidOperationException("Минимальное значение не может быть больше максимального!");
                }

                decimal oldValue = m_minValue;
                m_minValue = value;
                OnPropertyChangedEx("MinValue", oldValue, value);
                OnPropertyChanged("MinValue");
            }
        }

        [Description("Максимальное значение")]
        [Browsable(true)]
        [DisplayName("Максимальное значение")]
        public decimal MaxValue
        {
            get
            {
                return m_maxValue;
            }
            set
            {
                if (m_maxValue == value)
                {
                    return;
                }

                // Mirrors the MinValue check: to move the range below 0, lower MinValue first.
                if (value < MinValue)
                {
                    throw new InvalidOperationException("Максимальное значение не может быть меньне минимального!");
                }

                decimal oldValue = m_maxValue;
                m_maxValue = value;
                OnPropertyChangedEx("MaxValue", oldValue, value);
                OnPropertyChanged("MaxValue");
            }
        }

        private uint m_decimalPlaces;

        [Browsable(true)]
        [Description("Кол-во знаков после запятой")]
        [DisplayName("Кол-во знаков")]
        public uint DecimalPlaces
        {
            get { return m_decimalPlaces; }
            set
            {
                if (m_decimalPlaces == value)
                {
                    return;
                }
                uint oldValue = m_decimalPlaces;
                m_decimalPlaces = value;
                OnPropertyChangedEx("DecimalPlaces", oldValue, value);
                OnPropertyChanged("DecimalPlaces");
            }
        }

        /// <summary>
        /// The default is the lower bound, the same value Validate returns for rejected input.
        /// </summary>
        public override object GetDefaultValue()
        {
            return MinValue;
        }

        public override Type ValueType
        {
            get { return typeof(decimal); }
        }

        /// <summary>
        /// Null and out-of-range values both become MinValue rather than the nearer bound; with
        /// 0..100, 150 yields 0, not 100.
        /// </summary>
        protected override object Validate(object value)
        {
            if (value == null)
            {
                return MinValue;
            }

            // Unboxing throws InvalidCastException unless value is a boxed decimal, so a boxed int
            // also fails here.
            decimal valueD = (decimal)value;

            if (MinValue <= valueD && valueD <= MaxValue)
            {
                return valueD;
            }
            return MinValue;
        }

        public override XElement Serialize()
        {
            XElement node = new XElement("Numeric");

            XmlSerializerHelper.SerializeProperties(this, node);

            return node;
        }

        /// <summary>
        /// m_minValue keeps decimal's default 0, so a new instance spans 0..100; fields are set
        /// directly, so no notifications fire.
        /// </summary>
        public NumericVariable()
        {
            m_maxValue = 100;
        }
    }
}
