/*
 * Runs SVDesktopDesignBuilder on the d-gate revision 2 design and checks the command list that the
 * cscript program, found first on PATH, writes to a record file. Each element of that list is
 * separated by ';'. The constructor points librariesFolder at a fresh temp folder, sets a token,
 * names the record file in CSCRIPT_RECORD and puts stubs/cscript first on PATH. The class fixture
 * serves components that the listed ones lack. Settings are shared, so Dispose resets
 * enforceWirePlacement before deleting the folder.
 */
using DesktopWebUiV2;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SVWebImport.Tests
{
    /// <summary>
    /// Sends designs of the replacement service's data through stubs/cscript, which records the
    /// command list it is given.
    /// </summary>
    public class SVDesktopDesignBuilderTests : IClassFixture<ImportServiceFixture>, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own library folder and
        /// record file.
        /// </summary>
        private readonly string Folder = Path.Combine(Path.GetTempPath(), "svdesign-" + Guid.NewGuid().ToString("N"));
        private readonly string Record;

        public SVDesktopDesignBuilderTests(ImportServiceFixture service)
        {
            Directory.CreateDirectory(Folder);
            Record = Path.Combine(Folder, "commands.txt");
            DesktopWebUiV2.Properties.Settings.Default.librariesFolder = Folder;
            DesktopWebUiV2.Properties.Settings.Default.auth0AccessToken = "test-token";
            DesktopWebUiV2.Properties.Settings.Default.enforceWirePlacement = false;
            Environment.SetEnvironmentVariable("CSCRIPT_RECORD", Record);

            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder until a parent holds stubs/cscript.
            while (!Directory.Exists(Path.Combine(stubs, "stubs", "cscript")))
                stubs = Path.GetDirectoryName(stubs.TrimEnd(Path.DirectorySeparatorChar));
            string path = Environment.GetEnvironmentVariable("PATH");
            string cscript = Path.Combine(stubs, "stubs", "cscript");
            // Prepends the folder only once, so PATH does not grow each time a test is
            // constructed.
            if (!path.StartsWith(cscript))
                Environment.SetEnvironmentVariable("PATH", cscript + Path.PathSeparator + path);
        }

        public void Dispose()
        {
            DesktopWebUiV2.Properties.Settings.Default.enforceWirePlacement = false;
            Directory.Delete(Folder, true);
        }

        private static T Data<T>(string file)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file)));
        }

        private static DesignDTO GateDesign()
        {
            // Single throws unless exactly one design has id d-gate and revision 2.
            return Data<List<DesignDTO>>("designs.json").Single(d => d.DesignID == "d-gate" && d.RevisionID == "2");
        }

        private static List<KeyValuePair<string, ComponentVhdl>> Listed(params string[] ids)
        {
            // Keeps only the components with the given ids, then flattens them into the
            // category/component pairs the builder takes.
            return Utilities.FlattenCategories(Data<List<ComponentVhdl>>("components.json").Where(c => ids.Contains(c.ComponentId)).ToList());
        }

        private string[] Commands()
        {
            // A record ending in "V:;" splits into "V:" and "". That is why every expected list
            // ends with an empty string.
            return File.ReadAllText(Record).TrimEnd('\n').Split(';');
        }

        [Fact]
        public void DesignIsPlacedRotatedWiredAndVerified()
        {
            new SVDesktopDesignBuilder(GateDesign(), Listed("c-and2", "c-res-1k"), 2, 0.5).SendDesignToDesktop();

            // The commands come in this order: each instance is placed (P) and then its attribute
            // is set (RA), then the wires go (WC and WCP), then a final V.
            Assert.Equal(new[]
            {
                "P:and2,200,50,U1,0 0 VHDL_GENERIC_DELAY=TIME:=2NS\r",
                "RA:U1,0,40,-30",
                "P:dmb_res_1k,400,80,R1,0 0 VHDL_GENERIC_RESISTANCE=REAL:=10E3\r",
                "RA:R1,3,-30,-50",
                "WC:y,p,U1,R1,OUT,WIRE",
                "WCP:420,130,420,115,R1,n,GND,WIRE",
                "V:",
                ""
            }, Commands());
            // The import also writes the components' VHDL and symbol files under SVWEBLIB in the
            // libraries folder.
            Assert.True(File.Exists(Folder + "\\SVWEBLIB\\vhdl\\and2.vhd"));
            Assert.Contains("VHDLFILE=dmb_res_1k.vhd", File.ReadAllText(Folder + "\\SVWEBLIB\\sym\\dmb_res_1k.1"));
        }

        [Fact]
        public void EnforcedWiresRunPointByPoint()
        {
            DesktopWebUiV2.Properties.Settings.Default.enforceWirePlacement = true;
            new SVDesktopDesignBuilder(GateDesign(), Listed("c-and2", "c-res-1k"), 1, 1).SendDesignToDesktop();

            // Skip(4) drops the two P and two RA commands. With enforceWirePlacement set, each
            // wire is sent as a WP command with its point list instead of a WC or WCP command.
            Assert.Equal(new[] { "WP:OUT,WIRE,180 210 130 130", "WP:OUT,WIRE,210 210 130 150", "WP:GND,WIRE,210 210 260 230", "V:", "" }, Commands().Skip(4));
        }

        [Fact]
        public void MissingComponentAsksAndYesImportsTheRest()
        {
            var design = GateDesign();
            // X1's component id is in neither components.json nor the service. The LOST wire joins
            // X1 to U1.
            design.Design.Instances.Add(new DesignInstance { ComponentId = "c-unknown", Library = "SVWebLib", InstanceName = "X1" });
            design.Design.Wires.Add(new DesignWire { NetName = "LOST", Start = new WireEnd { InstanceName = "X1", PinName = "a" }, End = new WireEnd { InstanceName = "U1", PinName = "a" } });

            // R1's component is not listed, so it is fetched from the service; X1's is nowhere.
            var question = Assert.Throws<YesNoException>(() => new SVDesktopDesignBuilder(design, Listed("c-and2"), 1, 1).SendDesignToDesktop());
            Assert.Contains("X1", question.Message);
            // No record file means nothing was sent to the editor before the question was
            // answered.
            Assert.False(File.Exists(Record));

            // After yes, the import runs without X1 and without the LOST wire. Only the text
            // before each command's first comma is compared.
            question.OnYes();
            var commands = Commands();
            Assert.Equal(new[] { "P:and2", "RA:U1", "P:dmb_res_1k", "RA:R1", "WC:y", "WCP:210", "V:", "" }, commands.Select(c => c.Split(',')[0]));
        }

        [Fact]
        public void EditorMessageMakesTheImportThrow()
        {
            var components = Listed("c-and2", "c-res-1k");
            // A time_vector value such as "(1 ns, 2 ns)" carries a comma. The stub editor then
            // counts 6 arguments to P instead of 5, and the builder throws with its message
            // prefixed.
            components.First(p => p.Value.Name == "and2").Value.Properties[0].Type = "time_vector";
            var design = GateDesign();
            design.Design.Instances[0].Properties[0].value = "(1 ns, 2 ns)";

            var error = Assert.Throws<Exception>(() => new SVDesktopDesignBuilder(design, components, 1, 1).SendDesignToDesktop());
            Assert.StartsWith("The schematic editor reported:\nP takes 5 arguments, not 6", error.Message);
        }
    }
}
