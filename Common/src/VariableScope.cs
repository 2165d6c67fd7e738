namespace Common
{
    /// <summary>
    /// Where a variable gets its value. Formula is the default, so a project saved without Scope
    /// asks nobody for its variables.
    /// </summary>
    public enum VariableScope
    {
        /// <summary>
        /// Kept in the project and read by formulas only.
        /// </summary>
        Formula,

        /// <summary>
        /// Entered by the operator on the packing screen.
        /// </summary>
        Input,

        /// <summary>
        /// Entered by the operator during batch printing.
        /// </summary>
        Auto,

        /// <summary>
        /// Set in the designer's variable grid.
        /// </summary>
        Portion
    }
}
