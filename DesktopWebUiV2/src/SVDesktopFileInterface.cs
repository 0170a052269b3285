namespace DesktopWebUiV2
{
    /// <summary>
    /// Paths inside the local component libraries.
    /// </summary>
    public class SVDesktopFileInterface
    {
        public string GetPath(string lib, string sub)
        {
            // Without a setting, the folder that LibUpdater keeps up to date.
            string folder = Properties.Settings.Default.librariesFolder;
            return (string.IsNullOrWhiteSpace(folder) ? LibUpdater.LOCAL_PATH : folder + "\\") + lib + sub;
        }

        public string GetSymbolPath(string lib)
        {
            return GetPath(lib, @"\sym");
        }

        public string GetVhdlPath(string lib)
        {
            return GetPath(lib, @"\vhdl");
        }
    }
}
