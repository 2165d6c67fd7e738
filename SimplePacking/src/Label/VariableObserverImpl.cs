/*
 * Exposes a project's portion-scoped variables as properties of one object, through
 * ICustomTypeDescriptor, so a property grid can list and edit them. Each GetProperties call
 * rebuilds the descriptor list from five project collections and groups each variable under the
 * category name passed with its collection. During the rebuild, the handlers are detached and then
 * attached again. The Invalidate event fires when any of these collections changes or a listed
 * variable is renamed, which tells the owner to ask for the properties again.
 */
using Common;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace SimplePacking.Label
{
    internal class VariableObserverImpl : ICustomTypeDescriptor
    {
        /// <summary>
        /// This is the source of all five variable collections read on every rebuild.
        /// </summary>
        private readonly Project m_project;

        #region Invalidate Event

        /// <summary>
        /// Raised on a collection add or remove and on a variable's Name change. Listeners should
        /// call GetProperties again.
        /// </summary>
        public event EventHandler Invalidate;

        private void OnInvalidate()
        {
            Invalidate?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Replaced by a new instance on each rebuild, so an earlier returned collection is never
        /// changed afterwards.
        /// </summary>
        private PropertyDescriptorCollection m_propertyDescriptorCollection
            = new PropertyDescriptorCollection(new PropertyDescriptor[] { });

        public VariableObserverImpl(Project project)
        {
            m_project = project;
        }

        /// <summary>
        /// Removes the collection handler and the PropertyChanged handler from every current
        /// member. Removing a handler that was never added does nothing.
        /// </summary>
        private void DetachVariableCollection(ObservableCollection<Variable> collection)
        {
            collection.CollectionChanged -= OnCollectionChanged;

            collection.ToList().ForEach(@var =>
            {
                @var.PropertyChanged -= VariableOnPropertyChanged;
            });
        }

        /// <summary>
        /// Adds a descriptor for each variable whose scope is Portion, including those in the box,
        /// pallet and other collections. Only those variables get a PropertyChanged handler.
        /// </summary>
        private void AttachVariableCollection(ObservableCollection<Variable> collection, string collectionName)
        {
            collection.CollectionChanged += OnCollectionChanged;
            collection
                .Where(x => x.Scope == VariableScope.Portion)
                .Select(@var =>
             new VariablePropertyDescriptor(@var, @var.Name, new Attribute[]
             {
                new BrowsableAttribute(true),
                new CategoryAttribute(collectionName),
             }))
             .ToList()
             .ForEach(d =>
             {
                 m_propertyDescriptorCollection.Add(d);
             });

            collection
                .Where(x => x.Scope == VariableScope.Portion)
                .ToList()
                .ForEach(@var =>
                {
                    @var.PropertyChanged += VariableOnPropertyChanged;
                });
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnInvalidate();
        }

        /// <summary>
        /// Value changes do not raise Invalidate. Only a rename does, because a rename changes the
        /// property's name in the grid.
        /// </summary>
        private void VariableOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(Variable.Name))
            {
                OnInvalidate();
            }
        }

        private PropertyDescriptorCollection CreateCollection()
        {
            // Detaching before attaching stops handlers from piling up when GetProperties is
            // called many times.
            DetachVariableCollection(m_project.PortionVariables);
            DetachVariableCollection(m_project.BoxVariables);
            DetachVariableCollection(m_project.ContainterVariables);
            DetachVariableCollection(m_project.OperatorVariables);
            DetachVariableCollection(m_project.UserRequestVariables);

            m_propertyDescriptorCollection = new PropertyDescriptorCollection(new PropertyDescriptor[] { });

            AttachVariableCollection(m_project.PortionVariables, "Порция");
            AttachVariableCollection(m_project.BoxVariables, "Ящик");
            AttachVariableCollection(m_project.ContainterVariables, "Паллет");
            AttachVariableCollection(m_project.OperatorVariables, "Оператор");
            AttachVariableCollection(m_project.UserRequestVariables, "По запросу");

            return m_propertyDescriptorCollection;
        }

        public AttributeCollection GetAttributes()
        {
            return new AttributeCollection(new Attribute[] { });
        }

        public string GetClassName()
        {
            return nameof(VariableObserver);
        }

        public string GetComponentName()
        {
            return nameof(VariableObserver);
        }

        public TypeConverter GetConverter()
        {
            // A string converter lets the grid show the object as text.
            return new StringConverter();
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return typeof(MultilineStringEditor);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return new EventDescriptorCollection(new EventDescriptor[] { });
        }

        public EventDescriptorCollection GetEvents()
        {
            return new EventDescriptorCollection(new EventDescriptor[] { });
        }

        /// <summary>
        /// The attribute filter is ignored, and the full set is rebuilt.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return CreateCollection();
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return CreateCollection();
        }

        /// <summary>
        /// Properties belong to this descriptor object, but the values themselves come from the
        /// Variable held by each descriptor.
        /// </summary>
        public Object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
