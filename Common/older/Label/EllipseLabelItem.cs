/*
 * Describes an ellipse label element whose height, width and line width default to 50, 50 and 1.
 * Each setter stores the new value before raising PropertyChangedEx with the old and new values
 * and then PropertyChanged; an unchanged value raises nothing.
 */
namespace Common.Label
{
	public class EllipseLabelItem : LabelItem
	{
		private float m_height = 50;
		private float m_width = 50;
		private float m_lineWidth = 1;

		public float Height
		{
			get { return m_height; }
			set
			{
				if (m_height == value)
					return;
				var old = m_height;
				m_height = value;
				OnPropertyChangedEx("Height", old, value);
				OnPropertyChanged("Height");
			}
		}

		public float Width
		{
			get { return m_width; }
			set
			{
				if (m_width == value)
					return;
				var old = m_width;
				m_width = value;
				OnPropertyChangedEx("Width", old, value);
				OnPropertyChanged("Width");
			}
		}

		public float LineWidth
		{
			get { return m_lineWidth; }
			set
			{
				if (m_lineWidth == value)
					return;
				var old = m_lineWidth;
				m_lineWidth = value;
				OnPropertyChangedEx("LineWidth", old, value);
				OnPropertyChanged("LineWidth");
			}
		}

		protected override string ElementName => "Ellipse";
	}
}
