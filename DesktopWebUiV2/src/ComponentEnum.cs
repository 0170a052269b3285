/*
 * Declares three small enums for visibility, status and filter choices.
 */
namespace DesktopWebUiV2
{
    public enum Visibility
    {
        Public, Private, Group
    }

    public enum Status
    {
        Edit, Compile, Done
    }

    public enum FilterPossiblity
    {
        DMB, NON_DMB
    }
}
