namespace Common
{
    /// <summary>
    /// A named value that formulas read with DVAR('name').
    /// </summary>
    public class DynamicVariable
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
