/*
 * A product picker that a barcode scan can answer directly. Create turns each row of the project's
 * Products table into an item and preselects the project's current product. A ScannerEvent whose
 * text equals a row's Identifier selects that product and closes the list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;

namespace SimplePackingPrinter
{
    internal class ScannerEvent : IEvent
    {
        public readonly string Data;

        public ScannerEvent(string data)
        {
            Data = data;
        }
    }

    internal class SelectProductListViewForm : ListViewForm
    {
        private readonly List<ProductListViewItem> m_products;

        public SelectProductListViewForm(string caption, List<object> objects, int selectedObjectIdx) : base(caption, objects, selectedObjectIdx)
        {
            // Every object passed in must be a ProductListViewItem, or the cast throws.
            m_products = objects.Cast<ProductListViewItem>().ToList();
        }

        protected override bool OnEvent(IEvent evt)
        {
            if (evt is ScannerEvent scannerEvent)
            {
                var product = m_products.FirstOrDefault((x) => (string)x.DataRow["Identifier"] == scannerEvent.Data);
                if (product != null)
                {
                    SelectedObject = product; 
                    Close();
                }
                // Scanner events are consumed even without a match, so the base list never handles
                // them.
                return true;
            }
            return base.OnEvent(evt);
        }

        public static SelectProductListViewForm Create(Common.Project project)
        {
            List<ProductListViewItem> productsListData =
                project.DataSet.Tables["Products"].Rows.OfType<DataRow>().Select(x => new ProductListViewItem { Id = x["Id"], Name = (string)x["Name"], DataRow = x}).ToList();
            ProductListViewItem selectedItem = null;
            if (project.SelectedProduct != null)
            {
                selectedItem = productsListData.FirstOrDefault(x => x.Id.Equals(project.SelectedProduct["Id"]));
            }
            // If no product is selected or none matches, IndexOf(null) gives -1 as the selected
            // index.
            return new SelectProductListViewForm("ВЫБЕРИТЕ НОМЕНКЛАТУРУ", productsListData.OfType<object>().ToList(), productsListData.IndexOf(selectedItem));
        }
    }
} // SimplePackingPrinter
