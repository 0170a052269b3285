/*
 * Calls each SystemVisionApi request against the local service started by ImportServiceFixture,
 * using a token set in the shared settings. The tests check how components and designs are parsed,
 * and that messages and notices reach the service's messages.log. They also check that a batch of
 * component references comes back as one list per reference.
 */
using DesktopWebUiV2;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace SVWebImport.Tests
{
    public class SystemVisionApiTests : IClassFixture<ImportServiceFixture>
    {
        private readonly ImportServiceFixture Service;

        public SystemVisionApiTests(ImportServiceFixture service)
        {
            Service = service;
            DesktopWebUiV2.Properties.Settings.Default.auth0AccessToken = "test-token";
        }

        [Fact]
        public void ComponentsOfOneLibraryComeBackFiltered()
        {
            var components = new SystemVisionApi().GetAllComponents(ComponentVhdl.PartnerLibName);
            // Only the partner library's two components come back, in this order, and a pin
            // orientation is parsed as North.
            Assert.Equal(new[] { "opamp_ideal", "q2n2222" }, components.Select(c => c.Name));
            Assert.Equal(PinOrientation.North, components[1].Pins[1].Orientation);

            DesktopWebUiV2.Properties.Settings.Default.auth0AccessToken = "";
            // With an empty token the call returns null instead of throwing.
            Assert.Null(new SystemVisionApi().GetAllComponents(ComponentVhdl.PartnerLibName));
        }

        [Fact]
        public void DetailedDesignComesBackWithInstancesAndWires()
        {
            var api = new SystemVisionApi();
            var entry = api.GetAllDesigns().Single(d => d.DesignID == "d-gate");
            Assert.Equal("2", entry.LatestRevisionID);

            // The entry's LatestRevisionID picks the revision that is fetched, here "2".
            var design = api.GetDetailedDesign(entry);
            Assert.Equal("2", design.RevisionID);
            Assert.Equal(new[] { "U1", "R1" }, design.Design.Instances.Select(i => i.InstanceName));
            Assert.Equal("10k", design.Design.Instances[1].Properties.Single(p => p.name == "resistance").value);
            var ground = design.Design.Wires[1];
            Assert.Equal(BusType.WIRE, ground.BusType);
            // The ground wire starts at a free point, so it has no instance name but does have
            // coordinates.
            Assert.Null(ground.Start.InstanceName);
            Assert.Equal(260, ground.Start.Y);
            Assert.Equal("n", ground.End.PinName);
            Assert.Equal(210, design.Design.Wires[0].Points.Single().X);
        }

        [Fact]
        public void SentMessageIsStoredAndAnsweredOK()
        {
            var response = new SystemVisionApi().SendMessage("The import tool works");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string log = Path.Combine(Service.WorkingFolder, "messages.log");
            Assert.Contains("\"The import tool works\"", File.ReadAllText(log));

            // Posted in the background, so the line may take a moment to arrive.
            new SystemVisionApi().DesignImported("d-gate", "2");
            new SystemVisionApi().UserLogin(true, "signed in");
            // Each notice is logged as its query string followed by a space and its quoted text,
            // if it has any.
            string[] lines = { "?designID=d-gate&revisionID=2 ", "?loginSucceeded=True \"signed in\"" };
            // The test polls for up to 50 × 100 ms = 5 s for both background posts. The asserts
            // after the loop then name any line still missing.
            for (int i = 0; i < 50 && !lines.All(File.ReadAllText(log).Contains); i++)
                Thread.Sleep(100);
            foreach (string line in lines)
                Assert.Contains(line, File.ReadAllText(log));
        }

        [Fact]
        public void GetComponentsAnswersOneListPerReference()
        {
            var lists = new SystemVisionApi().GetComponents(new List<ComponentReference>
            {
                new ComponentReference { library = "SVWebLib", ComponentId = "c-and2" },
                new ComponentReference { library = "SVWebLib", ComponentId = "c-missing" },
                new ComponentReference { library = "UserLib", ComponentId = "c-lowpass" }
            }).ToList();
            // A reference with an unknown id yields an empty list rather than being dropped, so
            // list positions match the references.
            Assert.Equal(3, lists.Count);
            Assert.Equal("and2", lists[0].Single().Name);
            Assert.Empty(lists[1]);
            Assert.Equal("lowpass", lists[2].Single().Name);
        }
    }
}
