using System;

namespace DesktopWebUiV2
{
    /// <summary>
    /// Collects everything before VHDL_GENERIC_ and hands over to the name.
    /// </summary>
    internal class SymbolLinePreludeParser : ParserState
    {
        public const string GENERIC_PREFIX = "VHDL_GENERIC_";

        public override ParserState changeState(Char nextCharacter, int index, String fullString)
        {
            if (String.CompareOrdinal(fullString, index, GENERIC_PREFIX, 0, GENERIC_PREFIX.Length) == 0)
                return new SymbolLineNameParser();
            return this;
        }

        public override bool acceptableCharacter(Char nextCharacter, int index, String fullString)
        {
            return true;
        }

        public override String format(String parsed)
        {
            return parsed;
        }
    }

    /// <summary>
    /// Collects VHDL_GENERIC_NAME up to '=' and gives back the name without its prefix.
    /// </summary>
    internal class SymbolLineNameParser : ParserState
    {
        public override ParserState changeState(Char nextCharacter, int index, String fullString)
        {
            if (nextCharacter == '=')
                return new SymbolLineTypeParser();
            return this;
        }

        public override bool acceptableCharacter(Char nextCharacter, int index, String fullString)
        {
            return nextCharacter != '\r' && nextCharacter != '\n';
        }

        public override String format(String parsed)
        {
            return parsed.Substring(SymbolLinePreludeParser.GENERIC_PREFIX.Length);
        }
    }

    /// <summary>
    /// Base of the two sections that may run to the line's end; a line without a line break
    /// keeps its last character too.
    /// </summary>
    internal abstract class SymbolLineEndParser : ParserState
    {
        private String lastCharacter = "";

        protected ParserState EndOrStay(Char nextCharacter, int index, String fullString)
        {
            if (nextCharacter == '\r' || nextCharacter == '\n')
                return null;
            if (index == fullString.Length - 1)
            {
                lastCharacter = nextCharacter.ToString();
                return null;
            }
            return this;
        }

        public override bool acceptableCharacter(Char nextCharacter, int index, String fullString)
        {
            return true;
        }

        protected String Collected(String parsed, int prefixLength)
        {
            return (parsed + lastCharacter).Substring(prefixLength);
        }
    }

    /// <summary>
    /// Collects "=TYPE" up to ":=" or the line's end and gives back the type.
    /// </summary>
    internal class SymbolLineTypeParser : SymbolLineEndParser
    {
        public override ParserState changeState(Char nextCharacter, int index, String fullString)
        {
            if (nextCharacter == ':' && index + 1 < fullString.Length && fullString[index + 1] == '=')
                return new SymbolLineValueParser();
            return EndOrStay(nextCharacter, index, fullString);
        }

        public override String format(String parsed)
        {
            return Collected(parsed, 1);
        }
    }

    /// <summary>
    /// Collects ":=VALUE" up to the line's end and gives back the value.
    /// </summary>
    internal class SymbolLineValueParser : SymbolLineEndParser
    {
        public override ParserState changeState(Char nextCharacter, int index, String fullString)
        {
            return EndOrStay(nextCharacter, index, fullString);
        }

        public override String format(String parsed)
        {
            return Collected(parsed, 2);
        }
    }
}
