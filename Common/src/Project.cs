/*
 * Holds a project in memory: label templates, grouped variable and counter collections, a DataSet
 * of tables and the project settings. It reads and writes all of this as one XML document rooted
 * at SimplePackingProject. A dirty flag, HasChanges, is raised by handlers hooked onto the
 * collections, their items, the settings and each DataTable, and it is cleared only by the
 * constructor, Load and Save. Load empties the loaded collections, checks the file's version
 * against Version, then fills everything from the XML and replaces the DataSet when the file has
 * one; Save and SaveToStream both build their output through GetXDocument. Label sizes follow the
 * settings whenever a template is added or Width, Height or Dpi change, and the Selected*
 * properties track chosen rows and raise their own events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Common.Label;
using Common.Properties;

namespace Common
{
    /// <summary>
    /// Raises PropertyChanged only for Name, FileName and HasChanges; the row selections report
    /// through separate EventHandler events instead.
    /// </summary>
    public class Project : INotifyPropertyChanged
    {
        /// <summary>
        /// Element names for the groups under the Variables and Counters sections of the saved XML;
        /// Load and GetXDocument both use them, so renaming one makes files written earlier lose
        /// that group on load.
        /// </summary>
        public const string PortionSetName = "Portion";
        public const string BoxSetName = "Box";
        public const string ContainterSetName = "Container";
        public const string OperatorSetName = "Operator";
        public const string UserRequestSetName = "UserRequest";
        public const string SystemSetName = "System";
        public const string NomenclatureSetName = "Nomenclature";

        /// <summary>
        /// Table names inside DataSet; ProductTypesTableName is the table the SelectedProduct
        /// setter searches for the product's type.
        /// </summary>
        public const string ProductsTableName = "Products";
        public const string OperatorsTableName = "Operators";
        public const string ContaintersTableName = "Containers";
        public const string ProductTypesTableName = "ProductTypes";

        /// <summary>
        /// These collections are created and hooked in the constructor, so adding, removing or
        /// editing their items sets HasChanges.
        /// </summary>
        private readonly ObservableCollection<LabelTemplate> m_labelTemplates;
        private readonly ObservableCollection<Variable> m_portionVariables;
        private readonly ObservableCollection<Variable> m_boxVariables;
        private readonly ObservableCollection<Variable> m_containterVariables;
        private readonly ObservableCollection<Variable> m_operatorVariables;
        private readonly ObservableCollection<Variable> m_userRequestVariables;
        /// <summary>
        /// The constructor attaches no CollectionChanged handler to m_systemVariables, so its
        /// contents and values never mark the project changed.
        /// </summary>
        private readonly ObservableCollection<Variable> m_systemVariables;

        private readonly ObservableCollection<Counter> m_boxCounters;
        private readonly ObservableCollection<Counter> m_containterCounters;
        private readonly ObservableCollection<Counter> m_operatorCounters;
        private readonly ObservableCollection<Counter> m_userCounters;

        /// <summary>
        /// Created inline and not hooked anywhere here, so edits to these collections do not set
        /// HasChanges by themselves.
        /// </summary>
        private readonly ObservableCollection<Variable> m_nomenclatureVariables = new ObservableCollection<Variable>();
        private readonly ObservableCollection<Counter> m_productCounters = new ObservableCollection<Counter>();
        /// <summary>
        /// Per-product working copies of m_productCounters keyed by product Id, filled lazily by
        /// GetOrCreateCountersForProduct and emptied by Load.
        /// </summary>
        private readonly Dictionary<int, ObservableCollection<Counter>> m_runtimeProductCounters =
            new Dictionary<int, ObservableCollection<Counter>>();
        private readonly ObservableCollection<DynamicVariable> m_dynamicVariables = new ObservableCollection<DynamicVariable>();
        /// <summary>
        /// Font file bytes keyed by name; neither Load nor Save reads or writes this dictionary.
        /// </summary>
        private readonly Dictionary<string, byte[]> m_fontsDB = new Dictionary<string, byte[]>();

        /// <summary>
        /// Built-in totals placed in SystemVariables by the constructor; being readonly, the same
        /// instances stay in place across every Load.
        /// </summary>
        public readonly NumericVariable PortionCount;
        public readonly NumericVariable BoxWeight;
        public readonly NumericVariable BoxCount;
        public readonly NumericVariable ContainerWeight;
        public readonly NumericVariable ContainerCount;

        /// <summary>
        /// Replaced by Load when the file has a DataSet element, so a reference taken from DataSet
        /// before a Load may point to the previous set.
        /// </summary>
        private DataSet m_dataSet;
        private readonly ProjectSettings m_projectSettings;

        /// <summary>
        /// Changed only through the HasChanges setter so that listeners receive PropertyChanged.
        /// </summary>
        private bool m_hasChanges;
        private string m_name;
        private string m_fileName;

        public event EventHandler SelectedOperatorChanged;
        public event EventHandler SelectedProductChanged;
        public event EventHandler SelectedProductTypeChanged;
        public event EventHandler SelectedTaraChanged;
        public event EventHandler SelectedPortionTaraChanged;
        public event EventHandler SelectedContainerTaraChanged;
        public event EventHandler SelectedBoxTaraChanged;

        /// <summary>
        /// Selections are plain row references; the setters compare them by reference, not by row
        /// content.
        /// </summary>
        private DataRow m_selectedOperator;
        private DataRow m_selectedProduct;
        private DataRow m_selectedTara;
        private DataRow m_selectedPortionTara;
        private DataRow m_selectedContainerTara;
        private DataRow m_selectedBoxTara;

        /// <summary>
        /// Builds empty collections, hooks the DataSet, templates, settings and the variable and
        /// counter groups, creates the system totals, and ends with HasChanges false so a new
        /// project starts unmodified.
        /// </summary>
        public Project()
        {
            m_labelTemplates = new ObservableCollection<LabelTemplate>();
            m_portionVariables = new ObservableCollection<Variable>();
            m_boxVariables = new ObservableCollection<Variable>();
            m_containterVariables = new ObservableCollection<Variable>();
            m_operatorVariables = new ObservableCollection<Variable>();
            m_userRequestVariables = new ObservableCollection<Variable>();
            m_systemVariables = new ObservableCollection<Variable>();

            m_boxCounters = new ObservableCollection<Counter>();
            m_containterCounters = new ObservableCollection<Counter>();
            m_operatorCounters = new ObservableCollection<Counter>();
            m_userCounters = new ObservableCollection<Counter>();

            // Default project name, kept until Name is set.
            m_name = "Проект без названия";
            // SubscribeToDataSet must follow this assignment, since it hooks the tables already in
            // this set as well as any added later.
            m_dataSet = new Common.DataBase.SpDataSet();
            SubscribeToDataSet();

            // Templates get their own handler because each added template must also be resized to
            // the settings.
            m_labelTemplates.CollectionChanged += LabelTemplates_CollectionChanged;

            m_projectSettings = new ProjectSettings();
            // Any settings change marks the project changed; size-related ones also resize every
            // template.
            m_projectSettings.PropertyChanged += ProjectSettingsOnPropertyChanged;

            // The variable and counter groups share one handler that hooks each added item's
            // PropertyChanged; system, nomenclature and product collections are left out.
            m_portionVariables.CollectionChanged += ObservableCollection_OnChanged;
            m_boxVariables.CollectionChanged += ObservableCollection_OnChanged;
            m_containterVariables.CollectionChanged += ObservableCollection_OnChanged;
            m_operatorVariables.CollectionChanged += ObservableCollection_OnChanged;
            m_userRequestVariables.CollectionChanged += ObservableCollection_OnChanged;

            m_boxCounters.CollectionChanged += ObservableCollection_OnChanged;
            m_containterCounters.CollectionChanged += ObservableCollection_OnChanged;
            m_operatorCounters.CollectionChanged += ObservableCollection_OnChanged;
            m_userCounters.CollectionChanged += ObservableCollection_OnChanged;

            // инициализайия системных переменных
            PortionCount = new NumericVariable
            {
                Name = "PortionCount", DecimalPlaces = 5, MinValue = -99999.9999M, MaxValue = 99999.9999M
            };
            BoxWeight = new NumericVariable
            {
                Name = "BoxWeight", DecimalPlaces = 5, MinValue = -99999.9999M, MaxValue = 99999.9999M
            };
            BoxCount = new NumericVariable
            {
                Name = "BoxCount", DecimalPlaces = 5, MinValue = -99999.9999M, MaxValue = 99999.9999M
            };
            // Name is PalletWeight, not ContainerWeight, and ContainerCount below is named
            // PalletCount; any lookup by name must use these strings.
            ContainerWeight = new NumericVariable
            {
                Name = "PalletWeight", DecimalPlaces = 5, MinValue = -99999.9999M, MaxValue = 99999.9999M
            };
            ContainerCount = new NumericVariable
            {
                Name = "PalletCount", DecimalPlaces = 5, MinValue = -99999.9999M, MaxValue = 99999.9999M
            };

            // Adding these raises no HasChanges because m_systemVariables has no CollectionChanged
            // handler.
            m_systemVariables.Add(PortionCount);
            m_systemVariables.Add(BoxWeight);
            m_systemVariables.Add(BoxCount);
            m_systemVariables.Add(ContainerWeight);
            m_systemVariables.Add(ContainerCount);
            // Totals start at 0, not at MinValue; the Registrator only adds to them.
            m_systemVariables.ToList().ForEach(v => v.Value = 0m);

            // Forces the flag false; the setter raises PropertyChanged only if the value actually
            // differs.
            HasChanges = false;
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name; with no subscribers it does
        /// nothing.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// On Add it subscribes ProjectChanged to each new item implementing
        /// INotifyPropertyChanged, and on Remove it unsubscribes; Reset (raised by Clear), Replace
        /// and Move change no subscriptions. Every action, whatever its kind, ends by setting
        /// HasChanges.
        /// </summary>
        private void ObservableCollection_OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // OfType skips null entries and items that do not implement
                // INotifyPropertyChanged.
                foreach (var c in e.NewItems.OfType<INotifyPropertyChanged>())
                {
                    c.PropertyChanged += ProjectChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var c in e.OldItems.OfType<INotifyPropertyChanged>())
                {
                    c.PropertyChanged -= ProjectChanged;
                }
            }
            HasChanges = true;
        }

        /// <summary>
        /// Hooks table add and remove first, then every table already in the set; it is meant to
        /// run once per DataSet instance, because a second call would attach each handler twice.
        /// </summary>
        private void SubscribeToDataSet()
        {
            m_dataSet.Tables.CollectionChanged += TablesOnCollectionChanged;
            m_dataSet.Tables.OfType<DataTable>().ToList().ForEach(SubscribeToDataTable);
        }

        /// <summary>
        /// Only Width, Height or Dpi resize templates; any other settings property still sets
        /// HasChanges. Example: Width 50, Height 30, Dpi 203 gives 400 by 240; with Dpi 300, or any
        /// value but 203, it gives 600 by 360.
        /// </summary>
        private void ProjectSettingsOnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Width" ||
                propertyChangedEventArgs.PropertyName == "Height" ||
                propertyChangedEventArgs.PropertyName == "Dpi")
            {
                foreach (var c in m_labelTemplates)
                {
                    c.Height = m_projectSettings.Height*(m_projectSettings.Dpi == 203 ? 8 : 12);
                    c.Width = m_projectSettings.Width*(m_projectSettings.Dpi == 203 ? 8 : 12);
                    // Recomputes the same size from the settings, so the result equals the two
                    // assignments just made.
                    SetLabelTemplateSize(c);
                }
            }

            HasChanges = true;
        }

        /// <summary>
        /// All table-level change events go straight to ProjectChanged; TableNewRow goes through a
        /// filter because NewRow alone does not put a row into the table.
        /// </summary>
        private void SubscribeToDataTable(DataTable dataTable)
        {
            dataTable.ColumnChanged += ProjectChanged;
            dataTable.RowChanged += ProjectChanged;
            dataTable.RowDeleted += ProjectChanged;
            dataTable.TableCleared += ProjectChanged;
            dataTable.TableNewRow += DataTableOnTableNewRow;
        }

        private void DataTableOnTableNewRow(object sender, DataTableNewRowEventArgs dataTableNewRowEventArgs)
        {
            //следующая строка необходима, так как в DataRowChangeEventHandler нам нет возможности получить DataRowState.
            // в DataRowChangeEventHandler параметр в DataTableNewRowEventArgs равен DataRowState.Detached.
            if (dataTableNewRowEventArgs.Row.RowState != DataRowState.Detached)
            {
                // A row created by NewRow is reported later through RowChanged, once it is added
                // to the table.
                ProjectChanged(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Must detach exactly the handlers SubscribeToDataTable attached, or a removed table would
        /// keep setting HasChanges.
        /// </summary>
        private void UnSubscribeToDataTable(DataTable dataTable)
        {
            dataTable.ColumnChanged -= ProjectChanged;
            dataTable.RowChanged -= ProjectChanged;
            dataTable.RowDeleted -= ProjectChanged;
            dataTable.TableCleared -= ProjectChanged;
            dataTable.TableNewRow -= DataTableOnTableNewRow;
        }

        /// <summary>
        /// Keeps table subscriptions in step with the Tables collection of the current DataSet:
        /// added tables are hooked, removed ones unhooked, and any other action only sets
        /// HasChanges. Element is a DataTable for the Add and Remove cases.
        /// </summary>
        private void TablesOnCollectionChanged(object sender, CollectionChangeEventArgs collectionChangeEventArgs)
        {
            if (collectionChangeEventArgs.Action == CollectionChangeAction.Add)
            {
                var dt = (DataTable) collectionChangeEventArgs.Element;
                SubscribeToDataTable(dt);
            }
            else if (collectionChangeEventArgs.Action == CollectionChangeAction.Remove)
            {
                var dt = (DataTable) collectionChangeEventArgs.Element;
                UnSubscribeToDataTable(dt);
            }
            HasChanges = true;
        }

        /// <summary>
        /// Common sink for item, table and row events; it ignores sender and arguments and only
        /// raises the flag.
        /// </summary>
        private void ProjectChanged(object obj, EventArgs e)
        {
            HasChanges = true;
        }

        /// <summary>
        /// On Add each new template is hooked and immediately sized from ProjectSettings, so a
        /// template's own Width and Height are overwritten when it joins the project.
        /// </summary>
        private void LabelTemplates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var c in e.NewItems.OfType<LabelTemplate>())
                {
                    c.PropertyChanged += ProjectChanged;
                    SetLabelTemplateSize(c);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var c in e.OldItems.OfType<LabelTemplate>())
                {
                    c.PropertyChanged -= ProjectChanged;
                }
            }
            HasChanges = true;
        }

        /// <summary>
        /// Setting the same row again raises nothing; null is an accepted selection. HasChanges is
        /// not touched by any selection setter.
        /// </summary>
        public DataRow SelectedOperator
        {
            get { return m_selectedOperator; }
            set
            {
                if (m_selectedOperator == value) return;
                m_selectedOperator = value;

                if (SelectedOperatorChanged != null) SelectedOperatorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// SelectedProductChanged fires before SelectedProductType is updated, so its handlers
        /// still see the previous product type.
        /// </summary>
        public DataRow SelectedProduct
        {
            get { return m_selectedProduct; }
            set
            {
                if (m_selectedProduct == value) return;
                m_selectedProduct = value;

                if (SelectedProductChanged != null) SelectedProductChanged(this, EventArgs.Empty);

                // определение типа продукта
                DataRow productType = null;
                // A null product raises SelectedProductTypeChanged even when the type was already
                // null.
                if (m_selectedProduct == null)
                {
                    SelectedProductType = null;

                    if (SelectedProductTypeChanged != null) SelectedProductTypeChanged(this, EventArgs.Empty);

                    return;
                }

                // For an empty cell the indexer returns DBNull.Value rather than null, so the
                // search still runs, matches no Id and leaves productType null. Equals compares
                // boxed values by type as well as value: an int 3 finds the row whose Id is an int
                // 3, but not one holding a long 3.
                var productTypeId = m_selectedProduct["IdProductType"];
                if (productTypeId != null)
                {
                    productType =
                        m_dataSet.Tables[ProductTypesTableName].AsEnumerable()
                            .FirstOrDefault(d => Equals(d["Id"], productTypeId));
                }

                // Reference comparison; the type event fires only when a different row, or null,
                // results.
                if (SelectedProductType != productType)
                {
                    SelectedProductType = productType;

                    if (SelectedProductTypeChanged != null) SelectedProductTypeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Written only by the SelectedProduct setter.
        /// </summary>
        public DataRow SelectedProductType { get; private set; }

        /// <summary>
        /// Same pattern as SelectedOperator: the event fires only when a different reference is
        /// stored.
        /// </summary>
        public DataRow SelectedTara
        {
            get { return m_selectedTara; }
            set
            {
                if (m_selectedTara == value) return;
                m_selectedTara = value;

                if (SelectedTaraChanged != null) SelectedTaraChanged(this, EventArgs.Empty);
            }
        }

        public DataRow SelectedPortionTara
        {
            get { return m_selectedPortionTara; }
            set
            {
                if (m_selectedPortionTara == value) return;
                m_selectedPortionTara = value;

                if (SelectedPortionTaraChanged != null) SelectedPortionTaraChanged(this, EventArgs.Empty);
            }
        }

        public DataRow SelectedContainerTara
        {
            get { return m_selectedContainerTara; }
            set
            {
                if (m_selectedContainerTara == value) return;
                m_selectedContainerTara = value;

                if (SelectedContainerTaraChanged != null) SelectedContainerTaraChanged(this, EventArgs.Empty);
            }
        }

        public DataRow SelectedBoxTara
        {
            get { return m_selectedBoxTara; }
            set
            {
                if (m_selectedBoxTara == value) return;
                m_selectedBoxTara = value;

                if (SelectedBoxTaraChanged != null) SelectedBoxTaraChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sized to the settings on Add; see LabelTemplates_CollectionChanged.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<LabelTemplate> Labels
        {
            get { return m_labelTemplates; }
        }

        /// <summary>
        /// Returns whichever set is current; after a Load that replaced it, read this property
        /// again.
        /// </summary>
        [XmlIgnore]
        public DataSet DataSet
        {
            get { return m_dataSet; }
        }

        /// <summary>
        /// Format version written by Save and checked by Load; MajorVer and MinorVer split it at
        /// the dot.
        /// </summary>
        public string Version
        {
            get { return "2.1"; }
        }

        [XmlIgnore]
        public int MajorVer
        {
            get
            {
                // For "2.1": IndexOf gives 1 and Substring(0, 1) is "2", so the result is 2.
                var posPoint = Version.IndexOf('.');
                var majorVerStr = Version.Substring(0, posPoint);

                return int.Parse(majorVerStr);
            }
        }

        [XmlIgnore]
        public int MinorVer
        {
            get
            {
                // For "2.1": posPoint is 1 and Substring(2, 3 - 1 - 1) is "1", so the result is 1.
                var posPoint = Version.IndexOf('.');
                var minorVerStr = Version.Substring(posPoint + 1, Version.Length - posPoint - 1);

                return int.Parse(minorVerStr);
            }
        }

        /// <summary>
        /// Assigning the same value is ignored; a new name raises PropertyChanged and marks the
        /// project changed.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                if (m_name == value) return;
                m_name = value;
                OnPropertyChanged("Name");
                HasChanges = true;
            }
        }

        [XmlIgnore]
        public string FileName
        {
            get { return m_fileName; }
            // Set only by Load and Save after their read or write completes; changing it does not
            // affect HasChanges.
            private set
            {
                if (m_fileName == value) return;
                m_fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        [XmlIgnore]
        public bool HasChanges
        {
            get { return m_hasChanges; }
            // Outside code can only observe the flag.
            private set
            {
                if (m_hasChanges == value) return;
                m_hasChanges = value;
                OnPropertyChanged("HasChanges");
            }
        }

        /// <summary>
        /// The settings object is created once and never replaced; Load fills it in place.
        /// </summary>
        [XmlIgnore]
        public ProjectSettings ProjectSettings
        {
            get { return m_projectSettings; }
        }


        // СПИСКИ ПЕРЕМЕННЫХ


        [XmlIgnore]
        public ObservableCollection<Variable> PortionVariables
        {
            get { return m_portionVariables; }
        }

        [XmlIgnore]
        public ObservableCollection<Variable> BoxVariables
        {
            get { return m_boxVariables; }
        }

        [XmlIgnore]
        public ObservableCollection<Variable> ContainterVariables
        {
            get { return m_containterVariables; }
        }

        [XmlIgnore]
        public ObservableCollection<Variable> OperatorVariables
        {
            get { return m_operatorVariables; }
        }

        [XmlIgnore]
        public ObservableCollection<Variable> UserRequestVariables
        {
            get { return m_userRequestVariables; }
        }

        [XmlIgnore]
        public ObservableCollection<Variable> SystemVariables
        {
            get { return m_systemVariables; }
        }

        // СПИСКИ СЧЕТЧИКОВ

        [XmlIgnore]
        public ObservableCollection<Counter> BoxCounters
        {
            get { return m_boxCounters; }
        }

        [XmlIgnore]
        public ObservableCollection<Counter> ContainterCounters
        {
            get { return m_containterCounters; }
        }

        [XmlIgnore]
        public ObservableCollection<Counter> OperatorCounters
        {
            get { return m_operatorCounters; }
        }

        [XmlIgnore]
        public ObservableCollection<Counter> UserCounters
        {
            get { return m_userCounters; }
        }

        /// <summary>
        /// The counters each product gets its own copy of (formula group "Product").
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Counter> ProductCounters
        {
            get { return m_productCounters; }
        }

        /// <summary>
        /// The copies of ProductCounters made so far, by product Id. They are not saved with the
        /// project and are dropped by Load.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, ObservableCollection<Counter>> RuntimeProductCounters
        {
            get { return m_runtimeProductCounters; }
        }

        /// <summary>
        /// A product's first call copies ProductCounters (starting from their StartValue); later
        /// calls return the same copies.
        /// </summary>
        public IEnumerable<Counter> GetOrCreateCountersForProduct(int productId)
        {
            ObservableCollection<Counter> counters;
            if (!m_runtimeProductCounters.TryGetValue(productId, out counters))
            {
                // Cloning goes through Serialize and Counter.FromXElement, so each copy is
                // independent of its template counter, and later edits to ProductCounters do not
                // reach copies already made. The copies are not hooked to ProjectChanged.
                counters = new ObservableCollection<Counter>(m_productCounters.Select(c => Counter.FromXElement(c.Serialize())));
                m_runtimeProductCounters.Add(productId, counters);
            }
            return counters;
        }

        [XmlIgnore]
        public ObservableCollection<Variable> NomenclatureVariables
        {
            get { return m_nomenclatureVariables; }
        }

        /// <summary>
        /// Values for DVAR; not saved with the project.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<DynamicVariable> DynamicVariables
        {
            get { return m_dynamicVariables; }
        }

        /// <summary>
        /// Font files by name, deployed with the project package; not saved in the project XML.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, byte[]> FontsDB
        {
            get { return m_fontsDB; }
        }

        // ВЕС И КОД НОМЕНКЛАТУРЫ ИЗ ШТРИХКОДА (позиции с 1, сохраняются атрибутами проекта)

        public bool IsWeightAndProductCodeFromBarcode { get; set; }
        public int ProductCodePosition { get; set; }
        public int ProductCodeLength { get; set; }
        public int WeightPosition { get; set; }
        public int WeightLength { get; set; }
        public int NumberOfDecimalPlaces { get; set; }

        /// <summary>
        /// Steps run in order: empty the collections, read and version-check the XML, fill this
        /// object and its settings, then templates, variables, counters and the DataSet; only at
        /// the end are FileName set and HasChanges cleared. An exception partway through leaves the
        /// project partly emptied or partly filled, with HasChanges already set by the Clear calls.
        /// </summary>
        public void Load(string fileName)
        {
            // System variables, DynamicVariables and FontsDB are not cleared and keep their
            // contents through a Load.
            m_labelTemplates.Clear();

            m_portionVariables.Clear();
            m_boxVariables.Clear();
            m_containterVariables.Clear();
            m_operatorVariables.Clear();
            m_userRequestVariables.Clear();

            m_boxCounters.Clear();
            m_containterCounters.Clear();
            m_operatorCounters.Clear();
            m_userCounters.Clear();
            m_nomenclatureVariables.Clear();
            m_productCounters.Clear();
            // Per-product copies are dropped so they are rebuilt from the newly loaded
            // ProductCounters.
            m_runtimeProductCounters.Clear();

            XDocument xDoc;
            using (var reader = File.OpenText(fileName))
            {
                // Marking codes hold the group separator (0x1D), which Save writes as a character reference.
                xDoc = XDocument.Load(XmlReader.Create(reader, new XmlReaderSettings { CheckCharacters = false }));
            }

            var element = xDoc.Element("SimplePackingProject");
            if (element == null)
            {
                throw new Exception(Resources.XML_Structure_Incorrect);
            }

            var majorVer = 0;
            var minorVer = 0;
            var errMessage = "Несоответсвует формат версии с сохраненного файла";

            var attrVer = element.Attribute("Version");
            if (attrVer != null)
            {
                // The file must have the same major version and a minor version no higher than
                // this code's. With Version "2.1": "2.0" and "2.1" load, "2.2" or "1.1" throw
                // IncompatibleVersionException, and "2" or "2.x" throw FormatException.
                var ver = (attrVer.Value ?? string.Empty).Split('.');
                if (ver.Length != 2) throw new FormatException(errMessage);

                if (!int.TryParse(ver[0], out majorVer)) throw new FormatException(errMessage);
                if (!int.TryParse(ver[1], out minorVer)) throw new FormatException(errMessage);

                if (majorVer != MajorVer || minorVer > MinorVer) throw new IncompatibleVersionException();
            }
            else
            {
                // A root element with no Version attribute counts as a format error.
                throw new FormatException(errMessage);
            }

            // Fills this project's own properties from the root element, the counterpart of
            // SerializeProperties in GetXDocument.
            XmlSerializerHelper.DeserializeProperties(this, element);

            // Settings are read before the templates, so the sizing below uses the loaded Width,
            // Height and Dpi.
            var projectSettingsElement = element.Element("ProjectSettings");
            if (projectSettingsElement != null)
            {
                XmlSerializerHelper.DeserializeProperties(m_projectSettings, projectSettingsElement);
            }


            //---------------работа с ярлыками--------------
            var labelsElement = element.Element("LabelTemplates");
            // LabelTemplates is mandatory; Variables, Counters and DataSet are optional and simply
            // leave their parts empty when absent.
            if (labelsElement == null)
            {
                throw new Exception(Resources.XML_Structure_Incorrect);
            }
            foreach (var xElement in labelsElement.Elements("LabelTemplate"))
            {
                var lb = new LabelTemplate();
                lb.Deserialize(xElement);
                // The Add handler sizes the template again with the same values.
                SetLabelTemplateSize(lb);

                m_labelTemplates.Add(lb);
            }

            // РАБОТА СО СПИСКАМИ ПЕРЕМЕННЫХ

            var varsElement = element.Element("Variables");
            if (varsElement != null)
            {
                ParseVariables(varsElement, PortionSetName, m_portionVariables);
                ParseVariables(varsElement, BoxSetName, m_boxVariables);
                ParseVariables(varsElement, ContainterSetName, m_containterVariables);
                ParseVariables(varsElement, OperatorSetName, m_operatorVariables);
                ParseVariables(varsElement, UserRequestSetName, m_userRequestVariables);
                ParseVariables(varsElement, NomenclatureSetName, m_nomenclatureVariables);
            }

            var countersElement = element.Element("Counters");
            if (countersElement != null)
            {
                ParseCounters(countersElement, BoxSetName, m_boxCounters);
                ParseCounters(countersElement, ContainterSetName, m_containterCounters);
                ParseCounters(countersElement, OperatorSetName, m_operatorCounters);
                ParseCounters(countersElement, UserRequestSetName, m_userCounters);
                // Product counters use the literal element name "Product", matching GetXDocument.
                ParseCounters(countersElement, "Product", m_productCounters);
            }

            var dataSetElement = element.Element("DataSet");
            if (dataSetElement != null)
            {
                // The new set replaces the current one, so only the tables listed in Schema exist
                // afterwards.
                m_dataSet = new DataSet("SpDataSet");
                var schemaElement = dataSetElement.Element("Schema");
                if (schemaElement != null)
                {
                    DeserializeDataSetSchema(schemaElement);
                }

                var contentElement = dataSetElement.Element("Content");
                if (contentElement != null)
                {
                    // minorVer is the file's own minor version: files with minor version 0 store
                    // each cell as an element named after its column, later files as Cell elements
                    // with a Name attribute.
                    if (minorVer == 0)
                    {
                        DeserializeDataSetContentMinor0(contentElement);
                    }
                    else
                    {
                        DeserializeDataSetContent(contentElement);
                    }
                }

                // Hooked only after schema and content are in place, so building the tables and
                // rows raises no change events.
                SubscribeToDataSet();
            }

            FileName = fileName;
            HasChanges = false;
        }

        /// <summary>
        /// Rebuilds each table from its Column elements, skipping tables without a Name. Extended
        /// properties come back as strings, because GetDataSetSchema wrote them as text; duplicate
        /// table or column names make Add throw DuplicateNameException.
        /// </summary>
        private void DeserializeDataSetSchema(XElement element)
        {
            foreach (var tableElement in element.Elements("Table"))
            {
                var tableName = tableElement.Attribute("Name");
                if (tableName == null) continue;

                var dataTable = new DataTable(tableName.Value);

                foreach (var dataColumnElement in tableElement.Elements("Column"))
                {
                    var dataColumn = new DataColumn();
                    XmlSerializerHelper.DeserializeProperties(dataColumn, dataColumnElement);

                    var extendedProperties = dataColumnElement.Element("ExtendedProperties");
                    if (extendedProperties != null)
                    {
                        foreach (var property in extendedProperties.Elements())
                        {
                            dataColumn.ExtendedProperties.Add(property.Name.LocalName, property.Value);
                        }
                    }

                    dataTable.Columns.Add(dataColumn);
                }

                m_dataSet.Tables.Add(dataTable);
            }
        }

        /// <summary>
        /// Reads rows in the Cell-with-Name format that GetDataSetContent writes; tables absent
        /// from the schema are skipped, and cells are matched to columns by name, so cell order in
        /// the file does not matter.
        /// </summary>
        private void DeserializeDataSetContent(XElement element)
        {
            foreach (var tableElement in element.Elements("Table"))
            {
                var tableName = tableElement.Attribute("Name");
                if (tableName == null) continue;
                if (!m_dataSet.Tables.Contains(tableName.Value)) continue;

                var table = m_dataSet.Tables[tableName.Value];

                // rows
                foreach (var rowElement in tableElement.Elements("Row"))
                {
                    var row = table.NewRow();

                    foreach (var cellElement in rowElement.Elements("Cell"))
                    {
                        var cellName = cellElement.Attribute("Name");
                        if (cellName == null) continue;

                        var dataColumn = table.Columns[cellName.Value];
                        bool success;
                        // TryParse converts the text to the column's type; a null result stores
                        // DBNull, and the success flag is not read. Columns with no Cell keep the
                        // value NewRow gave them.
                        row[dataColumn] = XmlSerializerHelper.TryParse(dataColumn.DataType, cellElement.Value,
                                              out success) ?? DBNull.Value;
                    }

                    // Rows.Add leaves each row in the Added state; SerializeDataSet commits them
                    // before the next save.
                    table.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Minor-0 format: every child of Row is a cell whose element name is the column name.
        /// </summary>
        private void DeserializeDataSetContentMinor0(XElement element)
        {
            foreach (var tableElement in element.Elements("Table"))
            {
                var tableName = tableElement.Attribute("Name");
                if (tableName == null) continue;
                if (!m_dataSet.Tables.Contains(tableName.Value)) continue;

                var table = m_dataSet.Tables[tableName.Value];

                // rows
                foreach (var rowElement in tableElement.Elements("Row"))
                {
                    var row = table.NewRow();

                    foreach (var cellElement in rowElement.Elements())
                    {
                        var dataColumn = table.Columns[cellElement.Name.LocalName];
                        bool success;
                        row[dataColumn] = XmlSerializerHelper.TryParse(dataColumn.DataType, cellElement.Value,
                                              out success) ?? DBNull.Value;
                    }

                    table.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// A missing group element leaves the collection unchanged. Each Counter child becomes a
        /// counter through Counter.FromXElement, and Add fires the collection's handler, which
        /// hooks the item where that collection is hooked.
        /// </summary>
        private void ParseCounters(XElement parent, string collectionName, ObservableCollection<Counter> collection)
        {
            var counters = parent.Element(collectionName);
            if (counters == null) return;

            counters.Elements("Counter").Select(x => Counter.FromXElement(x)).ToList().ForEach(x => { collection.Add(x); });
        }

        /// <summary>
        /// Reads String children first and Numeric children second, so after a load a group lists
        /// all string variables before all numeric ones, whatever their order in the file. Other
        /// element names are ignored.
        /// </summary>
        private void ParseVariables(XElement parent, string collectionName, ObservableCollection<Variable> collection)
        {
            var variables = parent.Element(collectionName);
            if (variables == null) return;

            variables.Elements("String").Select(elem =>
            {
                var variable = new StringVariable();
                variable.Deserialize(elem);
                return variable;
            }).ToList().ForEach(collection.Add);

            variables.Elements("Numeric").Select(elem =>
            {
                var variable = new NumericVariable();
                variable.Deserialize(elem);
                return variable;
            }).ToList().ForEach(collection.Add);
        }

        /// <summary>
        /// CheckCharacters off is the write-side counterpart of the reader setting in Load.
        /// Clearing HasChanges after the write also absorbs any change events raised while the
        /// DataSet is committed during serialization.
        /// </summary>
        public void Save(string fileName)
        {
            var xDocument = GetXDocument();
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true, CheckCharacters = false }))
                xDocument.Save(writer);
            FileName = fileName;
            HasChanges = false;
        }

        /// <summary>
        /// Builds the whole project document; the child order is Variables, Counters,
        /// ProjectSettings, LabelTemplates, DataSet, and Load finds each child by name, so the
        /// order is not significant. Building it commits DataSet row changes through
        /// SerializeDataSet.
        /// </summary>
        private XDocument GetXDocument()
        {
            var outputDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            var projectElement = new XElement("SimplePackingProject");
            // версия программы
            XmlSerializerHelper.SerializeProperties(this, projectElement);

            // сохранение параметров
            var settingsElement = new XElement("ProjectSettings");
            XmlSerializerHelper.SerializeProperties(m_projectSettings, settingsElement);

            //сохранение ярлычков
            var labelElement = new XElement("LabelTemplates");
            foreach (var templ in Labels)
            {
                labelElement.Add(templ.Serialize());
            }

            // сохранение переменных
            var variablesElements = new XElement("Variables");
            // All six variable groups get an element even when empty; system variables are not
            // written.
            var portionVariablesElement = new XElement(PortionSetName);
            portionVariablesElement.Add(m_portionVariables.Select(v => v.Serialize()));
            var boxVariablesElement = new XElement(BoxSetName);
            boxVariablesElement.Add(m_boxVariables.Select(v => v.Serialize()));
            var containerVariablesElement = new XElement(ContainterSetName);
            containerVariablesElement.Add(m_containterVariables.Select(v => v.Serialize()));
            var operatorVariablesElement = new XElement(OperatorSetName);
            operatorVariablesElement.Add(m_operatorVariables.Select(v => v.Serialize()));
            var userVariablesElement = new XElement(UserRequestSetName);
            userVariablesElement.Add(m_userRequestVariables.Select(v => v.Serialize()));

            variablesElements.Add(portionVariablesElement, boxVariablesElement, containerVariablesElement,
                                  operatorVariablesElement, userVariablesElement,
                                  new XElement(NomenclatureSetName, m_nomenclatureVariables.Select(v => v.Serialize())));

            // сохранение счетчиков
            var countersElements = new XElement("Counters");
            // Five counter groups, the last named "Product"; the runtime per-product copies are
            // not written.
            var boxCountersElement = new XElement(BoxSetName);
            boxCountersElement.Add(m_boxCounters.Select(c => c.Serialize()));
            var containerCountersElement = new XElement(ContainterSetName);
            containerCountersElement.Add(m_containterCounters.Select(c => c.Serialize()));
            var operatorCountersElement = new XElement(OperatorSetName);
            operatorCountersElement.Add(m_operatorCounters.Select(c => c.Serialize()));
            var userCountersElement = new XElement(UserRequestSetName);
            userCountersElement.Add(m_userCounters.Select(c => c.Serialize()));

            countersElements.Add(boxCountersElement, containerCountersElement,
                                 operatorCountersElement, userCountersElement,
                                 new XElement("Product", m_productCounters.Select(c => c.Serialize())));

            projectElement.Add(variablesElements, countersElements, settingsElement, labelElement, SerializeDataSet());

            outputDoc.Add(projectElement);
            return outputDoc;
        }

        /// <summary>
        /// Writes the same document to the caller's stream but, unlike Save, leaves FileName and
        /// HasChanges unchanged; disposing the XmlTextWriter also closes the stream.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            using (var xmlText = new XmlTextWriter(stream, Encoding.UTF8))
            {
                var outputDoc = GetXDocument();
                outputDoc.Save(xmlText);
            }
        }

        /// <summary>
        /// Writes one Table element per DataTable and one Column element per column, leaving the
        /// three named properties out of the column's own properties. Extended properties follow as
        /// child elements named by their keys, with values as text and null as empty; a key that is
        /// not a valid XML name makes XElement throw.
        /// </summary>
        private XElement GetDataSetSchema()
        {
            //schema
            var schemaElement = new XElement("Schema");
            foreach (DataTable table in m_dataSet.Tables)
            {
                var tableElement = new XElement("Table");
                tableElement.Add(new XAttribute("Name", table.TableName));
                foreach (DataColumn dataColumn in table.Columns)
                {
                    var dataColumnElement = new XElement("Column");
                    XmlSerializerHelper.SerializeProperties(dataColumn, dataColumnElement, "ExtendedProperties",
                                                            "DefaultValue", "DesignMode");
                    var extendedPropertiesElement = new XElement("ExtendedProperties");
                    foreach (DictionaryEntry x in dataColumn.ExtendedProperties)
                    {
                        var propertyElement = new XElement(x.Key.ToString(),
                                                           (x.Value ?? string.Empty).ToString());
                        extendedPropertiesElement.Add(propertyElement);
                    }
                    dataColumnElement.Add(extendedPropertiesElement);
                    tableElement.Add(dataColumnElement);
                }
                schemaElement.Add(tableElement);
            }
            return schemaElement;
        }

        /// <summary>
        /// Writes every row as a Row element with one Cell per column, in column order, each tagged
        /// with its column name. This is the format DeserializeDataSetContent reads, not the
        /// minor-0 one.
        /// </summary>
        private XElement GetDataSetContent()
        {
            //data
            var contentElement = new XElement("Content");
            foreach (
                    DataTable table in
                        m_dataSet.Tables)
            {
                var tableElement = new XElement("Table");
                tableElement.Add(new XAttribute("Name", table.TableName));
                table.Rows.OfType<DataRow>().Select(
                       row =>
                       {
                           var rowElement = new XElement("Row");
                           table.Columns.OfType<DataColumn>().Select(
                                  dataColumn =>
                                  new XElement("Cell", XmlSerializerHelper.SerializeObject(row[dataColumn]),
                                               new XAttribute("Name", dataColumn.ColumnName))).ToList().ForEach(
                                                                                                                rowElement
                                                                                                                       .
                                                                                                                       Add);
                           return rowElement;
                       }).ToList().ForEach(tableElement.Add);
                contentElement.Add(tableElement);
            }
            return contentElement;
        }

        /// <summary>
        /// AcceptChanges runs first because reading the current values of a Deleted row throws;
        /// committing removes deleted rows and marks the rest Unchanged. As a result, every Save or
        /// SaveToStream also commits the DataSet.
        /// </summary>
        private XElement SerializeDataSet()
        {
            if (m_dataSet.HasChanges())
            {
                m_dataSet.AcceptChanges();
            }
            var dataSetElement = new XElement("DataSet");
            dataSetElement.Add(GetDataSetSchema());
            dataSetElement.Add(GetDataSetContent());
            return dataSetElement;
        }

        /// <summary>
        /// Shared sizing rule: each settings dimension is multiplied by 8 when Dpi is exactly 203
        /// and by 12 otherwise. Example: Height 40 at Dpi 203 gives 320; at Dpi 300 it gives 480.
        /// </summary>
        private void SetLabelTemplateSize(LabelTemplate labelTemplate)
        {
            labelTemplate.Height = m_projectSettings.Height * (m_projectSettings.Dpi == 203 ? 8 : 12);
            labelTemplate.Width = m_projectSettings.Width * (m_projectSettings.Dpi == 203 ? 8 : 12);
        }
    }
}
