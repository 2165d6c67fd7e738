/*
 * Models one barcode element of a label layout: scalar bar settings, a validated type name, and
 * two owned sub-objects, one for the barcode's text settings and one for symbology-specific
 * advanced options. Most setters follow one pattern: return on an equal value, validate, report
 * the old and new values through OnPropertyChangedEx, store, then raise OnPropertyChanged. The
 * constructor subscribes to both sub-objects' PropertyChanged, so a change inside either one is
 * re-raised on the item itself. XmlSerializer skips the sub-objects. OnSerialize and OnDeserialize
 * instead write and read them as the child elements "BarcodeAdvanced" and "BarcodeText".
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Common.Utils;
using Range = Common.Utils.Range; // not System.Range

namespace Common.Label {
    /// <summary>
    /// This class defines a barcode used in a jobs layout.
    /// </summary>
    [DrawingType(Name = "Barcode")]
    public class BarcodeLabelItem : DynamicLabelItem {
        /// <summary>
        /// Inclusive bounds for the left faulty-dot adjustment. FaultyDotAdjustLeft compares
        /// against them directly, while the right-hand pair below is handed to CheckRange as a
        /// Range. Both fields start at 0, which lies inside the range.
        /// </summary>
        public const int FaultyDotAdjustLeftMin = 0;
        public const int FaultyDotAdjustLeftMax = 32767;

        public const int FaultyDotAdjustRightMin = 0;
        public const int FaultyDotAdjustRightMax = 32767;

        /// <summary>
        /// Inclusive bounds for the item's WidthEnlargement, handed to CheckRange. The field starts
        /// at 1, the lower bound, so a new item is valid without any setter call. This is separate
        /// from BarText.WidthEnlargement, which has its own 1 to 1000 check and a default of 100.
        /// </summary>
        public const int WidthEnlargementMin = 1;
        public const int WidthEnlargementMax = 30;

        #region Member variables

        /// <summary>
        /// These values are set by field initializers and never pass through the setters, so no
        /// validation runs on them and no change notification is raised for them.
        /// </summary>
        private int m_barWidthNarrow = 1;
        private int m_barWidthWide = 3;
        private int m_faultyDotAdjustLeft;
        private int m_faultyDotAdjustRight;
        private int m_height = 100;
        private int m_widthEnlargement = 1;
        /// <summary>
        /// Starts null, and null is not an entry of PossibleBarcodes. Because the setter returns
        /// early on an equal value, assigning null to a fresh item does nothing. Assigning null
        /// after a real type has been set throws ArgumentException.
        /// </summary>
        private string m_type;

        /// <summary>
        /// Both sub-objects are readonly and created with the item. The handlers attached in the
        /// constructor therefore stay attached for the item's whole life, and OnDeserialize fills
        /// these same instances rather than replacing them.
        /// </summary>
        private readonly BarcodeAdvancedType m_barcodeAdvanced = new BarcodeAdvancedType();
        private readonly BarText m_text = new BarText();

        #endregion

        /// <summary>
        /// Subscribing to each sub-object's PropertyChanged makes a change inside Text or
        /// BarcodeAdvanced visible to the item's own listeners. Only PropertyChanged is subscribed.
        /// The sub-objects' PropertyChangedEx, which carries old and new values, is not forwarded
        /// by this class.
        /// </summary>
        public BarcodeLabelItem() {
            m_barcodeAdvanced.PropertyChanged += BarcodeAdvancedOnPropertyChanged;
            m_text.PropertyChanged += m_text_PropertyChanged;
        }

        /// <summary>
        /// Serves two roles: the Type setter rejects any string not in this array, and the Barcodes
        /// converter offers it as a drop-down list. The lookup uses Contains with default string
        /// equality, so it is case-sensitive: "CODE128" passes and "code128" fails. The array is
        /// public, static and writable, so writing an element elsewhere changes what both the
        /// setter and the drop-down accept.
        /// </summary>
        public static string[] PossibleBarcodes = {
                                                      "AZTEC",
                                                      "CODABAR",
                                                      "CODE11",
                                                      "CODE16K",
                                                      "CODE39",
                                                      "CODE39A",
                                                      "CODE39C",
                                                      "CODE49",
                                                      "CODE93",
                                                      "CODE128",
                                                      "CODE128A",
                                                      "CODE128B",
                                                      "CODE128C",
                                                      "DATAMATRIX",
                                                      "DOTCODE",
                                                      "DUN",
                                                      "EAN8",
                                                      "EAN8_CC",
                                                      "EAN13",
                                                      "EAN13_CC",
                                                      "EAN128",
                                                      "EAN128A",
                                                      "EAN128B",
                                                      "EAN128C",
                                                      "EAN128_CCAB",
                                                      "EAN128_CCC",
                                                      "ADDON5",
                                                      "GRIDMATRIX",
                                                      "HIBC39",
                                                      "HIBC128",
                                                      "C2OF5IND",
                                                      "C2OF5INDC",
                                                      "INT2OF5",
                                                      "INT2OF5C",
                                                      "I2OF5A",
                                                      "ISBT128",
                                                      "ISBTDM",
                                                      "C2OF5MAT",
                                                      "MAXICODE",
                                                      "MICROPDF417",
                                                      "MSI",
                                                      "PLANET",
                                                      "PDF417",
                                                      "PLESSEY",
                                                      "POSTNET",
                                                      "QRCODE",
                                                      "RSS14",
                                                      "RSS14T",
                                                      "RSS14S",
                                                      "RSS14SO",
                                                      "RSS14L",
                                                      "RSS14E",
                                                      "RSS14ES",
                                                      "C2OF5",
                                                      "ADDON2",
                                                      "UCC128",
                                                      "SCCADDON",
                                                      "UPCA",
                                                      "UPCA_CC",
                                                      "UPCD1",
                                                      "UPCD2",
                                                      "UPCD3",
                                                      "UPCD4",
                                                      "UPCD5",
                                                      "UPCE",
                                                      "UPCE_CC",
                                                      "UPCSCC",
                                                      "USPS4CB"
                                                  };

        /// <summary>
        /// Attached to the Type property so a property grid shows PossibleBarcodes as a list of
        /// choices. GetStandardValuesExclusive is not overridden, so the base answer of false
        /// applies and free text can still be typed. Such text then meets the membership check in
        /// the Type setter.
        /// </summary>
        public class Barcodes : StringConverter {
            public Barcodes() {
            }

            /// <summary>
            /// Returning true tells the designer that a list of standard values exists;
            /// GetStandardValues then supplies it.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
                return true;
            }

            /// <summary>
            /// Wraps the shared array in a new collection on each call, so the list reflects
            /// whatever the array holds at that moment.
            /// </summary>
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
                return new StandardValuesCollection(PossibleBarcodes);
            }
        }

        #region Class properties

        /// <summary>
        /// Narrow bar width with a default of 1. There is no range check, so zero or negative
        /// values are stored as given.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [DrawingProperty]
        public int BarWidthNarrow {
            get { return m_barWidthNarrow; }
            set {
                if (m_barWidthNarrow == value) {
                    return;
                }
                // OnPropertyChangedEx receives the old value read straight from the field, which
                // is why this call must come before the assignment. The plain notification follows
                // the store.
                OnPropertyChangedEx("BarWidthNarrow", m_barWidthNarrow, value);
                m_barWidthNarrow = value;
                OnPropertyChanged("BarWidthNarrow");
            }
        }

        /// <summary>
        /// Wide bar width with a default of 3. No check ties it to BarWidthNarrow, so a wide width
        /// smaller than the narrow one is accepted.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [DrawingProperty]
        public int BarWidthWide {
            get { return m_barWidthWide; }
            set {
                if (m_barWidthWide == value) {
                    return;
                }
                OnPropertyChangedEx("BarWidthWide", m_barWidthWide, value);
                m_barWidthWide = value;
                OnPropertyChanged("BarWidthWide");
            }
        }


        /// <summary>
        /// Unlike most setters, this one stores the new value first and then reports. The
        /// before/after pair stays correct because the old value is kept in a local, but the field
        /// already holds the new value when OnPropertyChangedEx runs.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [DrawingProperty]
        public int FaultyDotAdjustLeft {
            get { return m_faultyDotAdjustLeft; }
            set {
                if (m_faultyDotAdjustLeft == value) {
                    return;
                }

                // Values outside FaultyDotAdjustLeftMin to FaultyDotAdjustLeftMax reach this throw.
                if ((value < FaultyDotAdjustLeftMin) || (value > FaultyDotAdjustLeftMax)) {
                    throw new ArgumentException(string.Format("value {0} is not possible for FaultyDotAdjustLeft property", value));
                }

                // The local is required because the next line overwrites the field before the old
                // value is reported.
                var before = m_faultyDotAdjustLeft;
                m_faultyDotAdjustLeft = value;

                OnPropertyChangedEx("FaultyDotAdjustLeft", before, value);
                OnPropertyChanged("FaultyDotAdjustLeft");
            }
        }

        /// <summary>
        /// Uses the same store-then-report order as FaultyDotAdjustLeft, but the bounds check is
        /// delegated to Utils.Utils.CheckRange with a single inclusive Range.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [DrawingProperty]
        public int FaultyDotAdjustRight {
            get { return m_faultyDotAdjustRight; }
            set {
                if (m_faultyDotAdjustRight == value) {
                    return;
                }

                // The check runs before anything is stored or reported. If CheckRange throws, for
                // example for 40000, the field keeps its old value and no notification is raised.
                Utils.Utils.CheckRange(value, "FaultyDotAdjustRight", new Range(FaultyDotAdjustRightMin, FaultyDotAdjustRightMax));

                var before = m_faultyDotAdjustRight;
                m_faultyDotAdjustRight = value;

                OnPropertyChangedEx("FaultyDotAdjustRight", before, value);
                OnPropertyChanged("FaultyDotAdjustRight");
            }
        }

        /// <summary>
        /// Limited to WidthEnlargementMin through WidthEnlargementMax. A value such as 31 reaches
        /// CheckRange with Range(1, 30) before anything is stored, so a rejection leaves the item
        /// unchanged.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [DrawingProperty]
        public int WidthEnlargement {
            get { return m_widthEnlargement; }
            set {
                if (m_widthEnlargement == value) {
                    return;
                }

                Utils.Utils.CheckRange(value, "WidthEnlargement", new Range(WidthEnlargementMin, WidthEnlargementMax));

                OnPropertyChangedEx("WidthEnlargement", m_widthEnlargement, value);
                m_widthEnlargement = value;
                OnPropertyChanged("WidthEnlargement");
            }
        }

        /// <summary>
        /// Barcode type name, which must exactly match an entry of PossibleBarcodes. The equality
        /// check comes first, so re-assigning the current value returns without validation or
        /// events.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [DrawingProperty]
        [TypeConverter(typeof(Barcodes))]
        public string Type {
            get { return m_type; }
            set {
                if (m_type == value) {
                    return;
                }

                // Contains from System.Linq scans the array. A null value or a wrongly cased name
                // is not found, so ArgumentException is thrown before any event, and the previous
                // type stays in place.
                if (!PossibleBarcodes.Contains(value)) {
                    throw new ArgumentException(string.Format("value {0} is not possible for Type property", value));
                }

                OnPropertyChangedEx("Type", m_type, value);
                m_type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Bar height with a default of 100 and no range check, so any int, including zero or a
        /// negative number, is stored.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [DrawingProperty]
        public int Height {
            get { return m_height; }
            set {
                if (m_height == value) {
                    return;
                }

                OnPropertyChangedEx("Height", m_height, value);
                m_height = value;
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Text and BarcodeAdvanced are read-only references; callers change the settings through
        /// the sub-object's own properties. XmlIgnore keeps XmlSerializer away from them, and
        /// OnSerialize and OnDeserialize handle them by hand. ExpandableObjectConverter lets a
        /// property grid show their members nested under this item.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [XmlIgnore]
        public BarText Text {
            get { return m_text; }
        }

        /// <summary>
        /// The instance is fixed at construction, so no setter exists and no change is ever raised
        /// for a replaced object; only changes inside it are forwarded.
        /// </summary>
        [Category("BarcodeLabelItem")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [XmlIgnore]
        public BarcodeAdvancedType BarcodeAdvanced {
            get { return m_barcodeAdvanced; }
        }

        #endregion

        #region checks

        /// <summary>
        /// Re-raises any change inside m_text as a change named "BarText" on this item. The
        /// sub-property name carried in e is dropped, so listeners only learn that something in the
        /// text settings changed. The name raised is "BarText", not the property name "Text".
        /// </summary>
        private void m_text_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            OnPropertyChanged("BarText");
        }

        /// <summary>
        /// Forwards the same way for the advanced settings, under the name "BarcodeAdvanced", which
        /// matches the property name.
        /// </summary>
        private void BarcodeAdvancedOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            OnPropertyChanged("BarcodeAdvanced");
        }

        #endregion

        /// <summary>
        /// Text settings for the barcode: alignment, distance, font, size, offsets, magnification,
        /// slant and width enlargement. Its setters run the range test before the equality test and
        /// throw ArgumentOutOfRangeException without a parameter name. Each valid change raises
        /// PropertyChangedEx with the old and new values, stores the value, then raises
        /// PropertyChanged. The outer item listens only to the latter.
        /// </summary>
        [DrawingType(Name = "BarText ")]
        public class BarText : INotifyPropertyChangedEx {
            /// <summary>
            /// All defaults lie inside the setters' ranges. For example, Height 8 satisfies the
            /// minimum of 1, and WidthEnlargement 100 lies within 1 to 1000. They are assigned
            /// without going through the setters.
            /// </summary>
            private LabelItem.AlignmentEnum m_alignment = LabelItem.AlignmentEnum.CenterBottom;
            private int m_distance = 6;
            private bool m_enabled = true;
            private string m_fontName = "Univers";
            private int m_height = 8;
            private int m_heightMagnification = 1;
            private int m_horizontalOffset;
            private int m_slant;
            private int m_verticalOffset;
            private int m_widthMagnification = 1;
            private int m_widthEnlargement = 100;

            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler<PropertyChangedEx> PropertyChangedEx;

            /// <summary>
            /// Copies the delegate into a local before the null test, so the same delegate instance
            /// that was tested is the one invoked. With no subscribers, nothing happens.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName) {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Raises PropertyChangedEx with the name and the old and new values boxed as object.
            /// Without subscribers it does nothing.
            /// </summary>
            protected void OnPropertyChangedEx(string name, object before, object after) {
                if (PropertyChangedEx != null) {
                    PropertyChangedEx(this, new PropertyChangedEx(name, before, after));
                }
            }


            /// <summary>
            /// No validation runs here. Any AlignmentEnum value is stored, including a numeric
            /// value cast to the enum that names no member.
            /// </summary>
            public LabelItem.AlignmentEnum Alignment {
                get { return m_alignment; }
                set {
                    if (m_alignment == value) {
                        return;
                    }
                    OnPropertyChangedEx("Alignment", m_alignment, value);
                    m_alignment = value;
                    OnPropertyChanged("Alignment");
                }
            }

            /// <summary>
            /// Must be zero or more. A value of -1 throws before the equality test, so the field
            /// and listeners are untouched.
            /// </summary>
            [DrawingProperty]
            public int Distance {
                get { return m_distance; }
                set {
                    if (value < 0) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_distance == value) {
                        return;
                    }
                    OnPropertyChangedEx("Distance", m_distance, value);
                    m_distance = value;
                    OnPropertyChanged("Distance");
                }
            }

            [DrawingProperty]
            public bool Enabled {
                get { return m_enabled; }
                set {
                    if (m_enabled == value) {
                        return;
                    }
                    OnPropertyChangedEx("Enabled", m_enabled, value);
                    m_enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }

            /// <summary>
            /// Accepts any string, including null or empty. String == compares content, so
            /// assigning an equal string held in a different instance is a no-op.
            /// </summary>
            [DrawingProperty]
            public string FontName {
                get { return m_fontName; }
                set {
                    if (m_fontName == value) {
                        return;
                    }
                    OnPropertyChangedEx("FontName", m_fontName, value);
                    m_fontName = value;
                    OnPropertyChanged("FontName");
                }
            }

            /// <summary>
            /// Must be at least 1; a value of 0 throws ArgumentOutOfRangeException.
            /// </summary>
            [DrawingProperty]
            public int Height {
                get { return m_height; }
                set {
                    if (value < 1) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_height == value) {
                        return;
                    }
                    OnPropertyChangedEx("Height", m_height, value);
                    m_height = value;
                    OnPropertyChanged("Height");
                }
            }

            /// <summary>
            /// Accepts 1 to 4 inclusive, so 0 and 5 both throw. WidthMagnification below uses the
            /// same bounds.
            /// </summary>
            [DrawingProperty]
            public int HeightMagnification {
                get { return m_heightMagnification; }
                set {
                    if (value < 1 || value > 4) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_heightMagnification == value) {
                        return;
                    }
                    OnPropertyChangedEx("HeightMagnification", m_heightMagnification, value);
                    m_heightMagnification = value;
                    OnPropertyChanged("HeightMagnification");
                }
            }

            /// <summary>
            /// Cannot be negative. VerticalOffset below applies the same rule, so both offsets only
            /// move in one direction from 0.
            /// </summary>
            [DrawingProperty]
            public int HorizontalOffset {
                get { return m_horizontalOffset; }
                set {
                    if (value < 0) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_horizontalOffset == value) {
                        return;
                    }
                    OnPropertyChangedEx("HorizontalOffset", m_horizontalOffset, value);
                    m_horizontalOffset = value;
                    OnPropertyChanged("HorizontalOffset");
                }
            }

            /// <summary>
            /// Accepts 0 to 90 inclusive; 91 throws.
            /// </summary>
            [DrawingProperty]
            public int Slant {
                get { return m_slant; }
                set {
                    if (value < 0 || value > 90) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_slant == value) {
                        return;
                    }
                    OnPropertyChangedEx("Slant", m_slant, value);
                    m_slant = value;
                    OnPropertyChanged("Slant");
                }
            }

            [DrawingProperty]
            public int VerticalOffset {
                get { return m_verticalOffset; }
                set {
                    if (value < 0) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_verticalOffset == value) {
                        return;
                    }
                    OnPropertyChangedEx("VerticalOffset", m_verticalOffset, value);
                    m_verticalOffset = value;
                    OnPropertyChanged("VerticalOffset");
                }
            }

            /// <summary>
            /// Accepts 1 to 1000 inclusive, with a default of 100. It is independent of the outer
            /// item's WidthEnlargement, which is limited to 1 to 30 and defaults to 1.
            /// </summary>
            [DrawingProperty]
            public int WidthEnlargement {
                get { return m_widthEnlargement; }
                set {
                    if (value < 1 || value > 1000) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_widthEnlargement == value) {
                        return;
                    }
                    OnPropertyChangedEx("WidthEnlargement", m_widthEnlargement, value);
                    m_widthEnlargement = value;
                    OnPropertyChanged("WidthEnlargement");
                }
            }

            [DrawingProperty]
            public int WidthMagnification {
                get { return m_widthMagnification; }
                set {
                    if (value < 1 || value > 4) {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (m_widthMagnification == value) {
                        return;
                    }
                    OnPropertyChangedEx("WidthMagnification", m_widthMagnification, value);
                    m_widthMagnification = value;
                    OnPropertyChanged("WidthMagnification");
                }
            }
        }

        /// <summary>
        /// Holds symbology-specific options as nullable values, so null is a state distinct from
        /// every number or flag. Setters compare with lifted ==, where null == null is true and
        /// null == 0 is false. Some setters then validate through CheckRange. After that they
        /// report old and new values, store, and raise PropertyChanged.
        /// </summary>
        [DrawingType(Name = "Barcode")]
        public class BarcodeAdvancedType : INotifyPropertyChangedEx {
            #region Member variables

            /// <summary>
            /// Most fields start with concrete values, but m_errorCorrection, m_flagCharacter and
            /// m_separatorRowHeight start null. None of these initial values passes through the
            /// setters' checks.
            /// </summary>
            private int? m_aspectHeightRatio = 2;
            private int? m_aspectWidthRatio = 3;
            private int? m_barcodeShape = 0;
            private int? m_barcodeSize = 0;
            private bool? m_barText2DEnable = false;
            private int? m_barTextScaling = 2;
            private bool? m_characterExclusion = false;
            private int? m_columns = 0;
            private int? m_columnsPerRow = 0;
            private int? m_dataStructureFormat = 0;
            private bool? m_ECISupport = false;
            private int? m_errorCorrection;
            private bool? m_flagCharacter;
            private int? m_height2D = 0;
            private bool? m_keyboardEntryCheck = true;
            private bool? m_menuSymbol = false;
            private bool? m_reflectanceReversal = false;
            private int? m_rows = 0;
            private int? m_securityLevel = 2;
            private int? m_segmentsPerRow = 2;
            private int? m_selectableECI = 1;
            private int? m_separatorCharacter = 124;
            private int? m_separatorRowHeight;
            private bool? m_startStopCharacters = true;
            private int? m_symbolAppend = 1;
            private bool? m_truncate = false;

            #endregion

            #region INotifyPropertyChangedEx Members

            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler<PropertyChangedEx> PropertyChangedEx;

            #endregion

            /// <summary>
            /// No check runs here, so any int or null is stored. AspectWidthRatio behaves the same
            /// way.
            /// </summary>
            [DrawingProperty]
            public int? AspectHeightRatio {
                get { return m_aspectHeightRatio; }
                set {
                    if (m_aspectHeightRatio == value) {
                        return;
                    }
                    OnPropertyChangedEx("AspectHeightRatio", m_aspectHeightRatio, value);
                    m_aspectHeightRatio = value;
                    OnPropertyChanged("AspectHeightRatio");
                }
            }

            [DrawingProperty]
            public int? AspectWidthRatio {
                get { return m_aspectWidthRatio; }
                set {
                    if (m_aspectWidthRatio == value) {
                        return;
                    }
                    OnPropertyChangedEx("AspectWidthRatio", m_aspectWidthRatio, value);
                    m_aspectWidthRatio = value;
                    OnPropertyChanged("AspectWidthRatio");
                }
            }

            /// <summary>
            /// Only 0 and 1 fall in the range given to CheckRange. A null value also reaches
            /// CheckRange, because the equality test returns early only when the current value is
            /// null too. The outcome for null is left to CheckRange.
            /// </summary>
            [DrawingProperty]
            public int? BarcodeShape {
                get { return m_barcodeShape; }
                set {
                    if (m_barcodeShape == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "BarcodeShape", new Range(0, 1));

                    OnPropertyChangedEx("BarcodeShape", m_barcodeShape, value);
                    m_barcodeShape = value;
                    OnPropertyChanged("BarcodeShape");
                }
            }

            /// <summary>
            /// Accepts 0 to 24 through CheckRange; the default of 0 is the lower bound.
            /// </summary>
            [DrawingProperty]
            public int? BarcodeSize {
                get { return m_barcodeSize; }
                set {
                    if (m_barcodeSize == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "BarcodeSize", new Range(0, 24));

                    OnPropertyChangedEx("BarcodeSize", m_barcodeSize, value);
                    m_barcodeSize = value;
                    OnPropertyChanged("BarcodeSize");
                }
            }

            /// <summary>
            /// Three states are possible: true, false and null. Changing from false to null counts
            /// as a change and raises both notifications.
            /// </summary>
            [DrawingProperty]
            public bool? BarText2DEnable {
                get { return m_barText2DEnable; }
                set {
                    if (m_barText2DEnable == value) {
                        return;
                    }
                    OnPropertyChangedEx("BarText2DEnable", m_barText2DEnable, value);
                    m_barText2DEnable = value;
                    OnPropertyChanged("BarText2DEnable");
                }
            }

            /// <summary>
            /// No range check runs, unlike most numeric options here, so the default of 2 can be
            /// replaced by any int or null.
            /// </summary>
            [DrawingProperty]
            public int? BarTextScaling {
                get { return m_barTextScaling; }
                set {
                    if (m_barTextScaling == value) {
                        return;
                    }
                    OnPropertyChangedEx("BarTextScaling", m_barTextScaling, value);
                    m_barTextScaling = value;
                    OnPropertyChanged("BarTextScaling");
                }
            }

            [DrawingProperty]
            public bool? CharacterExclusion {
                get { return m_characterExclusion; }
                set {
                    if (m_characterExclusion == value) {
                        return;
                    }
                    OnPropertyChangedEx("CharacterExclusion", m_characterExclusion, value);
                    m_characterExclusion = value;
                    OnPropertyChanged("CharacterExclusion");
                }
            }

            /// <summary>
            /// Limited to 0 through 4, while ColumnsPerRow below has no check at all.
            /// </summary>
            [DrawingProperty]
            public int? Columns {
                get { return m_columns; }
                set {
                    if (m_columns == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "Columns", new Range(0, 4));

                    OnPropertyChangedEx("Columns", m_columns, value);
                    m_columns = value;
                    OnPropertyChanged("Columns");
                }
            }

            [DrawingProperty]
            public int? ColumnsPerRow {
                get { return m_columnsPerRow; }
                set {
                    if (m_columnsPerRow == value) {
                        return;
                    }
                    OnPropertyChangedEx("ColumnsPerRow", m_columnsPerRow, value);
                    m_columnsPerRow = value;
                    OnPropertyChanged("ColumnsPerRow");
                }
            }

            /// <summary>
            /// Limited to 0 through 4 through CheckRange, the same bounds as Columns.
            /// </summary>
            [DrawingProperty]
            public int? DataStructureFormat {
                get { return m_dataStructureFormat; }
                set {
                    if (m_dataStructureFormat == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "DataStructureFormat", new Range(0, 4));

                    OnPropertyChangedEx("DataStructureFormat", m_dataStructureFormat, value);
                    m_dataStructureFormat = value;
                    OnPropertyChanged("DataStructureFormat");
                }
            }

            [DrawingProperty]
            public bool? ECISupport {
                get { return m_ECISupport; }
                set {
                    if (m_ECISupport == value) {
                        return;
                    }
                    OnPropertyChangedEx("ECISupport", m_ECISupport, value);
                    m_ECISupport = value;
                    OnPropertyChanged("ECISupport");
                }
            }

            /// <summary>
            /// Accepts a union of disjoint ranges: 0, 1 to 99, 101 to 104, 201 to 234, and 300. So
            /// 103 and 300 pass, while 100, 105, 200 and 250 fall between ranges and are rejected.
            /// The field starts null without passing through this check.
            /// </summary>
            [DrawingProperty]
            public int? ErrorCorrection {
                get { return m_errorCorrection; }
                set {
                    if (m_errorCorrection == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "ErrorCorrection", new Range(0, 0), new Range(1, 99), new Range(101, 104), new Range(201, 234), new Range(300, 300));

                    OnPropertyChangedEx("ErrorCorrection", m_errorCorrection, value);
                    m_errorCorrection = value;
                    OnPropertyChanged("ErrorCorrection");
                }
            }

            [DrawingProperty]
            public bool? FlagCharacter {
                get { return m_flagCharacter; }
                set {
                    if (m_flagCharacter == value) {
                        return;
                    }
                    OnPropertyChangedEx("FlagCharacter", m_flagCharacter, value);
                    m_flagCharacter = value;
                    OnPropertyChanged("FlagCharacter");
                }
            }

            /// <summary>
            /// No check runs; any int or null is stored.
            /// </summary>
            [DrawingProperty]
            public int? Height2D {
                get { return m_height2D; }
                set {
                    if (m_height2D == value) {
                        return;
                    }
                    OnPropertyChangedEx("Height2D", m_height2D, value);
                    m_height2D = value;
                    OnPropertyChanged("Height2D");
                }
            }

            [DrawingProperty]
            public bool? KeyboardEntryCheck {
                get { return m_keyboardEntryCheck; }
                set {
                    if (m_keyboardEntryCheck == value) {
                        return;
                    }
                    OnPropertyChangedEx("KeyboardEntryCheck", m_keyboardEntryCheck, value);
                    m_keyboardEntryCheck = value;
                    OnPropertyChanged("KeyboardEntryCheck");
                }
            }

            [DrawingProperty]
            public bool? MenuSymbol {
                get { return m_menuSymbol; }
                set {
                    if (m_menuSymbol == value) {
                        return;
                    }
                    OnPropertyChangedEx("MenuSymbol", m_menuSymbol, value);
                    m_menuSymbol = value;
                    OnPropertyChanged("MenuSymbol");
                }
            }

            [DrawingProperty]
            public bool? ReflectanceReversal {
                get { return m_reflectanceReversal; }
                set {
                    if (m_reflectanceReversal == value) {
                        return;
                    }
                    OnPropertyChangedEx("ReflectanceReversal", m_reflectanceReversal, value);
                    m_reflectanceReversal = value;
                    OnPropertyChanged("ReflectanceReversal");
                }
            }

            /// <summary>
            /// Accepts 0 or 4 through 44. Values 1 to 3 fall in the gap between the two ranges and
            /// are rejected, as is 45.
            /// </summary>
            [DrawingProperty]
            public int? Rows {
                get { return m_rows; }
                set {
                    if (m_rows == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "Rows", new Range(0, 0), new Range(4, 44));

                    OnPropertyChangedEx("Rows", m_rows, value);
                    m_rows = value;
                    OnPropertyChanged("Rows");
                }
            }

            /// <summary>
            /// Accepts 1 to 5 with a default of 2, so 0 is rejected even though many other options
            /// here allow it.
            /// </summary>
            [DrawingProperty]
            public int? SecurityLevel {
                get { return m_securityLevel; }
                set {
                    if (m_securityLevel == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "SecurityLevel", new Range(1, 5));

                    OnPropertyChangedEx("SecurityLevel", m_securityLevel, value);
                    m_securityLevel = value;
                    OnPropertyChanged("SecurityLevel");
                }
            }

            /// <summary>
            /// Accepts 2 to 22. The default of 2 is the lower bound, so lowering it to 1 is
            /// rejected.
            /// </summary>
            [DrawingProperty]
            public int? SegmentsPerRow {
                get { return m_segmentsPerRow; }
                set {
                    if (m_segmentsPerRow == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "SegmentsPerRow", new Range(2, 22));

                    OnPropertyChangedEx("SegmentsPerRow", m_segmentsPerRow, value);
                    m_segmentsPerRow = value;
                    OnPropertyChanged("SegmentsPerRow");
                }
            }

            /// <summary>
            /// Accepts 1 to 5 with a default of 1, the lower bound.
            /// </summary>
            [DrawingProperty]
            public int? SelectableECI {
                get { return m_selectableECI; }
                set {
                    if (m_selectableECI == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "SelectableECI", new Range(1, 5));

                    OnPropertyChangedEx("SelectableECI", m_selectableECI, value);
                    m_selectableECI = value;
                    OnPropertyChanged("SelectableECI");
                }
            }

            /// <summary>
            /// Accepts 2 to 47 and 58 to 255, leaving 48 to 57 as a gap. The default of 124 sits in
            /// the upper range, while 50 would be rejected.
            /// </summary>
            [DrawingProperty]
            public int? SeparatorCharacter {
                get { return m_separatorCharacter; }
                set {
                    if (m_separatorCharacter == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "SeparatorCharacter", new Range(2, 47), new Range(58, 255));

                    OnPropertyChangedEx("SeparatorCharacter", m_separatorCharacter, value);
                    m_separatorCharacter = value;
                    OnPropertyChanged("SeparatorCharacter");
                }
            }

            /// <summary>
            /// No check runs. The field starts null, and any int or null is stored.
            /// </summary>
            [DrawingProperty]
            public int? SeparatorRowHeight {
                get { return m_separatorRowHeight; }
                set {
                    if (m_separatorRowHeight == value) {
                        return;
                    }
                    OnPropertyChangedEx("SeparatorRowHeight", m_separatorRowHeight, value);
                    m_separatorRowHeight = value;
                    OnPropertyChanged("SeparatorRowHeight");
                }
            }

            [DrawingProperty]
            public bool? StartStopCharacters {
                get { return m_startStopCharacters; }
                set {
                    if (m_startStopCharacters == value) {
                        return;
                    }
                    OnPropertyChangedEx("StartStopCharacters", m_startStopCharacters, value);
                    m_startStopCharacters = value;
                    OnPropertyChanged("StartStopCharacters");
                }
            }

            /// <summary>
            /// Accepts 1 to 26 with a default of 1.
            /// </summary>
            [DrawingProperty]
            public int? SymbolAppend {
                get { return m_symbolAppend; }
                set {
                    if (m_symbolAppend == value) {
                        return;
                    }

                    Utils.Utils.CheckRange(value, "SymbolAppend", new Range(1, 26));

                    OnPropertyChangedEx("SymbolAppend", m_symbolAppend, value);
                    m_symbolAppend = value;
                    OnPropertyChanged("SymbolAppend");
                }
            }

            [DrawingProperty]
            public bool? Truncate {
                get { return m_truncate; }
                set {
                    if (m_truncate == value) {
                        return;
                    }
                    OnPropertyChangedEx("Truncate", m_truncate, value);
                    m_truncate = value;
                    OnPropertyChanged("Truncate");
                }
            }

            /// <summary>
            /// Private, unlike the matching BarText helper. It tests the event field and invokes
            /// it; the outer item's forwarding handler is reached through this call.
            /// </summary>
            private void OnPropertyChanged(string name) {
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }

            /// <summary>
            /// No subscriber is attached in this class. Nullable values are boxed, so a null old or
            /// new value arrives as a null object.
            /// </summary>
            protected void OnPropertyChangedEx(string name, object before, object after) {
                if (PropertyChangedEx != null) {
                    PropertyChangedEx(this, new PropertyChangedEx(name, before, after));
                }
            }
        }

        /// <summary>
        /// Reports "Barcode" to the base class through this override. The nested "BarcodeAdvanced"
        /// and "BarcodeText" elements are added under the element that serialization passes in.
        /// </summary>
        protected override string ElementName {
            get { return "Barcode"; }
        }

        /// <summary>
        /// The base part runs first, then the nested elements are read. Each nested element is
        /// optional; if one is missing, the matching sub-object keeps its current values, which are
        /// the defaults on a new item. Values go into the existing readonly instances, so the
        /// constructor's subscriptions remain attached.
        /// </summary>
        protected override void OnDeserialize(XElement element) {
            base.OnDeserialize(element);

            var barcodeAdvanced = element.Element("BarcodeAdvanced");
            if (barcodeAdvanced != null) {
                XmlSerializerHelper.DeserializeProperties(m_barcodeAdvanced, barcodeAdvanced);
            }

            // The element name is "BarcodeText", not "Text" or "BarText". It must match the name
            // OnSerialize writes, or the text settings are not restored.
            var barText = element.Element("BarcodeText");
            if (barText != null) {
                XmlSerializerHelper.DeserializeProperties(m_text, barText);
            }
        }

        /// <summary>
        /// The base part is written first. Then both nested elements are always appended, advanced
        /// options before text settings, even when every value is still a default. Their names must
        /// stay in step with OnDeserialize; renaming only one side would drop those settings on
        /// load.
        /// </summary>
        protected override void OnSerialize(XElement element) {
            base.OnSerialize(element);

            var barcodeAdvanced = new XElement("BarcodeAdvanced");
            XmlSerializerHelper.SerializeProperties(m_barcodeAdvanced, barcodeAdvanced);
            element.Add(barcodeAdvanced);

            var barText = new XElement("BarcodeText");
            XmlSerializerHelper.SerializeProperties(m_text, barText);
            element.Add(barText);
        }
    }
}
