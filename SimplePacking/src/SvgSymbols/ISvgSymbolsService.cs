/*
 * Declares lookup of SVG symbol file paths by name, listing symbols, and adding key-value entries.
 */
using System.Collections.Generic;

namespace SimplePacking.SvgSymbols
{
    public interface ISvgSymbolsService
    {
        string GetSvgSymbolFilePathByName(string svgSymbolName);
        List<string> SvgSymbols();
        void AddSvgSymbol(string key, string value);
    }
}
