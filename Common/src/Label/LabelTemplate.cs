/*
 * A label template holds an observable list of label items, its own name and its size, and turns
 * any change to an item into a PropertyChanged "Items" notification on the template. Adding an
 * item to Items subscribes the template to that item, and removing one unsubscribes it. Serialize
 * writes the template's properties and then one child element per item. Deserialize reads the
 * properties back and creates items by element name, one type at a time. The two property events
 * follow the same pattern as on the items, but item changes reach listeners only through
 * PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Common.Label
{
    /// <summary>
    /// Шаблон ярлыка состоящий из набора ярлыковых элементов.
    /// </summary>
    public class LabelTemplate : INotifyPropertyChangedEx
    {
        /// <summary>
        /// The handler is attached in the constructor, so every item added later, including those
        /// added by Deserialize, gets subscribed.
        /// </summary>
        public LabelTemplate()
        {
            // The counter is static and shared by all templates, and it is incremented before use.
            // The first template built in the process therefore gets number 1, the second 2, and
            // so on. A name loaded by Deserialize replaces this default.
            m_name = String.Format("новый шаблон {0}", ++mS_counter);
            m_items.CollectionChanged += m_items_CollectionChanged;
        }

        #region INotifyPropertyChangedEx implementation

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<PropertyChangedEx> PropertyChangedEx;

        private void OnPropertyChangedEx(string name, object before, object after)
        {
            if (PropertyChangedEx != null)
            {
                PropertyChangedEx(this, new PropertyChangedEx(name, before, after));
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// The handler runs for every change to Items. It ends by raising PropertyChanged "Items",
        /// so adding, removing or moving an item all refresh the bound view.
        /// </summary>
        private void m_items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // подписываемся на событие PropertyChanged добавленных элементов
            // и отписываемся от удалённых

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // OfType skips anything that is not a LabelItem. It also copes with several items
                // added at once.
                foreach (var labelItem in e.NewItems.OfType<LabelItem>())
                {
                    labelItem.PropertyChanged += labelItem_PropertyChanged;
                }
            }

            // Remove, Replace and Reset-less actions carry OldItems; Clear gives no OldItems, so
            // cleared items unsubscribe in labelItem_PropertyChanged on their next change.
            if (e.OldItems != null)
            {
                foreach (var labelItem in e.OldItems.OfType<LabelItem>())
                {
                    labelItem.PropertyChanged -= labelItem_PropertyChanged;
                }
            }

            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Every property change of a subscribed item is forwarded as a single "Items"
        /// notification. The name of the item property that changed is not passed on.
        /// </summary>
        private void labelItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An item that is no longer in the list detaches itself on its first change and raises
            // nothing, which covers items left subscribed after a Clear. The Contains check scans
            // the whole list on every change.
            if (!m_items.Contains((LabelItem)sender))
            {
                ((LabelItem)sender).PropertyChanged -= labelItem_PropertyChanged;
                return;
            }

            OnPropertyChanged("Items");
        }

        private string m_friendlyName;

        /// <summary>
        /// Это имя будет отображаться в GUI
        /// Если оставить пустым - отображаться будет Name
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return m_friendlyName;
            }

            set
            {
                if (m_friendlyName == value)
                {
                    return;
                }

                m_friendlyName = value;
                OnPropertyChanged("FriendlyName");
            }
        }

        private string m_name;

        /// <summary>
        /// Имя шаблона ярлыка
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                if (m_name == value)
                {
                    return;
                }

                // PropertyChangedEx fires before the field is assigned, so a handler that reads
                // Name still sees the old value. PropertyChanged fires after the assignment.
                OnPropertyChangedEx("name", m_name, value);
                m_name = value;
                OnPropertyChanged("Name");
            }
        }

        

        /// <summary>
        /// колекция LabelItemов на данный момент
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<LabelItem> Items
        {
            get
            {
               return m_items;
            }

           
        }

        /// <summary>
        /// Ширина шаблона ярлыка
        /// </summary>
        [XmlIgnore]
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

                // Width and Height follow the same order: PropertyChangedEx while the old value is
                // still stored, then the assignment, then PropertyChanged. Neither setter checks
                // the range.
                OnPropertyChangedEx("Width", m_width, value);
                m_width = value;
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// высота шаблона ярлыка
        /// </summary>
        [XmlIgnore]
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

                OnPropertyChangedEx("Height", m_height, value);
                m_height = value;
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// сериализация шаблона
        /// </summary>
        /// <returns></returns>
        public XElement Serialize()
        {
            // The root element is always named "LabelTemplate", whatever the template is called.
            var element = new XElement("LabelTemplate");

            XmlSerializerHelper.SerializeProperties(this, element);

            // Each item writes itself under its own ElementName. Those names must match the
            // strings searched for in Deserialize, or the item is dropped when the template is
            // loaded again.
            foreach (var item in Items)
            {
                element.Add(item.Serialize());
            }

            return element;
        }

        /// <summary>
        /// десериализация шаблона
        /// </summary>
        /// <param name="element"></param>
        public void Deserialize(XElement element)
        {
            // New items are appended to whatever Items already holds. Loading into a template that
            // is not empty therefore keeps its old items.
            XmlSerializerHelper.DeserializeProperties(this, element);
            // Descendants finds matching elements at any depth, not only direct children. The
            // blocks run one element name after another, so after loading, Items lists all Text
            // items, then TextBox, Barcode, Image, Ellipse, Line and Rectangle, rather than the
            // XML order. "Text" does not match "TextBox" elements, because element names are
            // compared in full.
            element.Descendants("Text").Select(el =>
                                                   {
                                                       var ti = new TextLabelItem();

                                                       // Each item is fully deserialized before it is
                                                       // added, so its own change events during loading
                                                       // reach no template handler.
                                                       ti.Deserialize(el);
                                                       return ti;
                                                   }).ToList().ForEach(Items.Add); 
        
            element.Descendants("TextBox").Select(el => {
                                                            var ti = new TextBoxLabelItem();

                                                            ti.Deserialize(el);
                                                            return ti;
                                                        }).ToList().ForEach(Items.Add);

            element.Descendants("Barcode").Select(el =>
                                                      {
                                                          var ti = new BarcodeLabelItem();

                                                          ti.Deserialize(el);
                                                          return ti;
                                                      }).ToList().ForEach(Items.Add);

            element.Descendants("Image").Select(el =>
                                                    {
                                                        var ti = new ImageLabelItem();

                                                        ti.Deserialize(el);
                                                        return ti;
                                                    }).ToList().ForEach(Items.Add);
            element.Descendants("Ellipse").Select(el =>
                                                      {
                                                          var ti = new EllipseLabelItem();

                                                          ti.Deserialize(el);
                                                          return ti;
                                                      }).ToList().ForEach(Items.Add);

            element.Descendants("Line").Select(el =>
                                                   {
                                                       var ti = new LineLabelItem();

                                                       ti.Deserialize(el);
                                                       return ti;
                                                   }).ToList().ForEach(Items.Add);

            element.Descendants("Rectangle").Select(el =>
                                                        {
                                                            var ti = new RectangleLabelItem();

                                                            ti.Deserialize(el);
                                                            return ti;
                                                        }).ToList().ForEach(Items.Add);
         }

        /// <summary>
        /// The field is readonly and Items has no setter, so the collection and its
        /// CollectionChanged subscription last for the template's lifetime.
        /// </summary>
        private readonly ObservableCollection<LabelItem> m_items = new ObservableCollection<LabelItem>();

        /// <summary>
        /// счетчик, для того чтобы у всех новых шаблонов уникальные имена создавать
        /// </summary>
        private static int mS_counter;

        private int m_width;
        private int m_height;
    }
}
