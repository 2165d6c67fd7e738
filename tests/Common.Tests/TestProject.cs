/*
 * Builds the shared fixture: a Project whose DataSet holds one product type, two containers and
 * product 7 (selected), plus a helper that makes counters already reset to a start value of 100.
 * Rows are added by position, so the values follow the column order of the project's table schema.
 */
using System.Data;
using Common;

namespace Common.Tests
{
    /// <summary>
    /// A project with one product of type 1 whose box and pallet tares weigh 0.2 and 10.
    /// </summary>
    internal static class TestProject
    {
        public static Project Create()
        {
            var project = new Project();
            var tables = project.DataSet.Tables;
            tables["ProductTypes"].Rows.Add(1, "Сыр");
            tables["Containers"].Rows.Add(1, "Ящик", "B1", 0.2m);
            tables["Containers"].Rows.Add(2, "Паллета", "P1", 10m);
            tables["Products"].Rows.Add(7, "Гауда", "4600001", 1, null, 1, 2);
            project.SelectedProduct = tables["Products"].Rows[0];
            return project;
        }

        public static Counter Counter(string name, string formula = "1")
        {
            // Reset makes Value equal StartValue, which is why tests expect 100 before anything is
            // registered.
            var counter = new Counter { Name = name, Formula = formula, StartValue = 100 };
            counter.Reset();
            return counter;
        }
    }
}
