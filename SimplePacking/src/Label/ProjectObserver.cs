/*
 * Mirrors three tables of the attached project's DataSet, "Products", "Containers" and
 * "Operators", into three single-column list views, and pushes the user's selection back to the
 * project. AttachProject fills each list and subscribes to row events on its table, so later
 * inserts, edits and deletes change the matching list item, found through the DataRow kept in the
 * item's Tag. The products list can also be narrowed by FilterItems, which combines a stored
 * product-type tag with the search box text. The search box uses a gray fore colour to mark
 * placeholder text, and the handlers skip filtering while it shows.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Common;

namespace SimplePacking.Label
{
    /// <summary>
    /// Обзёрвер, который показывает все данные из Project
    /// </summary>
    public partial class ProjectObserver : UserControl
    {
        /// <summary>
        /// Свой тэг названий у номенклатуры дли понимания свойств фильтрации
        /// </summary>
        private string m_nameTag = string.Empty;
        /// <summary>
        /// Null until AttachProject receives a project; the selection handlers and FilterItems
        /// dereference it.
        /// </summary>
        private Project m_project;
        /// <summary>
        /// Set at the end of AttachProject, so on the next attach it is the table whose handlers
        /// get removed.
        /// </summary>
        private DataTable m_productsTable;

        public ListView ListView_products
        {
            get { return listView_products; }
        }

        public ProjectObserver()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Атачит проект
        /// </summary>
        /// <param name="project"> Объект проекта</param>
        public void AttachProject(Project project)
        {
            // Handlers are removed only from the stored products table, and all three lists are
            // emptied before the new project is loaded.
            if(m_project != null)
            {
                m_productsTable.TableNewRow -= OnDataTable_TableNewRow;
                m_productsTable.RowChanged  -= OnDataTable_RowChanged;
                m_productsTable.RowDeleted  -= OnDataTable_RowDeleted;
                
                listView_operators.Items.Clear();
                listView_containers.Items.Clear();
                listView_products.Items.Clear();
            }
            
            // Runs even on the first attach, so the products list starts empty however the control
            // was used before.
            listView_products.Items.Clear();

            m_project = project;
            // The variable view receives the project even when it is null.
            variableObserver.AttachProject(project);

            if (m_project !=null)
            {
                var table = m_project.DataSet.Tables["Products"];
                SubscribeToDataTable(table);
                // Each row becomes a ListViewItem through ItemForDataRow; the same step is
                // repeated for containers and operators.
                table.AsEnumerable().Select(ItemForDataRow).ToList().ForEach(x => listView_products.Items.Add(x));

                table = m_project.DataSet.Tables["Containers"];
                SubscribeToDataTable(table);
                table.AsEnumerable().Select(ItemForDataRow).ToList().ForEach(x => listView_containers.Items.Add(x));

                table = m_project.DataSet.Tables["Operators"];
                SubscribeToDataTable(table);
                table.AsEnumerable().Select(ItemForDataRow).ToList().ForEach(x => listView_operators.Items.Add(x));
                
                m_productsTable = m_project.DataSet.Tables["Products"];
            }
        }

        /// <summary>
        /// Deleted rows give null, since their current values can no longer be read. An empty or
        /// missing Name shows a placeholder text, while the tooltip keeps the raw value; the row
        /// itself goes into Tag so the event handlers can find the item again.
        /// </summary>
        public static ListViewItem ItemForDataRow(DataRow dataRow)
        {
            if (dataRow.RowState == DataRowState.Deleted)
                return null;

            string name = dataRow["Name"].ToString();
            return new ListViewItem()
            {
                Text      = String.IsNullOrEmpty(name) ? "<Без наименования>" : name,
                ToolTipText = name,
                Tag       = dataRow
            };
        }

        private void SubscribeToDataTable(DataTable dataTable)
        {
            dataTable.TableNewRow += OnDataTable_TableNewRow;
            dataTable.RowChanged  += OnDataTable_RowChanged;
            dataTable.RowDeleted  += OnDataTable_RowDeleted;
        }

        /// <summary>
        /// The sender's TableName picks the list to update; rows from any other table are ignored.
        /// </summary>
        private void OnDataTable_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            ListView listView;
            switch(((DataTable) sender).TableName)
            {
                case "Products":          listView = listView_products;   break;
                case "Operators":         listView = listView_operators;  break;
                case "Containers":        listView = listView_containers; break;
                default: return;
            }

            // Items are matched by reference to the DataRow in Tag, so only items built from this
            // exact row object are removed.
            var item = listView.Items.OfType<ListViewItem>().FirstOrDefault(i => i.Tag == e.Row);
            if (item != null)
                listView.Items.Remove(item);
        }
        
        private void OnDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            ListView listView;
            switch(((DataTable) sender).TableName)
            {
                case "Products":          listView = listView_products;   break;
                case "Operators":         listView = listView_operators;  break;
                case "Containers":        listView = listView_containers; break;
                default: return;
            }
            
            var item = listView.Items.OfType<ListViewItem>().FirstOrDefault(i => i.Tag == e.Row);
            // Writes the raw Name into both the visible text and the tooltip, with no placeholder
            // for an empty name.
            if (item != null)
                item.SubItems[0].Text = item.ToolTipText = e.Row["Name"].ToString();
        }

        /// <summary>
        /// TableNewRow is raised by DataTable.NewRow, so the item is added as soon as a row is
        /// created, before it is added to the table.
        /// </summary>
        private void OnDataTable_TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            ListView listView;
            switch(((DataTable) sender).TableName)
            {
                case "Products":          listView = listView_products;   break;
                case "Operators":         listView = listView_operators;  break;
                case "Containers":        listView = listView_containers; break;
                default: return;
            }
            listView.Items.Add(ItemForDataRow(e.Row));
        }
        
        private void listView_products_Resize(object sender, EventArgs e)
        {
            // Makes the single column fill the list, minus room for a vertical scroll bar and one
            // pixel, so no horizontal scroll bar appears; a 294 px list with a 17 px scroll bar
            // gives a 276 px column. The two handlers below do the same for their lists.
            columnHeader_Name.Width = listView_products.Width - SystemInformation.VerticalScrollBarWidth - 1;
        }

        private void listView_containers_Resize(object sender, EventArgs e)
        {
            columnHeader_ContainterName.Width = listView_containers.Width - SystemInformation.VerticalScrollBarWidth - 1;
        }

        private void listView_operators_Resize(object sender, EventArgs e)
        {
            columnHeader_OperatorName.Width = listView_operators.Width - SystemInformation.VerticalScrollBarWidth - 1;
        }

        /// <summary>
        /// Если выбранный элемент изменился - оповещает project
        /// </summary>
        private void listView_products_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the first selected item counts; an empty selection clears the project's
            // selected product. The operator and container handlers follow the same pattern.
            if (listView_products.SelectedItems.Count > 0)
            {
                DataRow row = listView_products.SelectedItems[0].Tag as DataRow;
                m_project.SelectedProduct = row;
            }
            else
                m_project.SelectedProduct = null;
        }

        private void listView_operators_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView_operators.SelectedItems.Count > 0)
            {
                DataRow row = listView_operators.SelectedItems[0].Tag as DataRow;
                m_project.SelectedOperator = row;
            }
            else
                m_project.SelectedOperator = null;
        }

        private void listView_containers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView_containers.SelectedItems.Count > 0)
            {
                DataRow row = listView_containers.SelectedItems[0].Tag as DataRow;
                m_project.SelectedTara = row;
            }
            else
                m_project.SelectedTara = null;
        }

        /// <summary>
        /// При наборе текста - фильтрует данные
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            // Gray fore colour means the placeholder is showing, so placeholder text never
            // filters. Passing an empty tag reuses the stored m_nameTag.
            if (SearchTextBox.ForeColor != System.Drawing.Color.Gray && m_project != null)
                FilterItems(string.Empty);
        }

        private void SearchTextBox_Enter(object sender, EventArgs e)
        {
            // The text is cleared while the colour is still gray, so the TextChanged this causes
            // does not filter.
            if (SearchTextBox.ForeColor == System.Drawing.Color.Gray)
            {
                SearchTextBox.Text = string.Empty;
                SearchTextBox.ForeColor = System.Drawing.Color.Black;
            }
        }

        private void SearchTextBox_Leave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(SearchTextBox.Text))
            {
                // The colour turns gray before the placeholder text is set, so the resulting
                // TextChanged is skipped.
                SearchTextBox.ForeColor = System.Drawing.Color.Gray;

                SearchTextBox.Text = "Поиск по названию";
            }
        }
        
        /// <summary>
        /// Фильтрует все итемы в ProductListView
        /// </summary>
        /// <param name="nameTag">Тэг номенклатуры</param>
        public void FilterItems(string nameTag)
        {
            // An empty tag keeps the previous one, which lets the search box refilter without
            // knowing the tag.
            if (!string.IsNullOrEmpty(nameTag))
                m_nameTag = nameTag;

            // Every occurrence of "_portion", "_box" and "_container" is removed before comparing
            // with IdProductType, so a tag "A_box" matches rows whose IdProductType is "A".
            var filteringText = m_nameTag;
            // Both sides are upper-cased, so the search ignores case; with the placeholder
            // showing, the search text is empty and matches every name.
            var searchedText = SearchTextBox.ForeColor != System.Drawing.Color.Gray && m_project != null 
                ? SearchTextBox.Text.ToUpper() 
                : string.Empty;
            var productsTable = m_project.DataSet.Tables["Products"];
            
            // Форматирование имени для равенства с группой!!
            foreach (var postfix in new[] {"_portion", "_box", "_container"})
                filteringText = filteringText.Replace(postfix, "");

            // The list is rebuilt from every table row rather than by hiding items, so new
            // ListViewItems replace the ones the row events maintained.
            listView_products.Items.Clear();

            foreach (DataRow row in productsTable.Rows)
            {
                var item = ItemForDataRow(row);
                
                // Deleted rows give a null item and are skipped.
                if (filteringText == row["IdProductType"].ToString() && item != null && item.Text.ToUpper().Contains(searchedText))
                    listView_products.Items.Add(item);
            }
        }
    }
}
