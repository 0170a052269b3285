/*
 * Declares internal rotation and mirror enums with explicit numeric values.
 */
namespace DesktopWebUiV2
{

    internal enum SVWebComponentOrientation
    {
        RIGHT = 0,
        UP = 1,
        LEFT = 2,
        DOWN = 3
    }

    internal enum SVWebComponentMirror
    {
        NO_M = 0,
        MX = 1,
        MY = 2
    }

    internal enum SVDesktopComponentOrientation
    {
        IDENTITY = 0,
        ROTATE_90 = 1,
        ROTATE_180 = 2,
        ROTATE_270 = 3,

        /// <summary>
        /// Each mirrored value is its rotation's value plus four, e.g. MIRROR_X90 is 1 + 4 = 5.
        /// </summary>
        MIRROR_X = 4,
        MIRROR_X90 = 5,
        MIRROR_X180 = 6,
        MIRROR_X270 = 7,
    }

}
