/*
 * Holds one parsed VHDL generic line; ToString rebuilds it as prelude, 'VHDL_GENERIC_' name, '='
 * type and, when a value is set, ':=' value, e.g. 'VHDL_GENERIC_RS=REAL:=1K'.
 */
namespace DesktopWebUiV2
{
    public class SymbolVHDLLine
    {
        public string VHDLPrelude;
        public string VHDLVariableName;
        public string VHDLVariableType;
        public string VHDLVariableValue = null;

        public override string ToString()
        {
            var s = "";
            s += VHDLPrelude;
            s += "VHDL_GENERIC_" + VHDLVariableName;
            s += "=" + VHDLVariableType;
            if(VHDLVariableValue != null)
                s += ":=" + VHDLVariableValue;
            return s;
        }
    }
}
