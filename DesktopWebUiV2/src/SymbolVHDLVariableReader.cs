/*
 * Reads and fills the VHDL_GENERIC_ attribute lines of a symbol template, working line by line on
 * the base class's SymbolLines array. The template path parses the variables with GetVariables,
 * sets each found value with SetVariable, calls SetFile, and reads SymbolContents last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DesktopWebUiV2
{
    public class SymbolVHDLVariableReader : SymbolLinesReader
    {
        private const string VHDL_GENERIC_REGEX = @"(?<=VHDL_GENERIC_)\w+";

        public SymbolVHDLVariableReader(string symbolContents) : base(symbolContents)
        {

        }

        /// <summary>
        /// Rewrites only the first generic line whose parsed name equals key, with '+' signs
        /// removed from the value, and returns false if none matches. The line is re-ended with CR
        /// LF, so the SymbolContents getter adds no second newline.
        /// </summary>
        public bool SetVariable(string key, string value)
        {
            var lineParser = new SymbolVDHLVariableLineParser();

            for (var i = 0; i < SymbolLines.Count(); i++)
                if (Regex.IsMatch(SymbolLines[i], VHDL_GENERIC_REGEX))
                {
                    var vhdlLine = lineParser.Parse(SymbolLines[i]);
                    if (vhdlLine.VHDLVariableName == key)
                    {
                        vhdlLine.VHDLVariableValue = value.Replace("+", "");
                        SymbolLines[i] = vhdlLine.ToString() + "\r\n";
                        return true;
                    }
                }

            return false;
        }

        /// <summary>
        /// Parses every line holding VHDL_GENERIC_ followed by a word character, in file order; a
        /// template with none gives an empty list.
        /// </summary>
        public List<SymbolVHDLLine> GetVariables()
        {
            List<SymbolVHDLLine> list = new List<SymbolVHDLLine>();

            var lineParser = new SymbolVDHLVariableLineParser();

            for (var i = 0; i < SymbolLines.Count(); i++)
            {
                if (Regex.IsMatch(SymbolLines[i], VHDL_GENERIC_REGEX))
                {
                    SymbolVHDLLine line = lineParser.Parse(SymbolLines[i]);
                    list.Add(line);
                }
            }
            return list;
        }

        /// <summary>
        /// Every VHDLFILE= line gets the file name and every other line containing VHDL= gets the
        /// component name with '(DEFAULT)', e.g. 'VHDL=res1(DEFAULT)'.
        /// </summary>
        public void SetFile(string componentName, string fileName)
        {
            for (var i = 0; i < SymbolLines.Count(); i++)
            {
                if (Regex.IsMatch(SymbolLines[i], "VHDLFILE="))
                {
                    // A CR is added back because the replacement also swallows the line's old CR.
                    // The names are written as they are, with no "$" substitution.
                    SymbolLines[i] = Regex.Replace(SymbolLines[i], @"(VHDLFILE=).*", m => @"VHDLFILE=" + fileName + "\r");
                }
                else if (Regex.IsMatch(SymbolLines[i], "VHDL="))
                {
                    SymbolLines[i] = Regex.Replace(SymbolLines[i], @"(VHDL=).*", m => @"VHDL=" + componentName + "(DEFAULT)" + "\r");
                }
            }
        }
    }
}
