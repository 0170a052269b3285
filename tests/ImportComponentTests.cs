using DesktopWebUiV2;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SVWebImport.Tests
{
    public class ImportComponentTests : IDisposable
    {
        private readonly string Libraries = Path.Combine(Path.GetTempPath(), "svlib-" + Guid.NewGuid().ToString("N"));

        public ImportComponentTests()
        {
            DesktopWebUiV2.Properties.Settings.Default.librariesFolder = Libraries;
        }

        public void Dispose()
        {
            if (Directory.Exists(Libraries))
                Directory.Delete(Libraries, true);
        }

        private static ComponentVhdl Gate()
        {
            return new ComponentVhdl
            {
                Name = "AND2", Title = "And gate", Prefix = "u", Lib = "UserLib", Cx = 40, Cy = 30,
                Src = "library ieee;\nentity and2 is\n port (a, b : in std_logic;\n y : out std_logic);\nend entity and2;\narchitecture rtl of and2 is\nbegin\n y <= a and b; -- gate\nend architecture;\n",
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

            Assert.Equal(Gate().Src, File.ReadAllText(Libraries + "\\USERLIB\\vhdl\\and2.vhd"));
            string symbol = File.ReadAllText(Libraries + "\\USERLIB\\sym\\and2.1");
            Assert.Contains("D -40 -30 40 30\n", symbol);
            Assert.Contains("P 1 -40 20 -20 20 0 2 0\n", symbol);
            Assert.Contains("P 2 40 0 20 0 0 3 0\n", symbol);
            Assert.Contains("b -20 -30 20 30\n", symbol);
            Assert.Contains("VHDL Model=WORK.AND2(RTL)", symbol);
        }
    }
}
