/*
 * Splits one symbol attribute line into its prelude, generic name, type and value, read in that
 * order as consecutive sections of one LinearParser.
 */
namespace DesktopWebUiV2
{
    public class SymbolVDHLVariableLineParser
    {
        public SymbolVHDLLine Parse(string line)
        {
            var vhdlLine = new SymbolVHDLLine();

            var vhdlLineParser = new LinearParser(new SymbolLinePreludeParser(), line);

            vhdlLine.VHDLPrelude = vhdlLineParser.parseSection();
            vhdlLine.VHDLVariableName = vhdlLineParser.parseSection();
            vhdlLine.VHDLVariableType = vhdlLineParser.parseSection();
            vhdlLine.VHDLVariableValue = vhdlLineParser.parseSection();

            return vhdlLine;
        }
    }
}
