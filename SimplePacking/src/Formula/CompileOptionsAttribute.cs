/*
 * Attribute that builds NCalc CompileOptions whose prohibited tokens are its constructor
 * arguments, each converted to text with ToString.
 */
using NCalc;
using System;
using System.Linq;

namespace SimplePacking.Formula
{
    public class CompileOptionsAttribute : Attribute
    {
        public CompileOptions CompileOptions { get; }
        public CompileOptionsAttribute(params object[] prohibitedTokens)
        {
            CompileOptions = new CompileOptions();
            CompileOptions.ProhibitedTokens.UnionWith(prohibitedTokens.Select(x => x.ToString()));
        }
    }
}
