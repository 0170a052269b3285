/*
 * Reads and edits a symbol file held as text, where the first letter of each line marks its kind:
 * D gives the bounding box, U the component attributes such as REFDES, DESCRIPTION and PINORDER, P
 * a pin's line segment, and the A, L and Q lines after a P line that pin's attributes, label and
 * other data. A line starting with '+ ' continues the previous attribute. Edits change only
 * SymbolContents in memory. Lookups throw with the component name when a required line is missing,
 * except the index helpers, which return -1.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace DesktopWebUiV2
{
    public class SymbolDataReader : SymbolLinesReader
    {
        private const string BOUNDING_BOX_GENERAL_PATTERN = @"^D\s.*$";
        private const string BOUNDING_BOX_PATTERN = @"^D\s([\-0-9]+)\s([\-0-9]+)\s([\-0-9]+)\s([\-0-9]+)\s*$";
        private const string U_PATTERN = @"^U\s.*$";
        private const string REFDES_PATTERN = @"^U.*REFDES=(.*)$";
        private const string DESCRIPTION_PATTERN = @"^U.*DESCRIPTION=(.*)$";
        private const string PIN_ORDER_PATTERN = @"^U.*PINORDER=(.*)$";
        /// <summary>
        /// Groups 2 to 5 hold the segment's two endpoints x1 y1 x2 y2; GetPins reads only those.
        /// </summary>
        private const string PIN_LOCATION_PATTERN = @"^P\s([\-0-9])+\s([\-0-9]+)\s([\-0-9]+)\s([\-0-9]+)\s([\-0-9]+)\s([\-0-9]+)\s([\-0-9]+)\s([\-0-9]+).*$";
        /// <summary>
        /// Captures an A line's attribute name and value around the last '=' on the line.
        /// </summary>
        private const string PIN_TYPE_PATTERN = @"^A\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s(.*)=(.*)$";
        private const string PIN_NAME_PATTERN = @"^L\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s[\-0-9]+\s(.*)$";
        private const string PIN_Q_PATTERN = @"^Q\s(.*)$";
        /// <summary>
        /// Not anchored; GetWrappedLines accepts a match only at the start of the remaining text.
        /// </summary>
        private const string WRAPPED_LINE_PATTERN = @"\+\s(.*)";

        public SymbolDataReader(string symbolContents) : base(symbolContents)
        {
        }

        /// <summary>
        /// Sets the REFDES value to the upper-cased prefix plus '?' (prefix 'r' gives 'R?') and the
        /// DESCRIPTION value to the upper-cased title. An existing value is replaced from just
        /// after '=' to the end of its line; a missing attribute is inserted as a new U line before
        /// the first U line, and a symbol with no U line throws. Trailing whitespace of the whole
        /// contents is trimmed afterwards.
        /// </summary>
        public void SetRefDesAndDescription(ComponentVhdl comp)
        {
            var refDes = comp.Prefix.ToUpper() + "?";
            int index = GetRefDesIndex();
            //insert refdes into symbol file if it doesn't exist
            if (index < 0)
            {
                index = GetIndex(U_PATTERN);
                if (index < 0)
                    throw new Exception("No U lines in symbol file for " + comp.Name);
                SymbolContents = SymbolContents.Substring(0, index) + "U 0 0 10 0 3 0 REFDES=" + refDes + '\n' + SymbolContents.Substring(index);
            }
            else
            {
                // The SymbolContents getter ends each non-empty line with '\n', so a line end is
                // found for the last line too.
                var lineEnd = SymbolContents.IndexOf('\n', index);
                SymbolContents = SymbolContents.Substring(0, index) + refDes + SymbolContents.Substring(lineEnd);
            }

            var des = comp.Title.ToUpper();
            index = GetDescriptionIndex();
            //insert description into symbol file if it doesn't exist
            if (index < 0)
            {
                index = GetIndex(U_PATTERN);
                if (index < 0)
                    throw new Exception("No U lines in symbol file for " + comp.Name);
                SymbolContents = SymbolContents.Substring(0, index) + "U 0 0 10 0 3 0 DESCRIPTION=" + des + '\n' + SymbolContents.Substring(index);
            }
            else
            {
                var lineEnd = SymbolContents.IndexOf('\n', index);
                SymbolContents = SymbolContents.Substring(0, index) + des + SymbolContents.Substring(lineEnd);
            }

            SymbolContents = SymbolContents.TrimEnd();
        }

        /// <summary>
        /// Reads the first D line made of exactly four integers, taken in the order left, lower,
        /// right, upper.
        /// </summary>
        public BoundingBox GetBoundingBox(string compName)
        {
            var regex = new Regex(BOUNDING_BOX_PATTERN, RegexOptions.Multiline);
            var match = regex.Match(SymbolContents);
            if (!match.Success || match.Groups.Count != 5)
                throw new Exception("Couldn't find bounding box in symbol file for " + compName);

            return new BoundingBox
            {
                leftBound = int.Parse(match.Groups[1].ToString()),
                lowerBound = int.Parse(match.Groups[2].ToString()),
                rightBound = int.Parse(match.Groups[3].ToString()),
                upperBound = int.Parse(match.Groups[4].ToString())
            };
        }

        /// <summary>
        /// Replaces the first D line with a box centred on the origin, each half rounded up: width
        /// 15 and height 10 give 'D -8 -5 8 5'.
        /// </summary>
        public void SetBoundingBox(int width, int height, string compName)
        {
            var regex = new Regex(BOUNDING_BOX_GENERAL_PATTERN, RegexOptions.Multiline);
            var match = regex.Match(SymbolContents);
            if (!match.Success )
                throw new Exception("Couldn't find bounding box in symbol file for " + compName);

            var halfWidth = (int)Math.Ceiling((float)width / 2);
            var halfHeight = (int)Math.Ceiling((float)height / 2);
            var lineEnd = SymbolContents.IndexOf('\n', match.Index);
            SymbolContents = SymbolContents.Substring(0, match.Index) + "D -" + halfWidth + " -" + halfHeight + " " + halfWidth + " " + halfHeight + SymbolContents.Substring(lineEnd);
            SymbolContents = SymbolContents.TrimEnd();
        }

        public int GetRefDesIndex()
        {
            return GetIndex(REFDES_PATTERN);
        }

        public int GetDescriptionIndex()
        {
            return GetIndex(DESCRIPTION_PATTERN);
        }

        public string GetPinOrder(string compName)
        {
            return GetRegexMatch(PIN_ORDER_PATTERN, "pin order", compName);
        }

        public List<string> GetPinLocationNames(string compName)
        {
            return GetRegexMatches(PIN_NAME_PATTERN, "pin locations", compName);
        }

        /// <summary>
        /// Builds one Pin per P line, in file order. On a horizontal segment X is the smaller x
        /// when it is negative, otherwise the larger: -30 to -20 gives -30, 20 to 30 gives 30;
        /// vertical segments pick Y the same way. A segment that is neither horizontal nor
        /// vertical, an unknown PINTYPE, or a symbol with no P line throws.
        /// </summary>
        public List<Pin> GetPins(string compName)
        {
            var symbolPinRegex = new Regex(PIN_LOCATION_PATTERN, RegexOptions.Multiline);
            var symbolPins = symbolPinRegex.Matches(SymbolContents);

            if (symbolPins.Count == 0)
                throw new Exception("Couldn't find any pins in symbol file for " + compName);

            var pinTypeRegex = new Regex(PIN_TYPE_PATTERN, RegexOptions.Multiline);
            var pinNameRegex = new Regex(PIN_NAME_PATTERN, RegexOptions.Multiline);
            var pinQRegex = new Regex(PIN_Q_PATTERN, RegexOptions.Multiline);

            List<Pin> pinList = new List<Pin>();
            foreach (Match match in symbolPins)
            {
                // Scanning of the pin's own lines starts on the line after the P line.
                var lineEnd = SymbolContents.IndexOf('\n', match.Index);
                var lines = SymbolContents.Substring(lineEnd + 1);

                Pin newSymbolPin = new Pin();
                var x1 = int.Parse(match.Groups[2].ToString());
                var y1 = int.Parse(match.Groups[3].ToString());
                var x2 = int.Parse(match.Groups[4].ToString());
                var y2 = int.Parse(match.Groups[5].ToString());

                if (y1 == y2)
                {
                    if (x1 < x2)
                        newSymbolPin.X = (x1 < 0) ? x1 : x2;
                    else
                        newSymbolPin.X = (x2 < 0) ? x2 : x1;
                    newSymbolPin.Y = y1;
                }
                else if (x1 == x2)
                {
                    if (y1 < y2)
                        newSymbolPin.Y = (y1 < 0) ? y1 : y2;
                    else
                        newSymbolPin.Y = (y2 < 0) ? y2 : y1;
                    newSymbolPin.X = x1;
                }
                else throw new Exception("Found a non-orthogonal pin in " + compName);

                // Reads lines after the P line until one is not A, L or Q; the end of the
                // contents reads as an empty line.
                while (true)
                {
                    var lineIndex = lines.IndexOf('\n');
                    var line = (lineIndex < 0 ? lines : lines.Substring(0, lineIndex)).Trim();
                    lines = lineIndex < 0 ? "" : lines.Substring(lineIndex + 1);

                    var pinTypeMatch = pinTypeRegex.Match(line);
                    if (pinTypeMatch.Success)
                    {
                        var name = pinTypeMatch.Groups[1].ToString();
                        // VHDL_TYPE gives the subtype and PINTYPE the type and mode; other A
                        // attributes are ignored. IN, OUT and INOUT are signals, TERMINAL has no
                        // mode, and a QUANTITY type with none of IN_, OUT_ or INOUT_ keeps the
                        // Pin's default mode.
                        if (name == "VHDL_TYPE")
                            newSymbolPin.SubType = pinTypeMatch.Groups[2].ToString().Trim().ToLower();
                        else if (name == "PINTYPE")
                        {
                            var pinType = pinTypeMatch.Groups[2].ToString().Trim();
                            if (pinType == "IN")
                            {
                                newSymbolPin.Type = PinType.Signal;
                                newSymbolPin.Mode = PinMode.In;
                            }
                            else if (pinType == "OUT")
                            {
                                newSymbolPin.Type = PinType.Signal;
                                newSymbolPin.Mode = PinMode.Out;
                            }
                            else if (pinType == "INOUT")
                            {
                                newSymbolPin.Type = PinType.Signal;
                                newSymbolPin.Mode = PinMode.Inout;
                            }
                            else if (pinType.Contains("QUANTITY"))
                            {
                                newSymbolPin.Type = PinType.Quantity;
                                // "INOUT_" also contains "OUT_", so it is checked first.
                                if (pinType.Contains("INOUT_"))
                                    newSymbolPin.Mode = PinMode.Inout;
                                else if (pinType.Contains("IN_"))
                                    newSymbolPin.Mode = PinMode.In;
                                else if (pinType.Contains("OUT_"))
                                    newSymbolPin.Mode = PinMode.Out;
                            }
                            else if (pinType == "TERMINAL")
                            {
                                newSymbolPin.Type = PinType.Terminal;
                                newSymbolPin.Mode = PinMode.None;
                            }
                            else throw new Exception("Unknown pinType " + pinType + " in signal file for " + compName);
                        }
                        continue;
                    }

                    var pinNameMatch = pinNameRegex.Match(line);
                    if (pinNameMatch.Success)
                    {
                        newSymbolPin.Name = pinNameMatch.Groups[1].ToString().Trim().ToLower();
                        continue;
                    }

                    var pinQMatch = pinQRegex.Match(line);
                    if (pinQMatch.Success)
                        continue;

                    // The first line that is not A, L or Q ends this pin; a pin without an L line
                    // keeps its default name.
                    pinList.Add(newSymbolPin);
                    break;
                }
            }

            return pinList;
        }

        /// <summary>
        /// Returns the first match's group 1, trimmed, followed by any '+ ' continuation lines
        /// right after it, each joined with a space: 'PINORDER=a b' then '+ c' gives 'a b c'.
        /// </summary>
        private string GetRegexMatch(string pattern, string value, string compName)
        {
            var regex = new Regex(pattern, RegexOptions.Multiline);
            var match = regex.Match(SymbolContents);
            if (!match.Success)
                throw new Exception("Couldn't find " + value + " in symbol file for " + compName);
            var str = match.Groups[1].ToString();
            var lineEnd = SymbolContents.IndexOf('\n', match.Index);
            var remainingLines = SymbolContents.Substring(lineEnd + 1);

            str = str.Trim() + GetWrappedLines(remainingLines);
            return str;
        }

        /// <summary>
        /// Returns null when the first remaining line is not a continuation, which adds nothing
        /// when concatenated.
        /// </summary>
        private string GetWrappedLines(string lines)
        {
            var regex = new Regex(WRAPPED_LINE_PATTERN);
            Match match = null;
            string str = null;

            while (true)
            {
                match = regex.Match(lines);
                if (!match.Success || match.Index > 0)
                    break;
                str += " " + match.Groups[1].ToString().Trim();
                lines = lines.Substring(lines.IndexOf('\n') + 1);
            }

            return str;
        }

        /// <summary>
        /// Returns group 1 of every match, trimmed, in file order; finding none throws.
        /// </summary>
        private List<string> GetRegexMatches(string pattern, string value, string compName)
        {
            var regex = new Regex(pattern, RegexOptions.Multiline);
            var matches = regex.Matches(SymbolContents);
            if (matches.Count == 0)
                throw new Exception("Couldn't find " + value + " in symbol file for " + compName);

            List<string> strs = new List<string>();
            foreach (Match match in matches)
                strs.Add(match.Groups[1].Value.Trim());

            return strs;
        }

        /// <summary>
        /// Returns the start of the pattern's last group, so for REFDES_PATTERN the position just
        /// after 'REFDES=', and for a pattern without groups the start of the whole matched line;
        /// -1 when nothing matches.
        /// </summary>
        private int GetIndex(string pattern)
        {
            var regex = new Regex(pattern, RegexOptions.Multiline);
            var match = regex.Match(SymbolContents);
            if (!match.Success)
                return -1;
            return match.Groups[match.Groups.Count - 1].Index;
        }
    }
}
