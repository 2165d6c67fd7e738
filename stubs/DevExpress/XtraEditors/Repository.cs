// Stands in for DevExpress WinForms: DevExpress.XtraEditors.Repository, the editor settings that a toolbar
// item or an editor control is built from.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.StandIn;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraEditors.Repository
{
    public abstract class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public bool AutoHeight { get; set; } = true;

        /// <summary>Tells the editors built from these settings to show them again.</summary>
        internal event EventHandler Changed;

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>A new editor control on these settings; it implements IEditValue.</summary>
        internal abstract Control CreateEditor();

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public TextEditMaskSettings MaskSettings { get; } = new TextEditMaskSettings();

        internal override Control CreateEditor() => new TextEdit(this);
    }

    /// <summary>Mask settings by name: "MaskManagerType" (the mask's type) and "mask" (its pattern).</summary>
    public class TextEditMaskSettings
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Set(string name, object value) => m_values[name] = value;

        internal object Get(string name) => m_values.TryGetValue(name, out object value) ? value : null;
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public NotifyingList<EditorButton> Buttons { get; } = new NotifyingList<EditorButton>();

        /// <summary>Shown while the edit value is null.</summary>
        public string NullText { get; set; } = string.Empty;
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        private TextEditStyles m_textEditStyle;

        public RepositoryItemComboBox()
        {
            Items.Changed += (s, e) => OnChanged();
        }

        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();

        public DefaultBoolean AllowNullInput { get; set; }

        /// <summary>HideTextEditor: the value is picked from the list, never typed.</summary>
        public TextEditStyles TextEditStyle
        {
            get => m_textEditStyle;
            set { m_textEditStyle = value; OnChanged(); }
        }

        internal override Control CreateEditor() => new ComboBoxEdit(this);
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemButtonEdit
    {
        public int DropDownRows { get; set; } = 7;
    }

    /// <summary>
    /// A drop-down that lists the rows of DataSource in PopupView's visible columns, with a search box
    /// above them; the edit value is the picked row itself.
    /// </summary>
    public class RepositoryItemSearchLookUpEdit : RepositoryItemButtonEdit
    {
        public object DataSource { get; set; }

        public GridView PopupView { get; set; } = new GridView();

        public bool ShowClearButton { get; set; } = true;

        /// <summary>Gives PopupView one visible column per public property of DataSource's rows.</summary>
        public void PopulateViewColumns()
        {
            PopupView.Columns.Clear();
            int index = 0;
            foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(DataSource))
                PopupView.Columns.Add(new GridColumn { FieldName = property.Name, Caption = property.DisplayName, Visible = true, VisibleIndex = index++ });
        }

        internal override Control CreateEditor() => new SearchLookUpEditor(this);
    }
}
