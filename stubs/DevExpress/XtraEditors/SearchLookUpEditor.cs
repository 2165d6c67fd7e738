// Stands in for DevExpress WinForms: the search look-up editor that a RepositoryItemSearchLookUpEdit describes,
// on a TextBox, a Button and a drop-down holding a search box over a GridControl.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Shows the picked row (its first visible PopupView column) or NullText. A click opens a drop-down
    /// listing DataSource's rows in PopupView's columns; typing in its search box keeps the rows whose
    /// shown text contains the typed text. A click or Enter on a row makes it the edit value.
    /// </summary>
    internal sealed class SearchLookUpEditor : UserControl, IEditValue
    {
        private readonly RepositoryItemSearchLookUpEdit m_properties;
        private readonly TextBox m_text = new TextBox { ReadOnly = true, Dock = DockStyle.Fill, BackColor = SystemColors.Window };
        private object m_editValue;
        private ToolStripDropDown m_popup;
        private TextBox m_search;
        private GridControl m_grid;

        public SearchLookUpEditor(RepositoryItemSearchLookUpEdit properties)
        {
            m_properties = properties;
            Height = m_text.PreferredHeight;
            Controls.Add(m_text);
            m_text.Click += (s, e) => ShowPopup();
            foreach (var button in properties.Buttons)
            {
                var dropButton = new Button { Text = "▼", Dock = DockStyle.Right, Width = Height, FlatStyle = FlatStyle.Flat };
                dropButton.Click += (s, e) => ShowPopup();
                Controls.Add(dropButton);
            }
            ShowValue();
        }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get => m_editValue;
            set
            {
                if (Equals(m_editValue, value))
                    return;
                m_editValue = value;
                ShowValue();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private GridColumn[] VisibleColumns()
            => m_properties.PopupView.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToArray();

        private static string CellText(object row, GridColumn column)
            => Convert.ToString(TypeDescriptor.GetProperties(row)[column.FieldName]?.GetValue(row));

        private void ShowValue()
        {
            GridColumn first = VisibleColumns().FirstOrDefault();
            m_text.Text = m_editValue == null ? m_properties.NullText
                : first != null ? CellText(m_editValue, first) : m_editValue.ToString();
            m_text.ForeColor = m_editValue == null ? SystemColors.GrayText : SystemColors.WindowText;
        }

        /// <summary>The rows of DataSource whose shown text contains search, as an array of the row type so the grid finds the columns.</summary>
        private Array Rows(string search)
        {
            var rows = (ListBindingHelper.GetList(m_properties.DataSource) as IEnumerable)?.Cast<object>().ToArray() ?? new object[0];
            GridColumn[] columns = VisibleColumns();
            rows = rows.Where(r => search.Length == 0 || columns.Any(c => CellText(r, c).IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0)).ToArray();
            Array typed = Array.CreateInstance(ListBindingHelper.GetListItemType(m_properties.DataSource) ?? typeof(object), rows.Length);
            rows.CopyTo(typed, 0);
            return typed;
        }

        private void ShowPopup()
        {
            if (m_popup == null)
                CreatePopup();
            m_search.Text = string.Empty;
            m_grid.DataSource = Rows(string.Empty);
            m_popup.Show(this, new Point(0, Height));
            m_search.Focus();
        }

        private void CreatePopup()
        {
            m_search = new TextBox { Dock = DockStyle.Top };
            m_grid = new GridControl { Dock = DockStyle.Fill, ReadOnly = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, MainView = m_properties.PopupView };
            // A drop-down has no parent form to lend the grid its binding context.
            m_grid.BindingContext = new BindingContext();
            var panel = new Panel { Size = new Size(Math.Max(Width, 200), 220) };
            panel.Controls.Add(m_grid);
            panel.Controls.Add(m_search);
            m_popup = new ToolStripDropDown { Padding = Padding.Empty };
            m_popup.Items.Add(new ToolStripControlHost(panel) { AutoSize = false, Size = panel.Size, Margin = Padding.Empty, Padding = Padding.Empty });
            m_search.TextChanged += (s, e) => m_grid.DataSource = Rows(m_search.Text);
            m_search.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    Pick(m_grid.CurrentRow?.DataBoundItem);
            };
            m_grid.CellClick += (s, e) =>
            {
                if (e.RowIndex >= 0)
                    Pick(m_grid.Rows[e.RowIndex].DataBoundItem);
            };
        }

        private void Pick(object row)
        {
            m_popup.Close();
            if (row != null)
                EditValue = row;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_popup?.Dispose();
            base.Dispose(disposing);
        }
    }
}
