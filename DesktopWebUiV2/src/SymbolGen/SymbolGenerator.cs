/*
 * Builds the text of a schematic symbol for a component. The output is a header with a random
 * 12-digit key and a timestamp, the body extents, and attribute lines for designator, pin order,
 * properties and either SPICE or VHDL model settings. One block follows per pin, then a bounding
 * box and a title. The constructor strips VHDL comments and flattens the source onto one line, so
 * the port list and architecture name can be found with regular expressions. GetPinDefinition
 * records in PinSides which sides carry pins, and Generate reads that afterwards to shrink the
 * box, so the pin loop must run before the box is computed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

namespace DesktopWebUiV2.SymbolGen
{
    public class SymbolGenerator
    {
        private ComponentVhdl Component;
        private string Src;
        private string[] Ports;
        private Dictionary<PinOrientation, bool> PinSides;
        private int PinLength;

        private const string GENERIC_POSITION = " 0 0 10 0 3 0 ";
        private const string BIT_REGEXP = @"STD_LOGIC_VECTOR\s*\((\d+)\D+(\d+)\)";

        public SymbolGenerator(ComponentVhdl component)
        {
            this.Component = component;
            this.Src = this.Component.Src;
            // Removing "--" comments before joining lines keeps a comment from swallowing the code
            // after it once newlines become spaces, and the single-line form lets the later ".*"
            // patterns span the whole entity.
            this.Src = Regex.Replace(this.Src, "--.*\\n", "\n").Replace('\n', ' ');
            this.Ports = GetPorts();
            this.PinSides = new Dictionary<PinOrientation, bool> { };
            // Pins are 20 units long only when both half-sizes are at least 30. A 40 by 20 body
            // gets 10.
            this.PinLength = this.Component.Cx >= 30 && this.Component.Cy >= 30 ? 20 : 10;
        }

        public string Generate()
        {
            bool IsSpice = this.Component.ModelType == (int)ModelType.Spice;
            string Symbol = "V 53\n" + "K ";

            // The first digit comes from 1 to 3 and each of the next 11 from 0 to 8, because Next
            // excludes its upper bound. This gives a 12-digit key that never starts with 0.
            Random rand = new Random(Guid.NewGuid().GetHashCode());
            Symbol += rand.Next(1, 4);
            for (int j=0; j<11; j++)
            {
                Symbol += rand.Next(0, 9);
            }

            Symbol += " " + this.Component.Name.ToLower() + ".1\n" + "F Case\n";
            Symbol += ("|R " + DateTime.UtcNow.ToString("HH:mm_M-d-yy"));
            Symbol += ("\n" + "Y 1" + "\n");
            // Cx and Cy are half-widths: the body spans -Cx..Cx and -Cy..Cy around the origin.
            Symbol += ("D -" + this.Component.Cx +
                " -" + this.Component.Cy +
                " " + this.Component.Cx +
                " " + this.Component.Cy + "\n");
            Symbol += ("Z 10" + "\n" +
                "i " + this.Component.Pins.Count + "\n");
            Symbol += ("U" + GENERIC_POSITION + "REFDES=" + this.Component.Prefix.ToUpper() + "?" + "\n");

            // Pin order is written only for more than one pin; GetPinOrder itself yields null when
            // no port list was parsed, and appending null adds nothing.
            if (this.Component.Pins != null && this.Component.Pins.Count > 1)
            {
                Symbol += (this.GetPinOrder());
            }

            foreach(Property p in this.Component.Properties)
            {
                Symbol += ("U" + GENERIC_POSITION + p.Name.ToUpper() + "=" + p.Typical.ToUpper() + "\n");
            }



            if (IsSpice)
            {
                Symbol += ("U" + GENERIC_POSITION + "Simulation Model=SPICE" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "ELDO_PARAMS=" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "MODEL=" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "PINOFF=" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "PREFIX=" + this.Component.Prefix.ToUpper() + "\n");
                Symbol += ("U" + GENERIC_POSITION + "SPICEFILE=" + this.Component.Name.ToUpper() + ".MOD" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "ORDER=MODEL$ ELDO_PARAMS$" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "FORWARD_PCB=0" + "\n");

            }
            else
            {
                Symbol += ("U" + GENERIC_POSITION + "Simulation Model=VHDL" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "VHDL Model=WORK." + this.Component.Name.ToUpper() + "(" + this.GetArchitecture() + ")" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "VHDL File=" + this.Component.Name.ToUpper() + ".VHD" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "Primitive=YES" + "\n");
                Symbol += ("U" + GENERIC_POSITION + "FORWARD_PCB=1" + "\n");
            }

            // Pin indices start at 1 and follow the order of Component.Pins.
            int pinIndex = 1;
            foreach (Pin pin in this.Component.Pins)
            {
                Symbol += GetPinDefinition(pin, pinIndex++);
                Symbol += GetPinTypes(pin);
                Symbol += GetPinLabel(pin);
            }

            BoundingBox symbolBoundingBox = new BoundingBox();

            // A side with pins is pulled in by PinLength, because pins are drawn inward from the
            // body edge. With Cx=40, Cy=30, PinLength 20 and pins on West and North, the box is
            // -20 -30 40 10.
            symbolBoundingBox.leftBound = -1 * (this.PinSides.ContainsKey(PinOrientation.West) ? this.Component.Cx - this.PinLength : this.Component.Cx);
            symbolBoundingBox.lowerBound = -1 * (this.PinSides.ContainsKey(PinOrientation.South) ? this.Component.Cy - this.PinLength : this.Component.Cy);
            symbolBoundingBox.rightBound = (this.PinSides.ContainsKey(PinOrientation.East) ? this.Component.Cx - this.PinLength : this.Component.Cx);
            symbolBoundingBox.upperBound = (this.PinSides.ContainsKey(PinOrientation.North) ? this.Component.Cy - this.PinLength : this.Component.Cy);

            Symbol += ("b " + symbolBoundingBox.leftBound + " " + symbolBoundingBox.lowerBound + " " + symbolBoundingBox.rightBound + " " + symbolBoundingBox.upperBound + "\n");
            // The title is placed at the box's left edge, 10 units below its upper bound.
            Symbol += ("T " + symbolBoundingBox.leftBound + " " + (symbolBoundingBox.upperBound-10) + " 6 0 3 " + this.Component.Title + "\n");
            Symbol += ("E" + "\n");

            return Symbol;
        }

        private string[] GetPorts()
        {
            // The name is inserted into the pattern as is, and the greedy groups capture up to the
            // last ");" before "end entity". For "port (a, b : in std_logic; y : out
            // std_logic_vector(3 downto 0));" the group is everything between the outer
            // parentheses.
            Regex pattern = new Regex(@"entity\s*" + this.Component.Name + @"\s*is.*port\s*\((.*)\);.*end\s*entity\s*" + this.Component.Name, RegexOptions.IgnoreCase);

            Match match = pattern.Match(this.Src);
            if(!match.Success)
            {
                return null;
            }
            string portMatch = match.Groups[1].ToString();
            
            // Splitting the example on ';' gives "a, b : in std_logic" and "y : out
            // std_logic_vector(3 downto 0)".
            string[] ports = portMatch.Split(';');
            for(var j=0; j<ports.Length; j++)
            {
                ports[j] = ports[j].Trim();
            }
            return ports;
        }

        private string GetPinOrder()
        {
            if (this.Ports == null)
            {
                return null;
            }

            string PinOrderLine = "";
            
            foreach (var port in this.Ports)
            {
                List<string> portPins = ParsePins(port);
                foreach (var pin in portPins)
                {
                    PinOrderLine += (pin + " ");
                }
            }

            // For the example ports this yields "Pin Order=A B Y[3:0]".
            return ("U" + GENERIC_POSITION + "Pin Order=" + PinOrderLine.ToUpper().Trim() + "\n");
        }

        private List<string> ParsePins(string port)
        {
            // Text before the first ':' holds the names; the type after it supplies any bit range.
            // " out std_logic_vector(3 downto 0)" gives "[3:0]", so "y" becomes "y[3:0]". A blank
            // segment has no names and never reads the type part.
            string[] declarationParts = port.Split(':');
            string pinNames = declarationParts[0].Replace(',', ' ');
            string[] allPins = pinNames.Split(' ');
            List<string> validPins = new List<string> { };

            foreach(var pinName in allPins)
            {
                if (!string.IsNullOrWhiteSpace(pinName))
                {
                    validPins.Add(pinName + this.GetBitRange(declarationParts[1]));
                }
            }
            
            // A leading object class, as in "terminal p, n : electrical", is not a pin name.
            if(validPins.Count > 1 && Regex.IsMatch(validPins[0], @"^(signal|terminal|quantity)\b", RegexOptions.IgnoreCase))
            {
                validPins.RemoveAt(0);
            }
            return validPins;
        }

        private string GetPinDefinition(Pin pin, int pinIndex)
        {
            Point endPoint = new Point();
            Point startPoint = new Point();
            int orientation = (int)pin.Orientation;

            switch (pin.Orientation)
            {
                case PinOrientation.North:
                    // Pin X is measured from the body's left edge and pin Y from its top, so both
                    // are shifted into the centred frame; each start point lies on the edge and
                    // each end point lies PinLength inward.
                    startPoint.X = pin.X - this.Component.Cx;
                    startPoint.Y = this.Component.Cy;
                    endPoint.X = startPoint.X;
                    endPoint.Y = startPoint.Y - this.PinLength;
                    this.PinSides[PinOrientation.North] = true;
                    break;

                case PinOrientation.South:
                    startPoint.X = pin.X - this.Component.Cx;
                    startPoint.Y = -1 * this.Component.Cy;
                    endPoint.X = startPoint.X;
                    endPoint.Y = startPoint.Y + this.PinLength;
                    this.PinSides[PinOrientation.South] = true;
                    break;

                // East and West write fixed orientation codes 3 and 2, while North and South write
                // the enum's own value. A West pin at Y=10 with Cx=40, Cy=30 and PinLength 20
                // gives "P n -40 20 -20 20 0 2 0".
                case PinOrientation.East:
                    startPoint.X = this.Component.Cx;
                    startPoint.Y = this.Component.Cy - pin.Y;
                    endPoint.X = startPoint.X - this.PinLength;
                    endPoint.Y = startPoint.Y;
                    orientation = 3;
                    this.PinSides[PinOrientation.East] = true;
                    break;

                case PinOrientation.West:
                    startPoint.X = -1 * this.Component.Cx;
                    startPoint.Y = this.Component.Cy - pin.Y;
                    endPoint.X = startPoint.X + this.PinLength;
                    endPoint.Y = startPoint.Y;
                    orientation = 2;
                    this.PinSides[PinOrientation.West] = true;
                    break;
            }

            return (
                "P " + pinIndex + 
                " " + startPoint.X + 
                " " + startPoint.Y + 
                " " + endPoint.X + 
                " " + endPoint.Y + 
                " 0 " + orientation + " 0\n"
                );
        }

        private string GetPinTypes(Pin pin)
        {
            string ModeString = "";
            string DirectionString = "";

            switch (pin.Mode)
            {
                case PinMode.In:
                    ModeString = "IN";
                    DirectionString = ModeString + "_";
                    break;

                case PinMode.Out:
                    ModeString = "OUT";
                    DirectionString = ModeString + "_";
                    break;

                case PinMode.Inout:
                    ModeString = "INOUT";
                    DirectionString = ModeString + "_";
                    break;
            }

            // The type overrides the mode: Terminal replaces the mode word, and Quantity writes
            // ANALOG and extends the direction, so an In quantity gives PINTYPE=ANALOG and
            // VHDL_PORT=IN_QUANTITY. A pin with another mode and the Quantity type gets
            // VHDL_PORT=QUANTITY.
            switch(pin.Type)
            {
                case PinType.Terminal:
                    ModeString = "TERMINAL";
                    break;

                case PinType.Quantity:
                    DirectionString += "QUANTITY";
                    ModeString = "ANALOG";
                    break;
            }

            // The subtype is uppercased first, because BIT_REGEXP is matched case-sensitively
            // against upper-case text. Any vector is reduced to its bare type here, and its range
            // goes into the pin label instead.
            string SubType = pin.SubType.ToUpper();

            MatchCollection matches = Regex.Matches(SubType, BIT_REGEXP);

            if(matches.Count > 0)
            {
                SubType = "STD_LOGIC_VECTOR";
            }

            string Line = (
                "A" + GENERIC_POSITION + "PINTYPE=" + ModeString + "\n"
                + "A" + GENERIC_POSITION + "VHDL Type=" + SubType + "\n"
                );

            if(pin.Type == PinType.Quantity)
            {
                Line += ("A" + GENERIC_POSITION + "VHDL_PORT=" + DirectionString + "\n");
            }

            return Line;
            
        }

        private string GetPinLabel(Pin pin)
        {
            string PinName = pin.Name.ToUpper();
            // When there is no single range, GetBitRange returns null and the name is left
            // unchanged.
            PinName += this.GetBitRange(pin.SubType);
                
            return "L 0 0 0 0 3 0 0 0 " + PinName + "\n";
        }

        private string GetBitRange(string input)
        {
            // A range is returned only when exactly one vector declaration matches; none or
            // several give null. "\D+" consumes the " DOWNTO " or " TO " between the bounds.
            MatchCollection matches = Regex.Matches(input.ToUpper(), BIT_REGEXP);

            if (matches.Count == 1)
            {
                if (matches[0].Groups.Count == 3)
                {
                    return ("[" + matches[0].Groups[1] + ":" + matches[0].Groups[2] + "]");
                }
            }
            
            return null;
        }

        /// <summary>
        /// Keywords match in any case, as VHDL allows; without an architecture the name falls
        /// back to DEFAULT.
        /// </summary>
        private string GetArchitecture()
        {
            // The first match wins, and the pattern needs exactly one space on each side of the
            // name, so extra spaces between the words also lead to DEFAULT.
            Regex pattern = new Regex(@"architecture (\S+) of", RegexOptions.IgnoreCase);
            Match match = pattern.Match(this.Src);

            if(match.Success)
            {
                return match.Groups[1].ToString().Trim().ToUpper();
            }

            return "DEFAULT";
        }
    }
}
