/*
 * Splits a string into sections with a state machine. Each ParserState decides which characters it
 * accepts, which state follows and how its collected text is formatted. Repeated parseSection
 * calls resume at the saved index, so each call returns one formatted section.
 */
using System;
using System.Linq;
using System.Text;

namespace DesktopWebUiV2
{
    internal abstract class ParserState
    {
        public abstract ParserState changeState(Char nextCharacter, int index, String fullString);
        public abstract bool acceptableCharacter(Char nextCharacter, int index, String fullString);
        public abstract String format(String parsed);
    }

    class LinearParser
    {
        ParserState state;
        String toParse;
        StringBuilder collected = new StringBuilder();
        int i = 0;

        public LinearParser(ParserState beginningState, String toParse)
        {
            this.state = beginningState;
            this.toParse = toParse;
        }

        public String parseSection()
        {
            while(state != null)
            {
                if (state.acceptableCharacter(toParse[i], i, toParse))
                {
                    ParserState previousState = state;
                    state = state.changeState(toParse[i], i, toParse);

                    // The character that causes the change is neither appended nor consumed, so
                    // the next call hands it first to the new state.
                    if (state == null || previousState != state)
                    {
                        String formatted = previousState.format(collected.ToString());
                        collected = new StringBuilder();
                        return formatted;
                    }
                        
                }
                else
                {
                    // Any character the current state rejects stops parsing with an exception.
                    throw new Exception("Invalid character: " + toParse[i] + " found.");
                }
                
                collected.Append(toParse[i]);
                i++;
            }

            // Reached only once the state is already null, so calls after the last section return
            // null.
            return null;
        }
    }
}
