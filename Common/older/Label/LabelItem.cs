/*
 * Base for label elements. It holds the shared name, position, stacking order, alignment and
 * rotation, and it drives the XML round trip. Serialize creates an element named by the subclass's
 * ElementName, has XmlSerializerHelper write the properties, then calls the OnSerialize hook so
 * that subclasses can add children; Deserialize follows the same order. Setters skip unchanged
 * values and raise PropertyChangedEx with the old and new values before PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Common.Label
{
	public abstract class LabelItem : INotifyPropertyChanged, INotifyPropertyChangedEx
	{
		/// <summary>
		/// The numbers follow a numeric keypad layout: 7 to 9 are the top row, 4 to 6 the middle
		/// row and 1 to 3 the bottom row, each from left to right.
		/// </summary>
		public enum AlignmentEnum
		{
			LeftBottom = 1,
			CenterBottom = 2,
			RightBottom = 3,
			LeftMiddle = 4,
			CenterMiddle = 5,
			RightMiddle = 6,
			LeftTop = 7,
			CenterTop = 8,
			RightTop = 9,
		}

		/// <summary>
		/// Direction accepts only these quarter turns; any other value, e.g. 45, throws
		/// ArgumentException.
		/// </summary>
		public static readonly int[] PossibleDirections = {0, 90, 180, 270};

		protected LabelItem()
		{
			Init();
		}

		private void Init()
		{
			// ElementName is abstract and is read here during base construction, before any
			// derived constructor body runs, so an override must return its value without
			// depending on derived-class fields.
			m_name = ElementName;
		}

		protected abstract string ElementName { get; }

		private string m_name;
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				if (m_name == value)
					return;
				var orig = m_name;
				m_name = value;
				OnPropertyChangedEx("Name", orig, value);
				OnPropertyChanged("Name");
			}
		}

		private float m_x;

		public float Y
		{
			get { return m_y; }
			set
			{
				if (m_y == value)
					return;
				var old = m_y;
				m_y = value;
				OnPropertyChangedEx("Y", old, value);
				OnPropertyChanged("Y");
			}
		}

		public float X
		{
			get { return m_x; }
			set
			{
				if (m_x == value)
					return;
				var old = m_x;
				m_x = value;
				OnPropertyChangedEx("X", old, value);
				OnPropertyChanged("X");
			}
		}

		private float m_y;
		private int m_zPosition;

		public int ZPosition
		{
			get { return m_zPosition; }
			set
			{
				if (m_zPosition == value)
					return;
				var old = m_zPosition;
				m_zPosition = value;
				OnPropertyChangedEx("ZPosition", old, value);
				OnPropertyChanged("ZPosition");
			}
		}

		private AlignmentEnum m_alignment = AlignmentEnum.LeftTop;

		public AlignmentEnum Alignment
		{
			get { return m_alignment; }
			set
			{
				if (m_alignment == value)
					return;
				var old = m_alignment;
				m_alignment = value;
				OnPropertyChangedEx("Alignment", old, value);
				OnPropertyChanged("Alignment");
			}
		}

		private int m_direction;
		public int Direction
		{
			get { return m_direction; }
			set
			{
				if (m_direction == value)
					return;
				if (!PossibleDirections.Contains(value))
					throw new ArgumentException(string.Format("value {0} is not possible value for Direction property", value));
				var old = m_direction;
				m_direction = value;
				OnPropertyChangedEx("Direction", old, value);
				OnPropertyChanged("Direction");
			}
		}

		protected virtual void OnDeserialize(XElement element)
		{
		}

		protected virtual void OnSerialize(XElement element)
		{
		}

		public XElement Serialize()
		{
			var element = new XElement(ElementName);
			XmlSerializerHelper.SerializeProperties(this, element);
			OnSerialize(element);
			return element;
		}

		/// <summary>
		/// The element's name is not compared with ElementName. The base properties are applied
		/// before the subclass hook runs.
		/// </summary>
		public void Deserialize(XElement element)
		{
			XmlSerializerHelper.DeserializeProperties(this, element);
			OnDeserialize(element);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public event EventHandler<PropertyChangedEx> PropertyChangedEx;
		protected void OnPropertyChangedEx(string name, object before, object after)
		{
			var handler = PropertyChangedEx;
			if (handler != null)
				handler(this, new PropertyChangedEx(name, before, after));
		}
	}
}
