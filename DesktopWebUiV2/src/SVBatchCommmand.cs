/*
 * Builds a batch of schematic commands and runs them through a VBScript job in one pass. Each add
 * method appends one entry to commandList in the form code:arg1,arg2,...; and execute passes the
 * whole list to the script, splitting its output on semicolons. Every add call must therefore come
 * before execute. Web orientation and mirror values are turned into desktop orientation codes by
 * rotationMap and getRotation. The adjusting rotate command also derives an offset from the
 * component's center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DesktopWebUiV2
{
    internal class SVBatchCommmand : SVInterface
    {

        private VBScript CommandScript;

        //Constants
        private const string ATTRIBUTE_REPLACE = "0";
        private const string ATTRIBUTE_INVISIBLE = "0";

        /// <summary>
        /// Each code becomes the text before the colon in one command entry.
        /// </summary>
        private const string WIRE_COMPONENTS = "WC";
        private const string WIRE_POINTS = "WP";
        private const string WIRE_POINT_TO_COMPONENT = "WCP";
        private const string WIRE_POINTS_ADJUSTING = "WPA";

        private const string PLACE_COMPONENT = "P";

        private const string ROTATE_COMPONENT = "R";
        private const string ROTATE_COMPONENT_ADJUSTING = "RA";

        private const string VERIFY = "V";

        /// <summary>
        /// Only these four orientations have entries, so any other value makes the lookup in
        /// getRotation throw.
        /// </summary>
        private Dictionary<SVWebComponentOrientation, SVDesktopComponentOrientation> rotationMap = 
            new Dictionary<SVWebComponentOrientation, SVDesktopComponentOrientation>()
        {
            { SVWebComponentOrientation.RIGHT, SVDesktopComponentOrientation.IDENTITY },
            { SVWebComponentOrientation.UP, SVDesktopComponentOrientation.ROTATE_270 },
            { SVWebComponentOrientation.DOWN, SVDesktopComponentOrientation.ROTATE_90 },
            { SVWebComponentOrientation.LEFT, SVDesktopComponentOrientation.ROTATE_180 }
        };

        public SVBatchCommmand()
        {
            // The job file is found in a Resources folder beside the running assembly, so it must
            // ship with the executable.
            this.CommandScript = new VBScript(string.Concat(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "\\Resources\\commandScriptJob.wsf"), ScriptFormat.FILEPATH, "Standalone");
        }
        
        /// <summary>
        /// Accumulates every command added on this instance until execute sends it.
        /// </summary>
        private string commandList = "";

        /// <summary>
        /// For example, makeCommand("R", "U1", "3") yields "R:U1,3;".
        /// </summary>
        private string makeCommand(string command, params string[] arguments)
        {
            return (command + ":" + commaDelimiter(arguments) + ";");
        }

        /// <summary>
        /// Joins items with commas and adds no trailing comma; no items give an empty string.
        /// </summary>
        private string commaDelimiter(params string[] items)
        {
            string rv = "";
            for (int i = 0; i < items.Count(); i++)
            {
                rv += items[i];
                if (items.Count() > 0 && i != (items.Count() - 1))
                {
                    rv += ",";
                }
            }

            return rv;
        }

        public void addPlaceComponentCommand(string fileName, int x, int y, string instName, List<InstanceProperty> instProps, List<Property> compProps)
        {
            string props = "";
            foreach (var instProp in instProps)
            {
                // Instance properties with no component property of the same name are skipped.
                Property compProp = compProps.Find(p => p.Name == instProp.name);

                if (compProp == null)
                {
                    continue;
                }

                // Name "width", type "integer" and value "8" give "0 0
                // VHDL_GENERIC_WIDTH=INTEGER:=8" plus a carriage return, so generics are separated
                // by \r rather than commas.
                props += ("0 0 VHDL_GENERIC_" + instProp.name.ToUpper() + "=" + compProp.Type.ToUpper() + ":=" + instProp.value.ToUpper() + "\r");
            }

            commandList += makeCommand(PLACE_COMPONENT, fileName, x.ToString(), y.ToString(), instName, props);
        }

        public void addWireTwoComponentsCommand(string pin1Name, string pin2Name, string component1InstanceName, string component2InstanceName, string netName, string netType)
        {
            commandList += makeCommand(WIRE_COMPONENTS, pin1Name, pin2Name, component1InstanceName, component2InstanceName, netName, netType);
        }

        public void addWirePointByPointAdjustingCommand(int x1, int y1, int x2, int y2, string pinName1, string pinName2, string componentInstanceName1, string componentInstanceName2, string netLabel, string netType)
        {
            commandList += makeCommand(WIRE_POINTS_ADJUSTING, netLabel, netType, x1.ToString(), y1.ToString(), x2.ToString(), y2.ToString(), pinName1, pinName2, componentInstanceName1, componentInstanceName2);
        }

        /// <summary>
        /// Coordinates are ordered x1 x2 y1 y2 and joined with spaces, so (1,2,3,4) gives "1 3 2 4"
        /// and the segment travels as one argument.
        /// </summary>
        public string wireSegmentToString(int x1, int y1, int x2, int y2)
        {
            return x1 + " " + x2 + " " + y1 + " " + y2;
        }

        public void addWireComponentsPointByPointCommand(int x1, int y1, int x2, int y2, string netLabel, string netType)
        {
            commandList += makeCommand(WIRE_POINTS, netLabel, netType, wireSegmentToString(x1, y1, x2, y2));
        }

        /// <summary>
        /// For a rotation with code r, MX gives ((r+6)%4)+4 and MY gives r+4. With r=1, MX yields 7
        /// and MY yields 5, so both results land at four or above. Mirror values other than NO_M,
        /// MX and MY fall back to IDENTITY.
        /// </summary>
        private SVDesktopComponentOrientation getRotation(SVWebComponentOrientation rotation, SVWebComponentMirror mirror)
        {
            //determine the total roatation
            SVDesktopComponentOrientation total_rotation = rotationMap[rotation];
            if (mirror == SVWebComponentMirror.NO_M)
            {
                return total_rotation;
            }

            SVDesktopComponentOrientation newOrientation = SVDesktopComponentOrientation.IDENTITY;
            if (mirror == SVWebComponentMirror.MX)
            {
                newOrientation = (SVDesktopComponentOrientation)(((int)total_rotation + 6) % 4 + 4);
            }
            else if (mirror == SVWebComponentMirror.MY)
            {
                newOrientation = (SVDesktopComponentOrientation)((int)total_rotation + 4);
            }

            return newOrientation;
        }

        public void addRotateComponentCommand(string instanceName, SVWebComponentOrientation rotation, SVWebComponentMirror mirror)
        {
            SVDesktopComponentOrientation newOrientation = getRotation(rotation, mirror);

            commandList += makeCommand(ROTATE_COMPONENT, instanceName, ((int)newOrientation).ToString());
        }

        public void addRotateComponentAdjustingCommand(string instanceName, SVWebComponentOrientation rotation, SVWebComponentMirror mirror, Point center, BoundingBox boundingBox, double XScale, double YScale)
        {
            SVDesktopComponentOrientation newOrientation = getRotation(rotation, mirror);

            // Orientations that have no case below leave both offsets at zero.
            int offsetX = 0;
            int offsetY = 0;
            switch (newOrientation)
            {
                case SVDesktopComponentOrientation.ROTATE_90:
                    // With center (10, 4) this yields offsetX 14 and offsetY -6; the int casts
                    // truncate toward zero.
                    offsetX = (int)(center.X - -center.Y);
                    offsetY = (int)(center.Y - center.X);
                    break;
                case SVDesktopComponentOrientation.ROTATE_180:
                    offsetX = (int)(center.X - -center.X);
                    offsetY = (int)(center.Y - -center.Y);
                    break;
                case SVDesktopComponentOrientation.ROTATE_270:
                    offsetX = (int)(center.Y - center.X);
                    offsetY = (int)(-center.X - center.Y);
                    break;
                case SVDesktopComponentOrientation.MIRROR_X:
                    offsetX = (int)(center.X * 2);
                    break;
                case SVDesktopComponentOrientation.MIRROR_X90:
                    offsetX = -(int)(center.X - -center.Y);
                    offsetY = -(int)(center.Y - center.X);
                    break;
                case SVDesktopComponentOrientation.MIRROR_X180:
                    offsetY = (int)(center.Y *2);
                    break;
                case SVDesktopComponentOrientation.MIRROR_X270:
                    offsetX = -(int)(center.Y - center.X);
                    offsetY = -(int)(-center.X - center.Y);
                    break;
                case SVDesktopComponentOrientation.IDENTITY:
                    offsetX += (int)center.X;
                    offsetY -= (int)center.Y;
                    break;
            }

            commandList += makeCommand(ROTATE_COMPONENT_ADJUSTING, instanceName, ((int)newOrientation).ToString(), offsetX.ToString(), offsetY.ToString());
        }

        public void addWireBetweenPointAndComponentCommand(int x1, int y1, int x2, int y2, string instanceName, string pinName, string netName, string netType)
        {
            commandList += makeCommand(WIRE_POINT_TO_COMPONENT, x1.ToString(), y1.ToString(), x2.ToString(), y2.ToString(), instanceName, pinName, netName, netType);
        }

        public void addVerifyCommand()
        {
            // Produces "V:;" because the command takes no arguments.
            commandList += makeCommand(VERIFY);
        }

        public List<string> execute()
        {
            VBScriptResult res = CommandScript.run(WSCRIPT_INTERACTIVE, commandList);
            // If the output ends in a semicolon, the last list element is empty.
            return res.stdOut.Split(';').ToList<string>();
        }

    }
}
