/*
 * Declares the lookups Resolver supplies: a field by table name, a variable or counter by group,
 * and the weight.
 */
namespace Common.Formula
{
  public interface IFieldResolver
  {
    object Resolve(string fieldName, string tableName);
  }

  public interface IVariableResolver
  {
    object ResolveVariable(string group, string variableName);
    object ResolveCounter(string group, string counterName);
  }

  public interface IWeightResolver
  {
    decimal GetWeight();
  }
}
