// Stands in for DevExpress WinForms: DevExpress.XtraGrid, a grid control on a DataGridView whose columns a
// GridView describes.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.StandIn;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// A DataGridView bound to DataSource that shows MainView's visible columns, in VisibleIndex order
    /// (every field of the rows when the view has no columns).
    /// </summary>
    public class GridControl : DataGridView
    {
        private BaseView m_mainView;

        public GridControl()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            MultiSelect = false;
        }

        public BaseView MainView
        {
            get => m_mainView;
            set
            {
                m_mainView = value;
                if (value != null)
                    value.GridControl = this;
                ShowView();
            }
        }

        public NotifyingList<BaseView> ViewCollection { get; } = new NotifyingList<BaseView>();

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ShowView();
        }

        internal void ShowView()
        {
            if (!(m_mainView is GridView view) || IsDisposed)
                return;
            SelectionMode = view.FocusRectStyle == DrawFocusRectStyle.RowFocus ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
            AutoGenerateColumns = view.Columns.Count == 0;
            if (AutoGenerateColumns)
                return;
            Columns.Clear();
            foreach (GridColumn column in view.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex))
            {
                var shown = new DataGridViewTextBoxColumn
                {
                    Name = column.Name ?? column.FieldName,
                    DataPropertyName = column.FieldName,
                    HeaderText = column.Caption ?? column.FieldName,
                    MinimumWidth = Math.Max(2, column.MinWidth),
                };
                if (column.Width > 0)
                    shown.Width = Math.Max(shown.MinimumWidth, column.Width);
                if (column.DisplayFormat.FormatType != FormatType.None)
                    shown.DefaultCellStyle.Format = column.DisplayFormat.FormatString;
                Columns.Add(shown);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }

        /// <summary>The grid that shows this view.</summary>
        public GridControl GridControl { get; set; }

        /// <summary>Has the grid show the view again after a change.</summary>
        internal void OnChanged() => GridControl?.ShowView();

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() => OnChanged();
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { CellFocus, RowFocus }

    /// <summary>
    /// The columns a GridControl shows. A row handle is the row's index in the grid's bound list, in
    /// the order the grid shows it.
    /// </summary>
    public class GridView : BaseView
    {
        private DrawFocusRectStyle m_focusRectStyle;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns { get; }

        public DrawFocusRectStyle FocusRectStyle
        {
            get => m_focusRectStyle;
            set { m_focusRectStyle = value; OnChanged(); }
        }

        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        /// <summary>The focused row (one row is selected at a time); empty when there is none.</summary>
        public int[] GetSelectedRows()
            => GridControl?.CurrentRow == null ? new int[0] : new[] { GridControl.CurrentRow.Index };

        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? BoundRows()[rowHandle] : null;

        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < BoundRows().Count;

        private IList BoundRows()
            => (GridControl == null ? null : ListBindingHelper.GetList(GridControl.DataSource, GridControl.DataMember) as IList) ?? new object[0];
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnCollection : NotifyingList<GridColumn>
    {
        private readonly GridView m_view;

        internal GridColumnCollection(GridView view)
        {
            m_view = view;
            Changed += (s, e) => m_view.OnChanged();
        }

        /// <summary>The column showing the field, or null.</summary>
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = m_view;
            base.InsertItem(index, item);
        }
    }

    /// <summary>One column of a GridView: the row field it shows, under Caption, and where.</summary>
    public class GridColumn
    {
        private string m_caption, m_fieldName;
        private int m_minWidth, m_visibleIndex = -1, m_width;
        private bool m_visible;

        internal GridView View { get; set; }

        public string Name { get; set; }

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public string Caption { get => m_caption; set { m_caption = value; View?.OnChanged(); } }

        public string FieldName { get => m_fieldName; set { m_fieldName = value; View?.OnChanged(); } }

        public int MinWidth { get => m_minWidth; set { m_minWidth = value; View?.OnChanged(); } }

        public bool Visible { get => m_visible; set { m_visible = value; View?.OnChanged(); } }

        public int VisibleIndex { get => m_visibleIndex; set { m_visibleIndex = value; View?.OnChanged(); } }

        public int Width { get => m_width; set { m_width = value; View?.OnChanged(); } }
    }
}
