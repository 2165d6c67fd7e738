using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Common.Label
{
    /// <summary>
    /// Базовый класс для объекта, который имеет в наборе
    /// </summary>
    public abstract class LabelItem : INotifyPropertyChangedEx
    {
        /// <summary>
        /// Init reads the abstract ElementName from the base constructor, so subclass overrides
        /// must not depend on their own fields.
        /// </summary>
        protected LabelItem()
        {
            Init();
        }

        /// <summary>
        /// Возможные углы поворота
        /// </summary>
        public static readonly int[] PossibleDirections = {0,90,180,270};

        /// <summary>
        /// Для обработки изменении elementName_PropertyChanged в GUI
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised before PropertyChanged by most setters, carrying the old and new values.
        /// </summary>
        public event EventHandler<PropertyChangedEx> PropertyChangedEx;

        #region Параметры задания способа выравнивания

        /// <summary>
        /// Возможные значения в задание способа выравнивания
        /// </summary>
        public enum AlignmentEnum
        {
            /// <summary>
            /// Выравнивание объекта по левому нижнему краю
            /// </summary>
            LeftBottom = 1,

            /// <summary>
            /// Выравнивание объекта по центру снизу
            /// </summary>
            CenterBottom,

            /// <summary>
            /// Выравнивание объекта по правому нижнему краю
            /// </summary>
            RightBottom,

            /// <summary>
            /// Выравнивание объекта по левому краю и по середине
            /// </summary>
            LeftMiddle,

            /// <summary>
            /// Выравнивание объекта по центру и по середине
            /// </summary>
            CenterMiddle,

            /// <summary>
            /// Выравнивание объекта по правому краю и по середине
            /// </summary>
            RightMiddle,

            /// <summary>
            /// Выравнивание объекта по левому верхнему краю
            /// </summary>
            LeftTop,

            /// <summary>
            /// Выравнивание объекта по центру сверху
            /// </summary>
            CenterTop,

            /// <summary>
            /// Выравнивание объекта по правому верхнему краю
            /// </summary>
            RightTop,

            // The printer's names for the same nine values; files keep loading either name.
            BottomLeft = LeftBottom, BottomCentered = CenterBottom, BottomRight = RightBottom,
            LeftCentered = LeftMiddle, Centered = CenterMiddle, RightCentered = RightMiddle,
            TopLeft = LeftTop, TopCentered = CenterTop, TopRight = RightTop
        }

        /// <summary>
        /// Имя элемента <see cref="LabelItem"/>
        /// используется при сериализации {<see cref="Serialize"/>}/{<see cref="Deserialize"/>}
        /// </summary>
        protected abstract string ElementName { get; }

        /// <summary>
        /// New items are aligned to the top left corner by default.
        /// </summary>
        private AlignmentEnum m_alignment = AlignmentEnum.LeftTop;

        #endregion

        /// <summary>
        /// Имя элемента
        /// </summary>
        [DrawingProperty]
        [Category("LabelItem")]
        public string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                // The default name equals ElementName, for example "Text" for a TextLabelItem.
                if (m_name == value)
                {
                    return;
                }

                var before = m_name;
                m_name = value;
                OnPropertyChangedEx("Name", before, value);
                OnPropertyChanged("Name");
            }
        }

        private int m_y;

        /// <summary>
        /// координата Y
        /// </summary>
        [Category("LabelItem")]
        public int Y
        {
            get
            {
                return m_y;
            }

            set
            {
                if (m_y == value)
                {
                    return;
                }

                var before = m_y;
                m_y = value;
                OnPropertyChangedEx("Y", before, value);
                OnPropertyChanged("Y");
            }
        }

        private int m_x;

        /// <summary>
        /// координата X
        /// </summary>
        [Category("LabelItem")]
        public int X
        {
            get
            {
                return m_x;
            }

            set
            {
                if (m_x == value)
                {
                    return;
                }

                var before = m_x;
                m_x = value;
                OnPropertyChangedEx("X", before, value);
                OnPropertyChanged("X");
            }
        }

        /// <summary>
        /// способ выравнивания
        /// </summary>
        [Category("LabelItem")]
        public AlignmentEnum Alignment
        {
            get
            {
                return m_alignment;
            }

            set
            {
                if (m_alignment == value)
                {
                    return;
                }

                var before = m_alignment;
                m_alignment = value;
                OnPropertyChangedEx("Alignment", before, value);            
                OnPropertyChanged("Alignment");
            }
        }

        private int m_direction;

        /// <summary>
        /// угол поворота в градусах
        /// </summary>
        [Category("LabelItem")]
        [DrawingProperty]
        public int Direction
        {
            get
            {
                return m_direction;
            }

            set
            {
                if (m_direction == value)
                {
                    return;
                }

                // The check runs after the equality test, so setting the current value never
                // throws.
                if (!PossibleDirections.Contains(value))
                {
                    throw new ArgumentException(
                        String.Format("value {0} is not possible value for Direction property", value)           
                        );
                }

                var before = m_direction;
                m_direction = value;
                OnPropertyChangedEx("Direction", before, value);
                OnPropertyChanged("Direction");
            }
        }

        private int m_heightMagnification = 1;

        /// <summary>
        /// вертикальное растягивание
        /// </summary>
        [DrawingProperty]
        [Category("LabelItem")]        
        public int HeightMagnification
        {
            get
            {
                return m_heightMagnification;
            }

            set
            {
                if (m_heightMagnification == value)
                {
                    return;
                }

                // списано с WPF UpDown контрола
                 if (1 > value || value > 250)
                {
                    throw new ArgumentException(
                        String.Format("value {0} is not possible for HeightMagnification property", value)
               );
                }

                var before = m_heightMagnification;
                m_heightMagnification = value;
                OnPropertyChangedEx("HeightMagnification", before, value);
                OnPropertyChanged("HeightMagnification");
            }
        }

        private int m_widthMagnification = 1;

        /// <summary>
        /// горизонтальное растягивание
        /// </summary>
        [DrawingProperty]
        [Category("LabelItem")]
        public int WidthMagnification
        {
            get
            {
                return m_widthMagnification;
            }

            set
            {
                if (m_widthMagnification == value)
                {
                    return;
                }

                // списано с WPF UpDown контрола
                if(1 > value || value > 250)
                {
                    throw new ArgumentException(
                        String.Format("value {0} is not possible for WidthMagnification property", value)
               );                   
                }

                var before = m_widthMagnification;
                m_widthMagnification = value;
                OnPropertyChangedEx("WidthMagnification", before, value);
                OnPropertyChanged("WidthMagnification");
            }
        }

        private bool m_partialRendering;

        /// <summary>
        /// Возможность частичной печати
        /// </summary>
        [Category("LabelItem")]
        [DrawingProperty]
        public bool PartialRendering
        {
            get
            {
                return m_partialRendering;
            }

            set
            {
                if (m_partialRendering == value)
                {
                    return;
                }

                var before = m_partialRendering;
                m_partialRendering = value;
                OnPropertyChangedEx("PartialRendering", before, value);
                OnPropertyChanged("PartialRendering");
            }
        }

        /// <summary>
        /// хук для наследников, вызывается после десериализации свойств
        /// </summary>
        /// <param name="element"></param>
        protected virtual void OnDeserialize(XElement element)
        {}

        /// <summary>
        /// хук для наследников, вызывается после сериализации свойств
        /// </summary>
        /// <param name="element">элемент XML, в который сериализуется объект</param>
        protected virtual void OnSerialize(XElement element)
        {
        }

        private void Init()
        {
            // Gives every new item its element name, such as "Ellipse", as its starting Name.
            m_name = ElementName;
        }

        /// <summary>
        /// Сериализация
        /// </summary>
        /// <returns>собственно элемент XML</returns>
        public XElement Serialize()
        {
            // The element name identifies the item type and must match what
            // LabelTemplate.Deserialize searches for.
            var element = new XElement(ElementName);

            XmlSerializerHelper.SerializeProperties(this, element);
            OnSerialize(element);

            return element;
        }

        /// <summary>
        /// Десериализация, то есть создание нового объекта из XML
        /// </summary>
        /// <param name="element"></param>
        public void Deserialize(XElement element)
        {
            // Fills this existing instance; it does not create a new object, and OnDeserialize
            // runs only after the properties are set.
            XmlSerializerHelper.DeserializeProperties(this, element);
            OnDeserialize(element);
        }

        private string m_name;


        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        protected void OnPropertyChangedEx(string name, object before, object after)
        {
            if (PropertyChangedEx != null)
            {
                PropertyChangedEx(this, new PropertyChangedEx(name, before, after));
            }
        }
    }
}
