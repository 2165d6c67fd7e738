/*
 * Checks that the designer's project observer panel shows only products of the template's product
 * type that match the search, that choosing a product, container or operator sets it on the
 * project and updates the label preview, and that its variables tab edits Portion-scope variables.
 * Each test builds a larger sample project with SampleWithData, saves it to a per-test temporary
 * file and opens the main form on that file. The variables test switches the thread culture and
 * restores it in a finally block, since number parsing there depends on the culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Common;
using Common.Label;
using SimplePacking;
using SimplePacking.Label;
using Xunit;

namespace Designer.Tests
{
    public class ProjectObserverTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own empty temporary
        /// file; Save overwrites it and Dispose removes it.
        /// </summary>
        private readonly string m_file = Path.GetTempFileName();

        public void Dispose() => File.Delete(m_file);

        /// <summary>
        /// The sample with a second cheese, a milk of another product type, a box, an operator and
        /// Portion-scope variables; its text shows the chosen product's name.
        /// </summary>
        private string SampleWithData()
        {
            var project = new Project();
            project.Load(Ui.Sample);
            // The two rows differ only in name, GTIN and the fourth value (1 here, 2 for the
            // milk); only this cheese joins the sample's own cheese in the filtered list.
            project.DataSet.Tables["Products"].Rows.Add(null, "Сыр Голландский", "4600000000031", 1, 0, 0, 0);
            project.DataSet.Tables["Products"].Rows.Add(null, "Молоко", "4600000000024", 2, 0, 0, 0);
            project.DataSet.Tables["Containers"].Rows.Add(null, "Коробка", "C1", 0.25m);
            project.DataSet.Tables["Operators"].Rows.Add(null, "Иванов");
            // Two variables get Portion scope and appear in the variables grid; the box variable
            // below has no Portion scope set and is left out, as the second test's list of exactly
            // Жирность and Сорт shows.
            project.PortionVariables.Add(new StringVariable { Name = "Сорт", Scope = VariableScope.Portion });
            project.PortionVariables.Add(new NumericVariable { Name = "Жирность", Scope = VariableScope.Portion, DecimalPlaces = 1 });
            project.BoxVariables.Add(new StringVariable { Name = "Партия" });
            // The first text item shows the selected product's Name field, which is how the first
            // test sees the selection reach the label.
            project.Labels[0].Items.OfType<TextBoxLabelItem>().First().Formula = "FIELD('Name','НОМЕНКЛАТУРА')";
            project.Save(m_file);
            return m_file;
        }

        /// <summary>
        /// Item texts in display order, so an assertion on it checks both which products are listed
        /// and their order.
        /// </summary>
        private static string[] Names(ListView list) => list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();

        /// <summary>
        /// The product list holds the template's product type and what the search names; the
        /// chosen product, tara and operator become the project's and the label shows the product.
        /// </summary>
        [Fact]
        public void Observer_FiltersProductsAndItsSelectionsDriveThePreview()
        {
            using (var form = Program.CreateMainForm(SampleWithData()))
            {
                form.Show();
                var observer = form.LabelEditor.ProjectObserver;
                var project = form.LabelEditor.Project;
                var products = observer.ListView_products;
                // Before any search only the two cheeses are listed; the milk of the other product
                // type is already filtered out.
                Assert.Equal(new[] { "Сыр Российский", "Сыр Голландский" }, Names(products));

                var search = Ui.Find<TextBox>(observer, "SearchTextBox");
                search.ForeColor = System.Drawing.Color.Black;
                // Lower-case "голл" matches "Голландский", so the search ignores case, and the
                // list updates as soon as the text changes.
                search.Text = "голл";
                Assert.Equal(new[] { "Сыр Голландский" }, Names(products));

                // Selecting the item is enough: the project's SelectedProduct becomes the item's
                // Tag and the label text is already re-evaluated on the next line.
                products.Items[0].Selected = true;
                Assert.Same(products.Items[0].Tag, project.SelectedProduct);
                Assert.Equal("Сыр Голландский", form.LabelEditor.LabelTemplate.Items.OfType<TextBoxLabelItem>().First().Value);

                var tabs = Ui.Find<TabControl>(observer, "tabControl");
                // The containers and the operators lists sit on tabs 1 and 2; each tab is shown
                // before its list's first item is selected.
                tabs.SelectedIndex = 1;
                Ui.Find<ListView>(observer, "listView_containers").Items[0].Selected = true;
                Assert.Equal("Коробка", project.SelectedTara["Name"]);
                tabs.SelectedIndex = 2;
                Ui.Find<ListView>(observer, "listView_operators").Items[0].Selected = true;
                Assert.Equal("Иванов", project.SelectedOperator["Name"]);
            }
        }

        /// <summary>
        /// The variables tab lists the Portion-scope variables only; a number is read in the
        /// user's culture, and text that is no number leaves the value as it was.
        /// </summary>
        [Fact]
        public void VariableGrid_EditsPortionVariablesAndParsesNumbers()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // ru-RU uses a comma as decimal separator, so "12,5" below reads as 12.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            using (var form = Program.CreateMainForm(SampleWithData()))
            {
                try
                {
                    var grid = Ui.Find<PropertyGrid>(Ui.Find<VariableObserver>(form.LabelEditor.ProjectObserver, "variableObserver"), "propertyGrid");
                    // One property descriptor per listed variable, named after it; sorting makes
                    // the check independent of the grid's order.
                    var rows = TypeDescriptor.GetProperties(grid.SelectedObject);
                    Assert.Equal(new[] { "Жирность", "Сорт" }, rows.Cast<PropertyDescriptor>().Select(row => row.Name).OrderBy(name => name));

                    var variables = form.LabelEditor.Project.PortionVariables;
                    // Values set through the descriptors land in the project's own variable
                    // objects, which the next asserts read back.
                    rows["Сорт"].SetValue(grid.SelectedObject, "Высший");
                    rows["Жирность"].SetValue(grid.SelectedObject, "12,5");
                    Assert.Equal("Высший", variables.First(v => v.Name == "Сорт").Value);
                    Assert.Equal(12.5m, variables.First(v => v.Name == "Жирность").Value);
                    // Text that is no number is dropped without an exception and the earlier 12.5
                    // stays.
                    rows["Жирность"].SetValue(grid.SelectedObject, "много");
                    Assert.Equal(12.5m, rows["Жирность"].GetValue(grid.SelectedObject));
                }
                finally
                {
                    // Restored here so later tests on this thread parse in their usual culture.
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
    }
}
