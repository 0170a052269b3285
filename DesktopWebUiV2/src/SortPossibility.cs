/*
 * Declares three sort choices; LAST_MODIFIED, being zero, is the default value.
 */
namespace DesktopWebUiV2
{
    public enum SortPossibility
    {
        LAST_MODIFIED,A_TO_Z,Z_TO_A
    }
}
