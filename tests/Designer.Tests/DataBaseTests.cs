/*
 * Exercises DataBaseForm, which edits the project's tables in a DataGridViewEx. Edits are made by
 * typing into cells, pasting through InAppBuffer, picking combo entries and clicking the toolbar,
 * and each edit must be undoable through FluentMainForm.HistoryManager. The last tests build
 * columns and cells directly and check the column picked for each data type and how numeric and
 * date cells format and parse text under a culture other than the one they use. Type, Live and
 * Open are shared helpers, and Cell gives a single unshown cell for parsing and formatting checks.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Common;
using SimplePacking;
using SimplePacking.Clipboard;
using SimplePacking.DataBase;
using Xunit;

namespace Designer.Tests
{
    public class DataBaseTests
    {
        /// <summary>
        /// Imitates typing: BeginEdit(true) opens the editor with its text selected, the text is
        /// replaced, and the cell is marked dirty so that EndEdit pushes the new text into the
        /// bound row.
        /// </summary>
        private static void Type(DataGridView grid, string column, int row, string text)
        {
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
        }

        /// <summary>
        /// A deleted row stays in Rows until changes are accepted, so Rows.Count alone would still
        /// count it. This yields only the rows the grid can show.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<DataRow> Live(DataTable table)
            => table.Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached);

        /// <summary>
        /// Show creates the window handles, and DoEvents runs pending window messages, so the grid
        /// is live and focused before the test edits it.
        /// </summary>
        private static DataGridViewEx Open(DataBaseForm form)
        {
            form.Show();
            var grid = form.Controls.OfType<DataGridViewEx>().Single();
            grid.Focus();
            Application.DoEvents();
            return grid;
        }

        /// <summary>
        /// The products table: a cell edit, a copy pasted into another cell through the in-app
        /// buffer, a reference chosen by name and reset with the combo's X, a row added and one
        /// deleted; undo takes every step back.
        /// </summary>
        [Fact]
        public void Products_AreEditedPastedResetAddedDeletedAndUndone()
        {
            var project = new Project();
            project.Load(Ui.Sample);
            var products = project.DataSet.Tables["Products"];
            using (new Ui())
            using (var form = new DataBaseForm(project))
            {
                var grid = Open(form);
                Assert.IsType<DataGridViewComboBoxResetableColumn>(grid.Columns["IdProductType"]);

                Type(grid, "Name", 0, "Сыр Голландский");
                // Copies the current cell, Name of row 0, which is why Identifier reads "Сыр
                // Голландский" later.
                InAppBuffer.Instanse.Copy();
                grid.CurrentCell = grid["Identifier", 0];
                InAppBuffer.Instanse.Paste();
                // The new type gets the next id, and the test expects combo entry 1 to select it
                // as id 2.
                project.DataSet.Tables["ProductTypes"].Rows.Add(null, "Колбаса");
                grid.CurrentCell = grid["IdProductType", 0];
                grid.BeginEdit(true);
                ((ComboBox)grid.EditingControl).SelectedIndex = 1;
                grid.EndEdit();
                Assert.Equal(2, products.Rows[0]["IdProductType"]);
                var reset = grid.CurrentCell;
                grid.BeginEdit(true);
                // The click is 5 pixels in from the cell's right edge near its top, on the reset
                // X. ProcessClick returns true when it handled the click, and the reference
                // becomes -1, as the assert below checks.
                var button = grid.GetCellDisplayRectangle(reset.ColumnIndex, 0, false);
                Assert.True(((IDataGridViewExCell)reset).ProcessClick(new MouseEventArgs(MouseButtons.Left, 1, button.Right - 5, button.Top + 5, 0)));
                grid.EndEdit();
                Ui.Click(form, "Добавить строку");
                Type(grid, "Name", 1, "Сыр Пошехонский");
                // The sample holds one product, so the added row makes two; the delete then
                // removes the new current row.
                Assert.Equal(2, products.Rows.Count);
                Ui.Click(form, "Удалить строку");
                Assert.Equal(new object[] { "Сыр Голландский", "Сыр Голландский", -1 }, new[] { products.Rows[0]["Name"], products.Rows[0]["Identifier"], products.Rows[0]["IdProductType"] });
                Assert.Single(Live(products));

                // The first undo brings back the deleted row. Undoing the rest returns the sample
                // row's name, identifier and type, and removes the added row.
                FluentMainForm.HistoryManager.Undo();
                Assert.Equal("Сыр Пошехонский", products.Rows[1]["Name"]);
                while (FluentMainForm.HistoryManager.CanUndo)
                    FluentMainForm.HistoryManager.Undo();
                var restored = Live(products).Single();
                Assert.Equal(new object[] { "Сыр Российский", "4600000000017", 1 }, new[] { restored["Name"], restored["Identifier"], restored["IdProductType"] });
            }
        }

        /// <summary>
        /// Once the project is saved, a deleted row stays in its table; an edit of the row now
        /// shown first is still undone on that row.
        /// </summary>
        [Fact]
        public void Undo_AfterADeletedRow_RestoresTheEditedRow()
        {
            var project = new Project();
            project.Load(Ui.Sample);
            var products = project.DataSet.Tables["Products"];
            products.Rows.Add(null, "Сыр Пошехонский");
            // Accepting makes both rows Unchanged, so the row deleted next is only marked Deleted
            // and keeps index 0 in the table.
            project.DataSet.AcceptChanges();
            using (new Ui())
            using (var form = new DataBaseForm(project))
            {
                var grid = Open(form);
                grid.CurrentCell = grid["Name", 0];
                Ui.Click(form, "Удалить строку");
                // Grid row 0 now shows table row 1, so the edit and its undo must land on table
                // row 1, not on table row 0.
                Type(grid, "Name", 0, "Сыр Костромской");
                FluentMainForm.HistoryManager.Undo();
                Assert.Equal("Сыр Пошехонский", products.Rows[1]["Name"]);
            }
        }

        /// <summary>
        /// A tara weight copied and pasted into a clicked (so already edited) cell is taken; undo
        /// gives the old weight back.
        /// </summary>
        [Fact]
        public void Paste_IntoAnEditedCell_TakesTheNumber()
        {
            var project = new Project();
            project.Load(Ui.Sample);
            // The asserts read Rows[1] as "Коробка", which assumes the sample has no containers.
            var containers = project.DataSet.Tables[Project.ContaintersTableName];
            containers.Rows.Add(null, "Ящик", "1", 0.25m);
            containers.Rows.Add(null, "Коробка", "2", 0.5m);
            using (new Ui())
            using (var form = new DataBaseForm(project))
            {
                var grid = Open(form);
                // Switches the grid from products to the containers table through the toolbar
                // combo.
                form.Controls.OfType<ToolStrip>().Single().Items.OfType<ToolStripComboBox>().Single().SelectedItem = Project.ContaintersTableName;
                grid.CurrentCell = grid["Weight", 0];
                InAppBuffer.Instanse.Copy();
                grid.CurrentCell = grid["Weight", 1];
                // The target cell is put into edit mode first, so the paste has to reach the open
                // editor and still be committed as 0.25 by EndEdit.
                grid.BeginEdit(true);
                InAppBuffer.Instanse.Paste();
                grid.EndEdit();
                Assert.Equal(0.25m, containers.Rows[1]["Weight"]);
                FluentMainForm.HistoryManager.Undo();
                Assert.Equal(0.5m, containers.Rows[1]["Weight"]);
            }
        }

        [Fact]
        public void CreateDataGridViewColumn_TakesTheColumnForTheDataType()
        {
            var table = new DataTable();
            var weight = new Common.DataBase.SpDataSet().Tables[Project.ContaintersTableName].Columns["Weight"];   // a new project's tara
            // A numeric column takes its precision from the column: 3 for the project's tara
            // weight, 0 for a plain decimal. Only decimals get a numeric column; an int goes to
            // the text column, like a string.
            var columns = new[] { weight, table.Columns.Add("Price", typeof(decimal)), table.Columns.Add("Made", typeof(DateTime)), table.Columns.Add("Name", typeof(string)), table.Columns.Add("Count", typeof(int)) }
                .Select(DataGridViewEx.CreateDataGridViewColumn).ToList();

            Assert.Equal(new[] { typeof(DataGridViewNumericColumn), typeof(DataGridViewNumericColumn), typeof(DataGridViewDataTimeColumn), typeof(DataGridViewTextBoxExColumn), typeof(DataGridViewTextBoxExColumn) }, columns.Select(column => column.GetType()));
            Assert.Equal(new[] { 3, 0 }, columns.Take(2).Select(column => ((DataGridViewNumericCell)column.CellTemplate).Precision));
            // Binding is by name, so each grid column's DataPropertyName must equal its name.
            Assert.All(columns, column => Assert.Equal(column.Name, column.DataPropertyName));
        }

        /// <summary>
        /// Shown and read back with a point whatever the culture (here one with a decimal comma),
        /// cut (not rounded) to the precision; text that is no number reads as 0.
        /// </summary>
        [Fact]
        public void NumericCell_ShowsAndReadsAPointCutToItsPrecision()
        {
            // CurrentCulture belongs to the thread, and the test runner can reuse the thread, so
            // it is restored in finally.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var cell = Cell(new DataGridViewNumericColumn(2), 1234.5678m);
                // Precision 2 turns 1234.5678 into 1234.56, not 1234.57, shown with a comma for
                // thousands and a point for decimals even though ru-RU uses a space and a comma.
                Assert.Equal("1,234.56", cell.FormattedValue);
                Assert.Equal(1234.56m, cell.ParseFormattedValue(cell.FormattedValue, cell.InheritedStyle, null, null));
                // Text that is no number parses to 0 instead of raising an error.
                Assert.Equal(0m, cell.ParseFormattedValue("много", cell.InheritedStyle, null, null));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A date is read in the day-first format it is shown in (not the culture's month-first
        /// one), by the cell and by the date editor; cleared text leaves the cell empty, and text
        /// that is no date is a format error.
        /// </summary>
        [Fact]
        public void DateCell_ReadsTheFormatItShows()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under en-US the day-first text 05.03.2024 would read as 3 May; the cell must still
            // read it as 5 March.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var made = new DateTime(2024, 3, 5, 14, 7, 0);
                var cell = Cell(new DataGridViewDataTimeColumn(), made);
                Assert.Equal("05.03.2024 14:07:00", cell.FormattedValue);
                Assert.Equal(made, cell.ParseFormattedValue(cell.FormattedValue, cell.InheritedStyle, null, null));
                // Cleared text gives DBNull, so the bound column becomes empty instead of getting
                // a default date.
                Assert.Equal(DBNull.Value, cell.ParseFormattedValue("", cell.InheritedStyle, null, null));
                Assert.Throws<FormatException>(() => cell.ParseFormattedValue("вчера", cell.InheritedStyle, null, null));

                var editor = new DateTimeCellEditor { EditingControlDataGridView = new DataGridView() };
                // The editor is given a grid and a style first, as a grid does when editing
                // begins, before its text is set.
                editor.ApplyCellStyleToEditingControl(new DataGridViewCellStyle());
                editor.EditingControlFormattedValue = "05.03.2024 14:07:00";
                Assert.Equal(made, editor.Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// The grid is never shown; a row added with one value gives a cell whose formatting and
        /// parsing come from the column's cell type.
        /// </summary>
        private static DataGridViewCell Cell(DataGridViewColumn column, object value)
        {
            var grid = new DataGridView();
            grid.Columns.Add(column);
            grid.Rows.Add(value);
            return grid[0, 0];
        }
    }
}
