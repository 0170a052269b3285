/*
 * Checks that CreateVhdlFile writes the text under the given name in the temp folder and records
 * the path in Utilities.garbage. The test deletes the file itself in finally.
 */
using DesktopWebUiV2;
using System.IO;
using Xunit;

namespace SVWebImport.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void DraggedVhdlFileIsWrittenAndLeftForClosingToDelete()
        {
            string path = Utilities.CreateVhdlFile("dragged_and2.vhd", "entity and2 is end entity;");
            try
            {
                Assert.Equal(Path.Combine(Path.GetTempPath(), "dragged_and2.vhd"), path);
                Assert.Equal("entity and2 is end entity;", File.ReadAllText(path));
                Assert.Contains(path, Utilities.garbage);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
