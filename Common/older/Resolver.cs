/*
 * Answers formula lookups against a Project. A group name picks one of the project's variable or
 * counter sets, and a table name picks a DataSet table together with the matching selected record.
 * The weight is whatever SetWeight last stored. Group and table names must match exactly, and an
 * unknown group, table, name or field throws ArgumentException. Nothing is cached, so each call
 * reads the project's current selections and values.
 */
using System;
using System.Data;
using System.Linq;
using Common.Formula;

namespace Common
{
  public class Resolver : IFieldResolver, IVariableResolver, IWeightResolver
  {
    readonly Project m_project;
    /// <summary>
    /// Zero until SetWeight is called; GetWeight returns it unchanged.
    /// </summary>
    decimal m_weight;

    public Resolver(Project project)
    {
      m_project = project;
    }

    #region IVariableResolver

    /// <summary>
    /// This is an explicit implementation, so it can be reached only through an IVariableResolver
    /// reference. The public ResolveCounter below fills the interface's other member implicitly.
    /// </summary>
    object IVariableResolver.ResolveVariable(string group, string variableName)
    {
      var variables = null as System.Collections.Generic.IEnumerable<Variable>;
      if (group == "Portion")
        variables = m_project.PortionVariables;
      else if (group == "Box")
        variables = m_project.BoxVariables;
      else if (group == "Container")
        variables = m_project.ContainterVariables;
      else if (group == "Operator")
        variables = m_project.OperatorVariables;
      else if (group == "UserRequest")
        variables = m_project.UserRequestVariables;
      else if (group == "System")
        variables = m_project.SystemVariables;
      else
        throw new ArgumentException(string.Format("Неизвестный набор переменных \"{0}\"", group));

      // The first variable whose Name matches ordinally wins, so a later duplicate name is never
      // reached. If that variable has no value set, Value returns its default.
      Variable v = variables.FirstOrDefault(x => x.Name == variableName);

      if (v == null)
        throw new ArgumentException(string.Format("Переменная \"{0}\" в наборе \"{1}\" не найдена", variableName, group));

      return v.Value;
    }
    #endregion IVariableResolver

    #region IWeightResolver
    public void SetWeight(decimal weight)
    {
      m_weight = weight;
    }

    public decimal GetWeight()
    {
      return m_weight;
    }
    #endregion IWeightResolver

    #region IFieldResolver
    private DataColumn FindDataColumn(DataTable table, string fieldName, string tableName)
    {
      // Matches on Caption rather than ColumnName, so the field name must equal the column's
      // display caption.
      DataColumn column = table.Columns.OfType<DataColumn>().FirstOrDefault(d => d.Caption == fieldName);

      if (column == null)
      {
        throw new ArgumentException(string.Format(@"Поле '{0}' не существует в таблице '{1}'", fieldName, tableName));
      }

      return column;
    }

    public object Resolve(string fieldName, string tableName)
    {
      DataTable table;
      DataColumn column;

      if (tableName == "НОМЕНКЛАТУРА")
      {
        table = m_project.DataSet.Tables["Products"];
        // The column is looked up before the selection is checked, so a wrong field name throws
        // even when nothing is selected.
        column = FindDataColumn(table, fieldName, tableName);

        if (m_project.SelectedProduct != null)
        {
          return m_project.SelectedProduct[column];
        }
      }
      else if (tableName == "ТИПЫ_НОМЕНКЛАТУРЫ")
      {
        table = m_project.DataSet.Tables["ProductTypes"];
        column = FindDataColumn(table, fieldName, tableName);

        if (m_project.SelectedProductType != null)
        {
          return m_project.SelectedProductType[column];
        }
      }
      else if (tableName == "ТАРА")
      {
        table = m_project.DataSet.Tables["Containers"];
        column = FindDataColumn(table, fieldName, tableName);

        if (m_project.SelectedTara != null)
        {
          return m_project.SelectedTara[column];
        }
      }
      else if (tableName == "ОПЕРАТОРЫ")
      {
        table = m_project.DataSet.Tables["Operators"];
        column = FindDataColumn(table, fieldName, tableName);

        if (m_project.SelectedOperator != null)
        {
          return m_project.SelectedOperator[column];
        }
      }
      else
      {
        throw new ArgumentException(string.Format(@"Неверное имя таблицы '{0}'", tableName));
      }

      // With no selected record, a placeholder based on the column type comes back: an empty
      // string, 1.0 for decimal, DateTime's default, or a new instance of any other type. String
      // needs its own case because it has no parameterless constructor for Activator to call.
      if (column.DataType == typeof(string))
        return string.Empty;
      else if (column.DataType == typeof(decimal))
        return 1.0M;
      else if (column.DataType == typeof(DateTime))
        return new DateTime();

      return Activator.CreateInstance(column.DataType);
    } 
    #endregion IFieldResolver

    #region ICounterResolver

    public object ResolveCounter(string group, string counterName)
    {
      var counters = null as System.Collections.Generic.IEnumerable<Counter>;
      if (group == "Box")
        counters = m_project.BoxCounters;
      else if (group == "Container")
        counters = m_project.ContainterCounters;
      else if (group == "Operator")
        counters = m_project.OperatorCounters;
      else if (group == "UserRequest")
        counters = m_project.UserCounters;
      else
        throw new ArgumentException(string.Format("Неизвестный набор счетчиков \"{0}\"", group));

      // As in ResolveVariable, the first counter with a matching Name is used. This method has no
      // Portion or System group, so those names throw.
      Counter c = counters.FirstOrDefault(v => v.Name == counterName);

      if (c == null)
        throw new ArgumentException(string.Format("Счетчик \"{0}\" в наборе \"{1}\" не найден", counterName, group));

      return c.Value;
    }

    #endregion
  }
}
