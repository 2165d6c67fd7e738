// Stands in for DevExpress WinForms: the DevExpress.XtraEditors form and editor controls, each on the plain
// Windows Forms control that does the same job.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Mask;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>An editor control whose value a toolbar item reads and sets.</summary>
    internal interface IEditValue
    {
        object EditValue { get; set; }

        event EventHandler EditValueChanged;
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new FormIconOptions(this);
        }

        public FormIconOptions IconOptions { get; }
    }

    public class FormIconOptions
    {
        private readonly Form m_form;

        internal FormIconOptions(Form form)
        {
            m_form = form;
        }

        public Icon Icon
        {
            get => m_form.Icon;
            set => m_form.Icon = value;
        }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    public class SimpleButton : Button
    {
    }

    /// <summary>A text box; with a NumericMaskManager mask it takes whole numbers only.</summary>
    public class TextEdit : TextBox, IEditValue
    {
        public TextEdit() : this(new RepositoryItemTextEdit())
        {
        }

        internal TextEdit(RepositoryItemTextEdit properties)
        {
            Properties = properties;
        }

        public RepositoryItemTextEdit Properties { get; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            // EditValue is always the text here, so setting null or a number reads back as a
            // string (null as an empty one), whereas a DevExpress TextEdit keeps null as null.
            get => Text;
            set => Text = Convert.ToString(value);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if ((Type)Properties.MaskSettings.Get("MaskManagerType") == typeof(NumericMaskManager))
                e.Handled = !NumericMaskManager.Accepts(e.KeyChar, Text, SelectionStart);
            base.OnKeyPress(e);
        }
    }

    /// <summary>A combo box over Properties.Items; the edit value is the selected item, else the typed text.</summary>
    public class ComboBoxEdit : ComboBox, IEditValue
    {
        public ComboBoxEdit() : this(new RepositoryItemComboBox())
        {
        }

        internal ComboBoxEdit(RepositoryItemComboBox properties)
        {
            Properties = properties;
            properties.Changed += (s, e) => ShowProperties();
            ShowProperties();
        }

        public RepositoryItemComboBox Properties { get; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            // With nothing selected this returns the text, so an empty editor gives an empty
            // string rather than null as in DevExpress.
            get => SelectedItem ?? Text;
            set
            {
                if (value != null && Items.Contains(value))
                {
                    SelectedItem = value;
                    return;
                }
                SelectedIndex = -1;
                Text = Convert.ToString(value);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            EditValueChanged?.Invoke(this, e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, e);
        }

        private void ShowProperties()
        {
            object selected = SelectedItem;
            DropDownStyle = Properties.TextEditStyle == TextEditStyles.HideTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            if (Items.Cast<object>().SequenceEqual(Properties.Items))
                return;
            Items.Clear();
            Items.AddRange(Properties.Items.ToArray());
            if (selected != null && Items.Contains(selected))
                SelectedItem = selected;
        }
    }
}
