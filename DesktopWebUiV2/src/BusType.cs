/*
 * Declares three bus kinds, numbered zero to two by declaration order.
 */
namespace DesktopWebUiV2
{
    public enum BusType
    {
        WIRE,
        BIT,
        BUS

    }

}
