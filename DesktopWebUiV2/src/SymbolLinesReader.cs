using System;
using System.Linq;

namespace DesktopWebUiV2
{
    public class SymbolLinesReader
    {
        private string _symbolContents;
        /// <summary>
        /// The getter appends a newline to any line lacking one and stores it back, so each read
        /// can change SymbolLines.
        /// </summary>
        public string SymbolContents
        {
            get
            {
                //add new lines if they don't exist
                for (var i = 0; i < SymbolLines.Count(); i++)
                {
                    var str = SymbolLines[i];
                    // The empty piece after a final newline is no line of its own.
                    if (!str.Contains('\n') && !(str.Length == 0 && i == SymbolLines.Count() - 1))
                        SymbolLines[i] += '\n';
                }
                return String.Concat(SymbolLines);
            }
            protected set
            {
                _symbolContents = value;
                // Splitting on LF alone leaves any CR at the end of each line.
                SymbolLines = _symbolContents.Split(new[] { '\n' });
            }
        }

        protected string[] SymbolLines;

        public SymbolLinesReader(string symbolContents)
        {
            SymbolContents = symbolContents;
        }

    }
}
