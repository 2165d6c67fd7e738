using System;
using System.Data;

namespace Common.DataBase
{
    /// <summary>
    /// The tables a new project starts with: products, their types, tares, operators and the
    /// marketplace tables that FIELD reads. Ids are int; the Id columns number new rows from 1.
    /// </summary>
    public class SpDataSet : DataSet
    {
        public SpDataSet() : base("SpDataSet")
        {
            AddTable(Project.ProductsTableName, "Id", typeof(int), "Name", typeof(string), "Identifier", typeof(string),
                     "IdProductType", typeof(int), "IdContainerPortion", typeof(int), "IdContainerBox", typeof(int),
                     "IdContainerPallet", typeof(int));
            AddTable(Project.ProductTypesTableName, "Id", typeof(int), "Name", typeof(string));
            AddTable(Project.ContaintersTableName, "Id", typeof(int), "Name", typeof(string), "Identifier", typeof(string),
                     "Weight", typeof(decimal));
            // the places the database form shows and takes for a tara weight (kg to the gram)
            Tables[Project.ContaintersTableName].Columns["Weight"].ExtendedProperties["Precision"] = "3";
            AddTable(Project.OperatorsTableName, "Id", typeof(int), "Name", typeof(string), "Identifier", typeof(string));
            AddTable("OZON", "OfferId", typeof(string));
            AddTable("WB", "Id", typeof(string));
        }

        private void AddTable(string tableName, params object[] columns)
        {
            var table = Tables.Add(tableName);
            for (var i = 0; i < columns.Length; i += 2)
            {
                table.Columns.Add((string) columns[i], (Type) columns[i + 1]);
            }

            var id = table.Columns["Id"];
            if (id != null && id.DataType == typeof(int))
            {
                id.AutoIncrement = true;
                id.AutoIncrementSeed = 1;
            }
        }
    }
}
