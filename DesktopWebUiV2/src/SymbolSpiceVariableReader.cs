/*
 * Fills a SPICE symbol template: SetFile rewrites the first line containing SPICEFILE= so that
 * everything after the '=' becomes the given file name followed by a carriage return.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DesktopWebUiV2
{
    public class SymbolSpiceVariableReader : SymbolLinesReader
    {
        public SymbolSpiceVariableReader(string symbolContents) : base(symbolContents)
        {
        }

        public void SetFile(string fileName)
        {
            for (var i = 0; i < SymbolLines.Count(); i++)
            {
                if (Regex.IsMatch(SymbolLines[i], "SPICEFILE="))
                {
                    SymbolLines[i] = Regex.Replace(SymbolLines[i], @"(SPICEFILE=).*", m => @"SPICEFILE=" + fileName + "\r");
                    break;
                }
            }

        }
    }
}
