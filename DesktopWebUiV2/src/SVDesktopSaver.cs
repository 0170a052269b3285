/*
 * Copies component models and their schematic symbols into library folders on disk, and checks
 * symbol files in the SVWEBLIB library against component data. ImportComponent writes the model
 * source and then a symbol, built either by filling a datasheet or SPICE template from the
 * application resources or by SymbolGenerator. MergeUValues rebuilds SVWEBLIB symbols by splicing
 * the U lines of one stored set into another. The two Verify methods collect every failing
 * component first and then raise one exception listing them all, through GetErrorMessage and
 * ThrowOnError. Every file path goes through GetPathInFolder, which refuses names that resolve
 * outside their folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using DesktopWebUiV2.SymbolGen;

namespace DesktopWebUiV2
{
    public class SVDesktopSaver
    {
        /// <summary>
        /// Supplies the library, VHDL and symbol folder paths for every method here.
        /// </summary>
        private SVDesktopFileInterface DxFileIO = new SVDesktopFileInterface();

        /// <summary>
        /// Maps a component's BaseName to the resource name of its symbol template: datasheet
        /// templates for the dmb_ names and SPICE templates for device letters such as D or NMOS. A
        /// BaseName absent from this table means ImportComponent generates the symbol instead.
        /// </summary>
        private Dictionary<string, string> TemplateFileNames = new Dictionary<string, string> {
            { "dmb_bjt_npn",            "bjt_npn_datasheet" },
            { "dmb_bjt_pnp",            "bjt_pnp_datasheet" },
            { "dmb_capacitor",          "capacitor_datasheet" },
            { "dmb_capacitor_electrolytic",          "capacitor_electrolytic_datasheet" },
            { "dmb_diode",              "diode_datasheet" },
            { "dmb_fuse",               "fuse_datasheet" },
            { "dmb_inductor",           "inductor_datasheet" },
            { "dmb_lamp_incandescent",  "lamp_incandescent_datasheet" },
            { "dmb_linear_regulator",   "linear_regulator_datasheet" },
            { "dmb_mosfet_n",           "mosfet_n_datasheet" },
            { "dmb_mosfet_p",           "mosfet_p_datasheet" },
            { "dmb_opamp_5pin",         "opamp_5pin_datasheet" },
            { "dmb_optocoupler",        "optocoupler_datasheet" },
            { "dmb_resistor",           "resistor_datasheet" },
            { "dmb_zener_diode",        "zener_diode_datasheet" },
            { "D",                      "spice_diode" },
            { "NMOS",                   "spice_mosfet_n" },
            { "PMOS",                   "spice_mosfet_p" },
            { "NPN",                    "spice_bjt_npn" },
            { "PNP",                    "spice_bjt_pnp" },
            { "NJF",                    "spice_jfet_n" },
            { "PJF",                    "spice_jfet_p" }
        };

        /// <summary>
        /// Fills a VHDL symbol template with generic values taken from the model source. For each
        /// VHDL_GENERIC_ variable in the template, the regex looks in the model for the variable
        /// name, a colon, an optional type word, ':=' and at least one whitespace, and takes the
        /// run of digits, letters, dots and signs that follows. For example 'RS : real := 1.5e-3;'
        /// gives '1.5E-3'. Variables not found in the model keep the template's value. Finally the
        /// VHDLFILE and VHDL lines are pointed at the written model.
        /// </summary>
        private string VhdlTemplateToModel(string model, string componentName, string fileName, string template)
        {
            var symbolVHDLVariableReader = new SymbolVHDLVariableReader(template);
            List<SymbolVHDLLine> variables = symbolVHDLVariableReader.GetVariables();
            foreach (var variable in variables)
            {
                var matches = Regex.Matches(model, @"(?<=" + variable.VHDLVariableName + @"\s*:\s*\w*\s*:=\s+)[\d\we.+-]+", RegexOptions.IgnoreCase);
                if(matches.Count == 0) continue;
                // DEVICE_TEMP takes the second match when the model assigns it more than once.
                string val = variable.VHDLVariableName == "DEVICE_TEMP" && matches.Count > 1 ? matches[1].Value : matches[0].Value;
                // Values are upper-cased before being written, and SetVariable also drops any '+'
                // sign.
                variable.VHDLVariableValue = val.ToUpper();
                symbolVHDLVariableReader.SetVariable(variable.VHDLVariableName, variable.VHDLVariableValue);
            }

            symbolVHDLVariableReader.SetFile(componentName, fileName);
            return symbolVHDLVariableReader.SymbolContents;
        }

        /// <summary>
        /// Fills a SPICE symbol template; only its SPICEFILE line is changed, to the name of the
        /// written .mod file.
        /// </summary>
        private string SpiceTemplateToModel(string model, string fileName, string template)
        {
            var symbolSpiceVariableReader = new SymbolSpiceVariableReader(template);
            symbolSpiceVariableReader.SetFile(fileName);
            return symbolSpiceVariableReader.SymbolContents;
        }

        /// <summary>
        /// Writes one component's model and symbol into the folders of its library, creating those
        /// folders when absent. The name is lower-cased for file names and the library upper-cased
        /// for the USERLIB check and folder lookup. In USERLIB both files are always overwritten;
        /// in other libraries an existing model or symbol is kept. The symbol file takes the '.1'
        /// suffix.
        /// </summary>
        public void ImportComponent(ComponentVhdl component)
        {
            string compName = component.Name.ToLower();
            string compSrc = component.Src;
            string compLib = component.Lib.ToUpper();
            string dsTemplateFileName = component.BaseName;

            string compTemplate = null;
            if (!string.IsNullOrWhiteSpace(dsTemplateFileName))
            {
                // The resource is read as bytes and decoded with the system default encoding; a
                // BaseName that is blank or not in the table leaves compTemplate null.
                if (TemplateFileNames.ContainsKey(dsTemplateFileName))
                    compTemplate = Encoding.Default.GetString((byte[])Properties.Resources.ResourceManager.GetObject(TemplateFileNames[dsTemplateFileName]));
            }

            string vhdlPath = DxFileIO.GetVhdlPath(compLib);
            var symbolFilePath = DxFileIO.GetSymbolPath(compLib);

            // A folder creation failure is rethrown as a plain exception naming the folder,
            // without the original error.
            if (!Directory.Exists(vhdlPath))
                try
                {
                    Directory.CreateDirectory(vhdlPath);
                }
                catch (Exception e)
                {
                    throw new Exception("Could not create the directory " + vhdlPath);
                }

            if (!Directory.Exists(symbolFilePath))
                try
                {
                    Directory.CreateDirectory(symbolFilePath);
                }
                catch (Exception e)
                {
                    throw new Exception("Could not create the directory " + symbolFilePath);
                }

            // A SPICE model is stored beside the symbols as .mod; every other type
            // goes to the VHDL folder as .vhd.
            var compFile = component.ModelType == (int)ModelType.Spice ? GetPathInFolder(symbolFilePath, compName + ".mod") : GetPathInFolder(vhdlPath, compName + ".vhd");
            var compSymbol = GetPathInFolder(symbolFilePath, compName + ".1");
            // The symbol does not depend on this write: template filling reads the model text from
            // compSrc, not from the file.
            if (compLib == "USERLIB" || !File.Exists(compFile))
                File.WriteAllText(compFile, compSrc);
            if (compLib == "USERLIB" || !File.Exists(compSymbol))
            {
                string newSymbol = null;
                // With no template the symbol is generated from the component's own data;
                // otherwise the template is filled from the model source, as SPICE or VHDL
                // according to ModelType.
                if (compTemplate == null)
                {
                    var generator = new SymbolGenerator(component);
                    newSymbol = generator.Generate();
                }
                else newSymbol = component.ModelType == (int)ModelType.Spice ? SpiceTemplateToModel(compSrc, Path.GetFileName(compFile), compTemplate) : VhdlTemplateToModel(compSrc, compName, Path.GetFileName(compFile), compTemplate);
                File.WriteAllText(compSymbol, newSymbol);
            }

        }

        /// <summary>
        /// Rebuilds SVWEBLIB symbol files from two stored copies: the layout comes from the
        /// sym_Orig file and the U attribute lines from the sym_GoodUValues file. Components of
        /// other libraries and datasheet template components are skipped; a missing file in either
        /// folder throws and stops the loop, leaving outputs already written in place.
        /// </summary>
        public void MergeUValues(List<KeyValuePair<string, ComponentVhdl>> comps)
        {
            string symbolFilePath = DxFileIO.GetPath("SVWEBLIB", @"\sym_Orig");
            string svSymbolFilePath = DxFileIO.GetPath("SVWEBLIB", @"\sym_GoodUValues");
            string outputPath = DxFileIO.GetSymbolPath("SVWEBLIB");

            foreach (var pair in comps)
            {
                var comp = pair.Value;

                if (comp.Lib.ToUpper() != "SVWEBLIB" || comp.Categories.Contains(Constants.DATASHEET_MODEL_TEMPLATES)) continue;

                var symbolContents = GetFileContents(symbolFilePath, comp.Name, ".1");
                if (symbolContents == null)
                    throw new Exception("Couldn't find symbol file for " + comp.Name);

                var svSymbolContents = GetFileContents(svSymbolFilePath, comp.Name, ".1");
                if (svSymbolContents == null)
                    throw new Exception("Couldn't find goodUFile for " + comp.Name);

                var symbolLines = symbolContents.Split('\n');
                var svSymbolLines = svSymbolContents.Split('\n');
                var beforeU = "";
                var uLine = "";
                var afterU = "";
                var found = false;

                // Every U line of the original is dropped; non-U lines before the first U line go
                // to beforeU and those after it to afterU. For example lines D, U a, P, U b give
                // beforeU 'D' and afterU 'P'.
                foreach (var s in symbolLines)
                {
                    if (s.Length > 0 && s[0] == 'U')
                        found = true;
                    else if (found)
                        afterU += s + "\n";
                    else
                        beforeU += s + "\n";
                }

                // All U lines of the second file are kept in their order and placed where the
                // original's first U line stood.
                foreach (var s in svSymbolLines)
                {
                    if (s.Length > 0 && s[0] == 'U')
                        uLine += s + "\n";
                }

                var newSymbolContents = beforeU + uLine + afterU;
                File.WriteAllText(GetPathInFolder(outputPath, comp.Name + ".1"), newSymbolContents);
            }
        }

        /// <summary>
        /// Checks that each component has both a .vhd file and a .1 symbol file in SVWEBLIB, and
        /// throws one exception listing every missing name under the matching heading.
        /// </summary>
        public void VerifySVWebLibFilesExist(List<ComponentVhdl> comps)
        {
            string vhdlPath = DxFileIO.GetVhdlPath("SVWEBLIB");
            string symbolFilePath = DxFileIO.GetSymbolPath("SVWEBLIB");
            List<string> missingVhdl = new List<string>(), missingSymbols = new List<string>();

            foreach (var comp in comps)
            {
                var vhdlContents = GetFileContents(vhdlPath, comp.Name, ".vhd");
                if (vhdlContents == null)
                    missingVhdl.Add(comp.Name);

                var symbolContents = GetFileContents(symbolFilePath, comp.Name, ".1");
                if (symbolContents == null)
                    missingSymbols.Add(comp.Name);
            }

            var errMsg = GetErrorMessage(@"The following VHDL files are missing from SVWEBLIB:", missingVhdl);
            errMsg += GetErrorMessage(@"The following symbol files are missing from SVWEBLIB:", missingSymbols);
            ThrowOnError(errMsg);
        }

        /// <summary>
        /// Checks each SVWEBLIB symbol against its component: the pin order must match the pin
        /// labels, pin types must match, and each pin must lie on the bounding box edge given by
        /// its orientation. Failures are collected per component (per pin for locations) and
        /// reported together; a missing symbol file or a component pin absent from the symbol
        /// throws at once.
        /// </summary>
        public void VerifyPins(List<ComponentVhdl> comps)
        {
            string symbolFilePath = DxFileIO.GetSymbolPath("SVWEBLIB");
            List<string> incorrectPinNames = new List<string>(), incorrectPinTypes = new List<string>(), incorrectPinLocations = new List<string>();

            foreach (var comp in comps)
            {
                var symbolContents = GetFileContents(symbolFilePath, comp.Name, ".1");
                if (symbolContents == null)
                    throw new Exception("Missing symbol file for " + comp.Name);

                var reader = new SymbolDataReader(symbolContents);
                // Refdes and description are updated only in the reader's in-memory copy; nothing
                // is written back here.
                reader.SetRefDesAndDescription(comp);

                if (!VerifyPinNames(reader, comp))
                    incorrectPinNames.Add(comp.Name);

                if (!VerifyPinTypes(reader, comp))
                    incorrectPinTypes.Add(comp.Name);

                var bbox = reader.GetBoundingBox(comp.Name);
                var symbolPins = reader.GetPins(comp.Name);
                foreach (var pin in comp.Pins)
                    if (!VerifyPinLocation(reader, comp, pin, bbox, symbolPins))
                        incorrectPinLocations.Add(comp.Name + ": " + pin.Name);
            }

            var errMsg = GetErrorMessage("The following symbol files have inconsistent pin names:", incorrectPinNames);
            errMsg += GetErrorMessage("The following symbol files have inconsistent pin types:", incorrectPinTypes);
            errMsg += GetErrorMessage("The following symbol files have incorrect pin locations:", incorrectPinLocations);
            ThrowOnError(errMsg);
        }


        /// <summary>
        /// Passes components with at most one pin without reading the symbol. Otherwise the
        /// PINORDER attribute, including its '+ ' continuation lines, is split on single spaces and
        /// compared as a sorted list with the names of all L lines. For example PINORDER 'b a'
        /// against labels 'a' and 'b' passes. The comparison is case-sensitive, and a missing
        /// PINORDER or L line counts as a failure rather than an exception.
        /// </summary>
        private bool VerifyPinNames(SymbolDataReader reader, ComponentVhdl comp)
        {
            if (comp.Pins.Count() <= 1)
                return true;

            string pinOrder;
            List<string> pinLocationNames;

            try
            {
                pinOrder = reader.GetPinOrder(comp.Name);
                pinLocationNames = reader.GetPinLocationNames(comp.Name);
            }
            catch (Exception e)
            {
                return false;
            }

            var pinOrderList = pinOrder.Split(' ').ToList();

            pinOrderList.Sort();
            pinLocationNames.Sort();

            if (pinOrderList.Count() != pinLocationNames.Count())
                return false;

            for (int i = 0; i < pinOrderList.Count(); i++)
                if (pinOrderList[i] != pinLocationNames[i])
                    return false;

            return true;
        }

        /// <summary>
        /// Every pin read from the symbol must match a component pin by lower-cased name, with
        /// equal Type and equal lower-cased SubType; component pins the symbol lacks are not
        /// checked here. GetPins has already lower-cased the symbol's names and subtypes.
        /// </summary>
        private bool VerifyPinTypes(SymbolDataReader reader, ComponentVhdl comp)
        {
            var symbolPins = reader.GetPins(comp.Name);

            foreach (var symbolPin in symbolPins)
            {
                var comparePin = comp.Pins.Find(p => p.Name.ToLower() == symbolPin.Name);
                if (comparePin == null || comparePin.Type != symbolPin.Type || comparePin.SubType.ToLower() != symbolPin.SubType)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the symbol pin's endpoint with the position implied by the component pin. North
        /// and South pins sit on the top or bottom edge at leftBound plus pin.X; East and West pins
        /// sit on the right or left edge at upperBound minus pin.Y, so pin.Y counts down from the
        /// top. For example with box D -20 -10 20 10, an East pin with Y 5 must be at X 20, Y 5.
        /// Any other orientation fails.
        /// </summary>
        private bool VerifyPinLocation(SymbolDataReader reader, ComponentVhdl comp, Pin pin, BoundingBox bbox, List<Pin> symbolPins)
        {
            var symbolPin = symbolPins.Find(p => p.Name.ToLower() == pin.Name.ToLower());
            if (symbolPin == null)
                throw new Exception("Cannot find pin " + pin.Name + " in symbol file for " + comp.Name);

            switch (pin.Orientation)
            {
                case PinOrientation.North:
                    if (symbolPin.X != bbox.leftBound + pin.X || symbolPin.Y != bbox.upperBound)
                        return false;
                    break;
                case PinOrientation.South:
                    if (symbolPin.X != bbox.leftBound + pin.X || symbolPin.Y != bbox.lowerBound)
                        return false;
                    break;
                case PinOrientation.East:
                    if (symbolPin.Y != bbox.upperBound - pin.Y || symbolPin.X != bbox.rightBound)
                        return false;
                    break;
                case PinOrientation.West:
                    if (symbolPin.Y != bbox.upperBound - pin.Y || symbolPin.X != bbox.leftBound)
                        return false;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null rather than throwing when the file is absent; callers use that as their
        /// missing-file signal.
        /// </summary>
        private string GetFileContents(string path, string compName, string extension)
        {
            var fullPath = GetPathInFolder(path, compName + extension);
            if (!File.Exists(fullPath))
                return null;
            return File.ReadAllText(fullPath);
        }

        /// <summary>
        /// Joins folder and name with a backslash and resolves both to full paths; if the result
        /// does not start with the folder's full path plus a separator, the name is rejected. For
        /// example '..\x.vhd' resolves into the parent folder and throws. The unresolved joined
        /// path is returned. An empty folder is checked against the root of the current drive.
        /// </summary>
        private static string GetPathInFolder(string folder, string fileName)
        {
            var filePath = folder + @"\" + fileName;
            var fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? @"\" : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(filePath);
            if (!fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
                throw new Exception("Invalid component file name " + fileName);
            return filePath;
        }

        /// <summary>
        /// Returns null for an empty list, which the caller's string concatenation treats as empty
        /// text. Otherwise names are sorted, de-duplicated and listed one per line under the
        /// header.
        /// </summary>
        private string GetErrorMessage(string header, List<string> incorrectCompNames)
        {
            if (incorrectCompNames.Count() == 0)
                return null;

            incorrectCompNames.Sort();
            incorrectCompNames = incorrectCompNames.Distinct().ToList();

            var errMsg = header + "\n";
            foreach (var name in incorrectCompNames)
                errMsg += "  - " + name + "\n";
            return errMsg;
        }

        /// <summary>
        /// Any non-blank message is written to the console and then thrown; a null or blank one
        /// does nothing.
        /// </summary>
        private void ThrowOnError(string errMsg)
        {
            if (!String.IsNullOrWhiteSpace(errMsg))
            {
                Console.Write(errMsg);
                throw new Exception(errMsg);
            }
        }
    }
}
