/*
 * Supplies values to formula evaluation by implementing the resolver interfaces over a Project.
 * The values are table fields of the selected rows, named variables and counters from the
 * Project's sets, dynamic variables, codes from the HonestSigns tables, and a weight set by the
 * caller. Field, variable and counter lookups map a group or table name to one source and take the
 * first entry whose name matches. An unknown group, table, field or name throws ArgumentException.
 * When no row is selected, Resolve returns a placeholder of the column's type. The weight is
 * shared state; GetWeight returns 0 until SetWeight is called.
 */
using System;
using System.Data;
using System.Linq;
using Common.Formula;
using NCalc;

namespace Common {
    public class Resolver: IVariableResolver, IFieldResolver, IWeightResolver, ICRPTResolver {
        private readonly Project m_project;
        
        decimal m_weight;

        public Resolver(Project project) {
            m_project = project;
        }

        public void SetWeight(decimal weight) {
            m_weight = weight;
        }

        public decimal GetWeight() {
            return m_weight;
        }
        
        /// <summary>
        /// Matches on Caption, not ColumnName, so a formula's field name must equal the caption;
        /// the first match wins.
        /// </summary>
        private DataColumn FindDataColumn(DataTable table, string fieldName, string tableName) {
            
            var column = table.Columns.OfType<DataColumn>().FirstOrDefault(d => d.Caption == fieldName);
            if (column == null) {
                throw new ArgumentException($"Поле '{fieldName}' не существует в таблице '{tableName}'");
            }

            return column;
        }

        public object Resolve(string fieldName, string tableName) {

            DataTable dt;
            DataColumn dc;
            
            // Each branch maps a formula table name to a DataSet table and returns the selected
            // row's value when there is one; otherwise control falls to the type placeholders at
            // the end.
            if (tableName == "НОМЕНКЛАТУРА") {
                dt = m_project.DataSet.Tables["Products"];
                dc = FindDataColumn(dt, fieldName, tableName);

                if (m_project.SelectedProduct != null) {
                    // DataRow's DataColumn indexer throws if the column does not belong to the
                    // row's table, so the selected row must come from the Products table.
                    return m_project.SelectedProduct[dc];
                }
            }
            else
                if (tableName == "ТИПЫ_НОМЕНКЛАТУРЫ") {
                dt = m_project.DataSet.Tables["ProductTypes"];
                dc = FindDataColumn(dt, fieldName, tableName);
                
                if (m_project.SelectedProductType != null) {
                    return m_project.SelectedProductType[dc];
                }
            }
                else
                    if (tableName == "ТАРА") {
                dt = m_project.DataSet.Tables["Containers"];
                dc = FindDataColumn(dt, fieldName, tableName);
                if (m_project.SelectedTara != null) {
                    return m_project.SelectedTara[dc];
                }

                // Without a selected tara, a decimal field gives 0 here, whereas the shared
                // placeholder below gives 1.0 for decimals.
                if (dc.DataType == typeof(decimal)) {
                    return 0m;
                }
            }
                    else if (tableName == "ОПЕРАТОРЫ") {
                dt = m_project.DataSet.Tables["Operators"];
                dc = FindDataColumn(dt, fieldName, tableName);
                if (m_project.SelectedOperator != null) {
                    return m_project.SelectedOperator[dc];
                }
            }
                        else if (tableName == "OZON") {
                dt = m_project.DataSet.Tables["OZON"];
                dc = FindDataColumn(dt, fieldName, tableName);
                
                // Both a product-side offer id column and a selected product are needed; otherwise
                // this branch falls to the placeholders. object.Equals on boxed values matches
                // only values of the same type, and a selected product with no match throws.
                if (m_project.DataSet.Tables["Products"].Columns.Contains("SPOzonOfferIdField")
                    && m_project.SelectedProduct != null) {
                    var offerId = m_project.SelectedProduct["SPOzonOfferIdField"];
                    var ozonRow = dt.Rows.OfType<DataRow>()
                        .FirstOrDefault(ozonProduct => object.Equals(ozonProduct["OfferId"], offerId));
                    if (ozonRow == null) {
                        throw new ArgumentException("Номенклатура не привязана к товару OZON");
                    }
                
                    return ozonRow[dc];
                }
            } 
            else if (tableName == "WB")   {
                dt = m_project.DataSet.Tables["WB"];
                dc = FindDataColumn(dt, fieldName, tableName);
                
                // Same rule as the OZON branch, matching the product's SPWBIdField against Id in
                // the WB table.
                if (m_project.DataSet.Tables["Products"].Columns.Contains("SPWBIdField")
                    && m_project.SelectedProduct != null) {
                    var wbId = m_project.SelectedProduct["SPWBIdField"];
                    var wbRow = dt.Rows.OfType<DataRow>()
                        .FirstOrDefault(wbProduct => object.Equals(wbProduct["Id"], wbId));
                    if (wbRow == null) {
                        throw new ArgumentException("Номенклатура не привязана к товару Wildberries");
                    }
                
                    return wbRow[dc];
                }
            }
            else {
                throw new ArgumentException($"Неверное имя таблицы '{tableName}'");
            }
        
            // Placeholders when no row is selected: a decimal field of НОМЕНКЛАТУРА with no
            // product gives 1.0, a string field gives an empty string, and a date field gives
            // DateTime.MinValue.
            if (dc.DataType == typeof(string)) {
                return string.Empty;
            }
        
            if (dc.DataType == typeof(decimal)) {
                return 1.0m;
            }
        
            if (dc.DataType == typeof(DateTime)) {
                return default(DateTime);
            }

            // Image columns, recognised by SPImageField_ in ColumnName, get a one-byte array.
            if (dc.DataType == typeof(byte[]) && dc.ColumnName.Contains("SPImageField_")) {
                return new byte[1];
            }
        
            // Any other type is created with its parameterless constructor, giving 0 for int or
            // false for bool.
            return Activator.CreateInstance(dc.DataType);
        }

        /// <summary>
        /// Reachable only through IVariableResolver, since it is implemented explicitly; the group
        /// name picks one of the Project's variable sets.
        /// </summary>
        object IVariableResolver.ResolveVariable(string group, string variableName) {
            System.Collections.Generic.IEnumerable<Variable> variables = null;
            if (group == "Product") {
                variables = m_project.PortionVariables;
            }
            else if (group == "Box") {
                variables = m_project.BoxVariables;
            }
            else if (group == "Container") {
                variables = m_project.ContainterVariables;
            }
            else if (group == "Operator") {
                variables = m_project.OperatorVariables;
            }
            else if (group == "UserRequest") {
                variables = m_project.UserRequestVariables;
            }
            else if (group == Project.NomenclatureSetName) {
                variables = m_project.NomenclatureVariables;
            }
            else if (group == "System") {
                variables = m_project.SystemVariables;
            }
            else {
                throw new ArgumentException($"Неизвестный набор переменных \"{group}\"");
            }

            var variable = variables.FirstOrDefault(v => v.Name == variableName);
            if (variable == null) {
                throw new ArgumentException($"Переменная \"{variableName}\" в наборе \"{@group}\" не найдена");
            }

            return variable.Value;
        }

        /// <summary>
        /// Product counters need a selected product; if its Id fails to parse, prodId stays 0 and
        /// the counters for product 0 are searched.
        /// </summary>
        public object ResolveCounter(string group, string counterName) {
            System.Collections.Generic.IEnumerable<Counter> counters = null;
            if (group == "Product") {
                var selectedProduct = m_project.SelectedProduct;
                if (selectedProduct == null) {
                    throw new InvalidProgramException("Номенклатура не выбрана");
                }

                int.TryParse(selectedProduct["Id"].ToString(), out var prodId);
                
                counters = m_project.GetOrCreateCountersForProduct(prodId);
            }
            else if (group == "Box") {
                counters = m_project.BoxCounters;
            }
            else if (group == "Container") {
                counters = m_project.ContainterCounters;
            }
            else if (group == "Operator") {
                counters = m_project.OperatorCounters;
            }
            else if (group == "UserRequest") {
                counters = m_project.UserCounters;
            }
            else {
                throw new ArgumentException($"Неизвестный набор счетчиков \"{group}\"");
            }

            var counter = counters.FirstOrDefault(v => v.Name == counterName);
            if (counter == null) {
                throw new ArgumentException($"Счетчик \"{counterName}\" в наборе \"{@group}\" не найден");
            }

            return counter.Value;
        }

        /// <summary>
        /// number is 1-based: number 1 returns the table's first code, because Skip(number - 1)
        /// skips the codes before it.
        /// </summary>
        public string GetCode(int tableIdentifier, int number) {
            var honestSigns = m_project.DataSet.Tables["HonestSigns"];
            var honestSign = honestSigns.Rows.OfType<DataRow>().FirstOrDefault(row => (int) row["Id"] == tableIdentifier);
            if (honestSign == null)
            {
                throw new ArgumentException($"Таблица с идентификатором {tableIdentifier} не найдена!");
            }

            var honestSignCodes = m_project.DataSet.Tables["HonestSignCodes"];
            try {
                // Equals on the boxed HonestSignId matches only when the column holds an int equal
                // to tableIdentifier.
                return honestSignCodes.Rows.OfType<DataRow>().Where(row => row["HonestSignId"].Equals(tableIdentifier))
                    .Skip(number - 1).First()["Code"].ToString();
            }
            catch (InvalidOperationException)
            {
                // First threw InvalidOperationException because too few codes remained, so the
                // codes are counted again to build the message. Example: with 3 codes and number
                // 5, Skip(4) leaves nothing, and the message ends with 5:[2], the last zero-based
                // index.
                var count = honestSignCodes.Rows.OfType<DataRow>().Where(row => row["HonestSignId"].Equals(tableIdentifier))
                    .Count();
                throw new IndexOutOfRangeException("CRPTGET\r\nНомер за пределами!\r\n" + number + ":[" + (count - 1) + "]");
            }
        }
            
        /// <summary>
        /// Returns the first dynamic variable with the given name; no match throws.
        /// </summary>
        public object ResolveDynamicVariable(string variableName) {
            var dynamicVariable = m_project.DynamicVariables.FirstOrDefault(v => v.Name == variableName);
            if (dynamicVariable == null) {
                throw new ArgumentException($"Динамическая переменная \"{variableName}\" не найдена");
            }

            return dynamicVariable.Value;
        }
    }
}
