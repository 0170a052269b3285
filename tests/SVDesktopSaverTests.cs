/*
 * Checks that SVDesktopSaver writes each component into an upper-cased library folder under
 * librariesFolder, with vhdl and sym subfolders and lower-cased file names. A component with no
 * BaseName gets a symbol generated from its size and pins. A component with a BaseName gets its
 * template filled with generic values and file names. The tests also check that a name leaving the
 * library is refused and that the SVWebLib checks name the faulty components. Each test instance
 * uses its own temp folder, deleted only if an import created it.
 */
using DesktopWebUiV2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SVWebImport.Tests
{
    public class SVDesktopSaverTests : IDisposable
    {
        private readonly string Libraries = Path.Combine(Path.GetTempPath(), "svlib-" + Guid.NewGuid().ToString("N"));

        public SVDesktopSaverTests()
        {
            DesktopWebUiV2.Properties.Settings.Default.librariesFolder = Libraries;
        }

        public void Dispose()
        {
            if (Directory.Exists(Libraries))
                Directory.Delete(Libraries, true);
        }

        /// <summary>
        /// Gate has a half-size of 40 by 30 and two pins: a on the west side at Y=10 and y on the
        /// east side at Y=30. It has no BaseName.
        /// </summary>
        private static ComponentVhdl Gate()
        {
            return new ComponentVhdl
            {
                Name = "AND2", Title = "And gate", Prefix = "u", Lib = "UserLib", Cx = 40, Cy = 30,
                Src = "library ieee;\nentity and2 is\n port (a, b : in std_logic;\n y : out std_logic);\nend entity and2;\nArchitecture rtl OF and2 is\nbegin\n y <= a and b; -- gate\nend architecture;\n",
                Pins = new List<Pin>
                {
                    new Pin { Name = "a", Mode = PinMode.In, SubType = "std_logic", Orientation = PinOrientation.West, Y = 10 },
                    new Pin { Name = "y", Mode = PinMode.Out, SubType = "std_logic", Orientation = PinOrientation.East, Y = 30 }
                }
            };
        }

        [Fact]
        public void VhdlComponentWithoutTemplateGetsModelAndGeneratedSymbol()
        {
            new SVDesktopSaver().ImportComponent(Gate());

            // Lib UserLib becomes the USERLIB folder and Name AND2 becomes and2, while the source
            // is kept unchanged.
            Assert.Equal(Gate().Src, Read("\\USERLIB\\vhdl\\and2.vhd"));
            string symbol = Read("\\USERLIB\\sym\\and2.1");
            // The outline runs from -Cx,-Cy to Cx,Cy. A pin's y is Cy minus Pin.Y, so a at Y=10
            // lands at 20 and y at Y=30 lands at 0. West pins run from -40 to -20 and east pins
            // from 40 to 20.
            Assert.Contains("D -40 -30 40 30\n", symbol);
            // B appears only in the port list of Src, not in Pins.
            Assert.Contains("Pin Order=A B Y\n", symbol);
            Assert.Contains("P 1 -40 20 -20 20 0 2 0\n", symbol);
            Assert.Contains("P 2 40 0 20 0 0 3 0\n", symbol);
            Assert.Contains("b -20 -30 20 30\n", symbol);
            // The architecture rtl and entity and2 from Src appear upper-cased in the model name.
            Assert.Contains("VHDL Model=WORK.AND2(RTL)", symbol);
        }

        private string Read(string path)
        {
            return File.ReadAllText(Libraries + path);
        }

        [Fact]
        public void DatasheetTemplatesTakeTheModelValuesAndFileNames()
        {
            var saver = new SVDesktopSaver();
            // BaseName selects a template. Each generic in Src becomes an upper-cased line ending
            // in \r\n: "resistance : real := 10.0e3" gives VHDL_GENERIC_RESISTANCE=REAL:=10.0E3.
            saver.ImportComponent(new ComponentVhdl { Name = "R_10K", Lib = "SVWebLib", BaseName = "dmb_resistor", Src = "entity r_10k is\n generic (resistance : real := 10.0e3; tolerance : real := 0.01);\n" });
            string symbol = Read("\\SVWEBLIB\\sym\\r_10k.1");
            Assert.Contains("VHDL_GENERIC_RESISTANCE=REAL:=10.0E3\r\n", symbol);
            Assert.Contains("VHDL_GENERIC_TOLERANCE=REAL:=0.01\r\n", symbol);
            Assert.Contains("VHDLFILE=r_10k.vhd\r\n", symbol);
            Assert.Contains("VHDL=r_10k(DEFAULT)\r\n", symbol);
            Assert.Contains("entity r_10k", Read("\\SVWEBLIB\\vhdl\\r_10k.vhd"));

            // With ModelType 1 the source is saved unchanged as a .mod file in sym, and the symbol
            // names it in SPICEFILE.
            saver.ImportComponent(new ComponentVhdl { Name = "D1N4148", Lib = "PartnerLib", BaseName = "D", ModelType = 1, Src = ".model D1N4148 D(IS=2.52n)\n" });
            Assert.Equal(".model D1N4148 D(IS=2.52n)\n", Read("\\PARTNERLIB\\sym\\d1n4148.mod"));
            Assert.Contains("SPICEFILE=d1n4148.mod\r\n", Read("\\PARTNERLIB\\sym\\d1n4148.1"));
        }

        [Fact]
        public void FileNameLeavingTheLibraryIsRefused()
        {
            var component = Gate();
            component.Name = "..\\..\\escape";
            var error = Assert.Throws<Exception>(() => new SVDesktopSaver().ImportComponent(component));
            Assert.StartsWith("Invalid component file name", error.Message);
            // The refused name must not leave a file beside the library folders either.
            Assert.False(File.Exists(Libraries + "\\escape.vhd"));
        }

        [Fact]
        public void SVWebLibChecksNameTheFaultyComponents()
        {
            var saver = new SVDesktopSaver();
            var gate = Gate();
            gate.Lib = "SVWebLib";
            gate.Name = "and2";
            var missing = new ComponentVhdl { Name = "nothere", Lib = "SVWebLib" };
            // Only and2's files are written by hand, so nothere has neither a VHDL file nor a
            // symbol.
            Directory.CreateDirectory(Libraries + "\\SVWEBLIB\\vhdl");
            Directory.CreateDirectory(Libraries + "\\SVWEBLIB\\sym");
            File.WriteAllText(Libraries + "\\SVWEBLIB\\vhdl\\and2.vhd", gate.Src);
            string symbol = "V 53\nD -40 -30 40 30\nU 0 0 10 0 3 0 REFDES=U?\nU 0 0 10 0 3 0 PINORDER=A\n+ Y\n"
                + "P 1 -40 20 -20 20 0 2 0\nA 0 0 10 0 3 0 PINTYPE=IN\nA 0 0 10 0 3 0 VHDL_TYPE=std_logic\nL 0 0 0 0 3 0 0 0 A\n"
                + "P 2 40 0 20 0 0 3 0\nA 0 0 10 0 3 0 PINTYPE=OUT\nA 0 0 10 0 3 0 VHDL_TYPE=std_logic\nL 0 0 0 0 3 0 0 0 Y\n";
            File.WriteAllText(Libraries + "\\SVWEBLIB\\sym\\and2.1", symbol + "E\n");

            var error = Assert.Throws<Exception>(() => saver.VerifySVWebLibFilesExist(new List<ComponentVhdl> { gate, missing }));
            // Missing VHDL files and missing symbols are listed in separate sections, each naming
            // the component.
            Assert.Equal("The following VHDL files are missing from SVWEBLIB:\n  - nothere\nThe following symbol files are missing from SVWEBLIB:\n  - nothere\n", error.Message);

            // The first check runs on the symbol ending in E, and the second on the same symbol
            // without it.
            saver.VerifyPins(new List<ComponentVhdl> { gate });
            // The last pin's lines may end the file.
            File.WriteAllText(Libraries + "\\SVWEBLIB\\sym\\and2.1", symbol);
            saver.VerifyPins(new List<ComponentVhdl> { gate });
            // PINTYPE=INOUT_QUANTITY is read as an Inout pin.
            var quantity = new SymbolDataReader("P 1 -40 20 -20 20 0 2 0\nA 0 0 10 0 3 0 PINTYPE=INOUT_QUANTITY\nL 0 0 0 0 3 0 0 0 V\nE\n").GetPins("q");
            Assert.Equal(PinMode.Inout, quantity[0].Mode);
            // At Y=20, y should sit at 30-20=10, but the symbol has it at 0. The report names the
            // component and the pin.
            gate.Pins[1].Y = 20;
            error = Assert.Throws<Exception>(() => saver.VerifyPins(new List<ComponentVhdl> { gate }));
            Assert.Equal("The following symbol files have incorrect pin locations:\n  - and2: y\n", error.Message);

            Directory.CreateDirectory(Libraries + "\\SVWEBLIB\\sym_Orig");
            Directory.CreateDirectory(Libraries + "\\SVWEBLIB\\sym_GoodUValues");
            File.WriteAllText(Libraries + "\\SVWEBLIB\\sym_Orig\\and2.1", "V 53\nU 0 0 10 0 3 0 REFDES=OLD?\nP 1 0 0 0 0 0 0 0\nU 0 0 10 0 3 0 OLD=1\nE\n");
            File.WriteAllText(Libraries + "\\SVWEBLIB\\sym_GoodUValues\\and2.1", "V 53\nU 0 0 10 0 3 0 REFDES=U?\nD 0 0 1 1\nU 0 0 10 0 3 0 GOOD=2\n");
            // The result keeps the lines of sym_Orig that are not U lines. In place of its U lines
            // it puts the U lines of sym_GoodUValues at the first U position, and leaves out that
            // file's D line. A blank line follows E.
            saver.MergeUValues(new List<KeyValuePair<string, ComponentVhdl>> { new KeyValuePair<string, ComponentVhdl>("Gates", gate) });
            Assert.Equal("V 53\nU 0 0 10 0 3 0 REFDES=U?\nU 0 0 10 0 3 0 GOOD=2\nP 1 0 0 0 0 0 0 0\nE\n\n", Read("\\SVWEBLIB\\sym\\and2.1"));
        }
    }
}
