namespace Common.Formula
{
    /// <summary>
    /// Marking codes (CRPTGET) and dynamic variables (DVAR) for formulas.
    /// </summary>
    public interface ICRPTResolver
    {
        string GetCode(int tableIdentifier, int number);
        object ResolveDynamicVariable(string variableName);
    }
}
