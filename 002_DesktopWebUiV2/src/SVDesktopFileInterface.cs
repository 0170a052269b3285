namespace DesktopWebUiV2
{
    /// <summary>
    /// Paths inside the local component libraries.
    /// </summary>
    public class SVDesktopFileInterface
    {
        // Where the installer registers the libraries with the schematic editor.
        private const string DEFAULT_LIBRARIES_FOLDER = "C:\\MiroTra\\SystemVision Cloud Import Tool\\SVCloudLibraries";

        public string GetPath(string lib, string sub)
        {
            string folder = Properties.Settings.Default.librariesFolder;
            if (string.IsNullOrWhiteSpace(folder))
                folder = DEFAULT_LIBRARIES_FOLDER;

            return folder + "\\" + lib + sub;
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
