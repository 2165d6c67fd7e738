/*
 * Models a barcode element on a label: its symbology, bar height and width enlargement, plus two
 * nested option objects, one for the text settings and one for the advanced settings. Each setter
 * ignores an unchanged value, validates, raises PropertyChangedEx with the old and new values,
 * stores the value, then raises PropertyChanged. A change inside either nested object is forwarded
 * as a single PropertyChanged on the item, so listeners need to subscribe only to the item.
 * Serialization extends the base element with one child element per nested object, and
 * deserialization reads each child back when it is present.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Common.Label
{
	using System.Xml.Linq;
	using Common.Utils;

	public class BarcodeLabelItem : DynamicLabelItem
	{
		/// <summary>
		/// Null until Type is first set; after that it only holds entries of PossibleBarcodes.
		/// </summary>
		private string m_type;

		/// <summary>
		/// Inclusive limits, checked through Utils.CheckRange by the WidthEnlargement and
		/// SegmentsPerRow setters.
		/// </summary>
		public const int WidthEnlargementMin = 1;
		public const int WidthEnlargementMax = 30;
		public const int SegmentsPerRowMin = 2;
		public const int SegmentsPerRowMax = 22;

		private int m_widthEnlargement = WidthEnlargementMin;

		public int WidthEnlargement
		{
			get { return m_widthEnlargement; }
			set
			{
				// The equality test comes first, so reassigning the current value skips
				// validation; a value outside 1..30, e.g. 31, makes CheckRange throw "value 31 is
				// not valid for WidthEnlargement property".
				if (m_widthEnlargement == value)
					return;
				Utils.CheckRange(value, "WidthEnlargement", new Range(WidthEnlargementMin, WidthEnlargementMax));
				// For RSS14ES the enlargement is copied into SeparatorRowHeight before this item
				// raises its own events, so listeners see a BarcodeAdvanced change first; for
				// other types the two values stay independent.
				if (Type == "RSS14ES") 
					this.BarcodeAdvanced.SeparatorRowHeight = value;
				OnPropertyChangedEx("WidthEnlargement", m_widthEnlargement, value);
				m_widthEnlargement = value;
				OnPropertyChanged("WidthEnlargement");
			}
		}

		/// <summary>
		/// Allowed values for Type; membership is tested by exact, case-sensitive string
		/// comparison.
		/// </summary>
		public static string[] PossibleBarcodes = { "AZTEC",  "CODABAR",  "CODE11",  "CODE16K",  "CODE39",  "CODE39A",  "CODE39C",  "CODE49",  "CODE93",  "CODE128",  "CODE128A",  "CODE128B",  "CODE128C",  "DATAMATRIX",  "DOTCODE",  "DUN",  "EAN8",  "EAN8_CC",  "EAN13",  "EAN13_CC",  "EAN128",  "EAN128A",  "EAN128B",  "EAN128C",  "EAN128_CCAB",  "EAN128_CCC",  "ADDON5",  "GRIDMATRIX",  "HIBC39",  "HIBC128",  "C2OF5IND",  "C2OF5INDC",  "INT2OF5",  "INT2OF5C",  "I2OF5A",  "ISBT128",  "ISBTDM",  "C2OF5MAT",  "MAXICODE",  "MICROPDF417",  "MSI",  "PLANET",  "PDF417",  "PLESSEY",  "POSTNET",  "QRCODE",  "RSS14",  "RSS14T",  "RSS14S",  "RSS14SO",  "RSS14L",  "RSS14E",  "RSS14ES",  "C2OF5",  "ADDON2",  "UCC128",  "SCCADDON",  "UPCA",  "UPCA_CC",  "UPCD1",  "UPCD2",  "UPCD3",  "UPCD4",  "UPCD5",  "UPCE",  "UPCE_CC",  "UPCSCC",  "USPS4CB" };

		/// <summary>
		/// Type converter that offers PossibleBarcodes as the standard values, so a property grid
		/// using it can show them as a drop-down list.
		/// </summary>
		public class Barcodes : StringConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(PossibleBarcodes);
			}
		}

		public string Type
		{
			get { return m_type; }
			set
			{
				if (m_type == value)
					return;
				// Null or an unlisted name throws ArgumentException; because m_type starts null,
				// assigning null before any other value returns early instead.
				if (!PossibleBarcodes.Contains(value))
					throw new ArgumentException(string.Format("value {0} is not possible for Type property", value));
				OnPropertyChangedEx("Type", m_type, value);
				m_type = value;
				OnPropertyChanged("Type");
			}
		}

		private float m_height = 5f;

		public float Height
		{
			get { return m_height; }
			set
			{
				if (m_height == value)
					return;
				OnPropertyChangedEx("Height", m_height, value);
				m_height = value;
				OnPropertyChanged("Height");
			}
		}

		/// <summary>
		/// Text settings with an enabled flag, a font name and a height. Each is raised through its
		/// own pair of change events.
		/// </summary>
		public class BarText : INotifyPropertyChanged, INotifyPropertyChangedEx
		{
			private bool m_enabled = true;
			private string m_fontName = "Univers";
			private float m_height = 8f;
			#region INotifyPropertyChanged

			public event PropertyChangedEventHandler PropertyChanged;

			protected virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion

			#region INotifyPropertyChangedEx
			public event EventHandler<PropertyChangedEx> PropertyChangedEx;
			protected void OnPropertyChangedEx(string name, object before, object after)
			{
				var handler = PropertyChangedEx;
				if (handler != null)
					handler(this, new PropertyChangedEx(name, before, after));
			}

			#endregion


			public bool Enabled
			{
				get { return m_enabled; }
				set
				{
					if (m_enabled == value)
						return;
					OnPropertyChangedEx("Enabled", m_enabled, value);
					m_enabled = value;
					OnPropertyChanged("Enabled");
				}
			}

			public string FontName
			{
				get { return m_fontName; }
				set
				{
					if (m_fontName == value)
						return;
					OnPropertyChangedEx("FontName", m_fontName, value);
					m_fontName = value;
					OnPropertyChanged("FontName");
				}
			}

			public float Height
			{
				get { return m_height; }
				set
				{
					// Heights below 1 throw before the equality test, so an invalid value is
					// rejected even when nothing would change.
					if (value < 1)
						throw new ArgumentOutOfRangeException();
					if (m_height == value)
						return;
					OnPropertyChangedEx("Height", m_height, value);
					m_height = value;
					OnPropertyChanged("Height");
				}
			}
		}

		/// <summary>
		/// The settings are nullable so that any of them can be left unset, and null passes the
		/// range checks.
		/// </summary>
		public class BarcodeAdvancedType : INotifyPropertyChanged, INotifyPropertyChangedEx
		{
			/// <summary>
			/// Starts null and changes only by direct assignment or through WidthEnlargement when
			/// Type is RSS14ES.
			/// </summary>
			private int? m_separatorRowHeight;
			private int? m_segmentsPerRow = SegmentsPerRowMin;
			private int? m_separatorCharacter = 124;
			private bool? m_truncate = false;

			public int? SegmentsPerRow
			{
				get { return m_segmentsPerRow; }
				set
				{
					if (m_segmentsPerRow == value)
						return;
					// Accepts 2..22 or null, because CheckRange(int?) returns at once for null.
					Utils.CheckRange(value, "SegmentsPerRow", new Range(SegmentsPerRowMin, SegmentsPerRowMax));
					OnPropertyChangedEx("SegmentsPerRow", m_segmentsPerRow, value);
					m_segmentsPerRow = value;
					OnPropertyChanged("SegmentsPerRow");
				}
			}

			public int? SeparatorCharacter
			{
				get { return m_separatorCharacter; }
				set
				{
					if (m_separatorCharacter == value)
						return;
					// Valid values are 2..47 and 58..255, so 0, 1, 48..57 and anything above 255
					// throw; null is accepted.
					Utils.CheckRange(value, "SeparatorCharacter", new Range(2, 47), new Range(58, 255));
					OnPropertyChangedEx("SeparatorCharacter", m_separatorCharacter, value);
					m_separatorCharacter = value;
					OnPropertyChanged("SeparatorCharacter");
				}
			}

			public int? SeparatorRowHeight
			{
				get { return m_separatorRowHeight; }
				set
				{
					if (m_separatorRowHeight == value)
						return;
					OnPropertyChangedEx("SeparatorRowHeight", m_separatorRowHeight, value);
					m_separatorRowHeight = value;
					OnPropertyChanged("SeparatorRowHeight");
				}
			}

			public bool? Truncate
			{
				get { return m_truncate; }
				set
				{
					if (m_truncate == value)
						return;
					OnPropertyChangedEx("Truncate", m_truncate, value);
					m_truncate = value;
					OnPropertyChanged("Truncate");
				}
			}

			private void OnPropertyChanged(string name)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
			#region INotifyPropertyChanged
			public event PropertyChangedEventHandler PropertyChanged;
			#endregion

			#region INotifyPropertyChangedEx

			public event EventHandler<PropertyChangedEx> PropertyChangedEx;
			protected void OnPropertyChangedEx(string name, object before, object after)
			{
				var handler = PropertyChangedEx;
				if (handler != null)
					handler(this, new PropertyChangedEx(name, before, after));
			}
			#endregion

		}

		/// <summary>
		/// Created in the constructor so that the change handler can be attached there. Both nested
		/// objects live exactly as long as the item.
		/// </summary>
		private readonly BarcodeAdvancedType m_barcodeAdvanced;

		private readonly BarText m_text = new BarText();

		/// <summary>
		/// Marked XmlIgnore; OnSerialize writes this object as a separate BarcodeText child element
		/// instead.
		/// </summary>
		[XmlIgnore]
		public BarText Text
		{
			get { return m_text; }
		}

		[XmlIgnore]
		public BarcodeAdvancedType BarcodeAdvanced
		{
			get { return m_barcodeAdvanced; }
		}

		public BarcodeLabelItem()
		{
			m_barcodeAdvanced = new BarcodeAdvancedType();
			// Only PropertyChanged is forwarded; PropertyChangedEx raised by a nested object is
			// not re-raised on the item.
			m_barcodeAdvanced.PropertyChanged += BarcodeAdvancedOnPropertyChanged;
			m_text.PropertyChanged += m_text_PropertyChanged;
		}

		void m_text_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The forwarded name is "BarText", the nested type's name, not the property name Text.
			OnPropertyChanged("BarText");
		}

		private void BarcodeAdvancedOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			OnPropertyChanged("BarcodeAdvanced");
		}

		protected override string ElementName
		{
			get { return "Barcode"; }
		}

		/// <summary>
		/// Reads the base properties first, then each nested child; a missing child leaves that
		/// object's defaults unchanged.
		/// </summary>
		protected override void OnDeserialize(XElement element)
		{
			base.OnDeserialize(element);
			var barcodeEl = element.Element("BarcodeAdvanced");
			if (barcodeEl != null)
				XmlSerializerHelper.DeserializeProperties(m_barcodeAdvanced, barcodeEl);

			var textEl = element.Element("BarcodeText");
			if (textEl != null)
				XmlSerializerHelper.DeserializeProperties(m_text, textEl);
		}

		/// <summary>
		/// The child elements are added after the base has written the item's own properties, first
		/// BarcodeAdvanced and then BarcodeText.
		/// </summary>
		protected override void OnSerialize(XElement element)
		{
			base.OnSerialize(element);
			var barcodeEl = new XElement("BarcodeAdvanced");
			XmlSerializerHelper.SerializeProperties(m_barcodeAdvanced, barcodeEl);
			element.Add(barcodeEl);

			var textEl = new XElement("BarcodeText");
			XmlSerializerHelper.SerializeProperties(m_text, textEl);
			element.Add(textEl);
		}
	}
}
