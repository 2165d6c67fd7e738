// Stands in for the customised NCalc's CompileOptions: the tokens (function and parameter names) a formula may not use.
using System.Collections.Generic;

namespace NCalc
{
    public class CompileOptions
    {
        public static CompileOptions None => new CompileOptions();

        public HashSet<string> ProhibitedTokens { get; } = new HashSet<string>();
    }
}
