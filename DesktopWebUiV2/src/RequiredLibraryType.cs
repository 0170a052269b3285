/*
 * Declares two library kinds and two script formats, numbered from zero.
 */
namespace DesktopWebUiV2
{
    public enum RequiredLibraryType
    {
        Vhdl, Spice
    }

    public enum ScriptFormat
    {
        RAWFILE, FILEPATH
    }
}
