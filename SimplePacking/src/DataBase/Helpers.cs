using System;
using System.Data;
using Common;

namespace SimplePacking.DataBase
{
    /// <summary>
    /// The project tables of Честный знак marking codes: HonestSigns has one row per loaded batch
    /// (its Id is what CRPTGET names), HonestSignCodes the codes of each batch.
    /// </summary>
    public static class Helpers
    {
        public static DataTable CreateHonestSignTable(Project project)
        {
            var table = project.DataSet.Tables.Add("HonestSigns");
            var id = table.Columns.Add("Id", typeof(int));
            id.AutoIncrement = true;
            id.AutoIncrementSeed = 1;
            table.PrimaryKey = new[] { id };
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("SourceFilePath", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("LoadDateTime", typeof(DateTime));
            return table;
        }

        public static DataTable CreateHonestSignCodesTable(Project project)
        {
            var table = project.DataSet.Tables.Add("HonestSignCodes");
            table.Columns.Add("HonestSignId", typeof(int));
            table.Columns.Add("Code", typeof(string));
            project.DataSet.Relations.Add("HonestSigns_HonestSignCodes", project.DataSet.Tables["HonestSigns"].Columns["Id"], table.Columns["HonestSignId"]);
            return table;
        }
    }
}
