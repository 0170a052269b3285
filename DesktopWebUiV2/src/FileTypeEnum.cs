/*
 * Declares model kinds and pin attribute enums, each numbered from zero in declaration order.
 */
namespace DesktopWebUiV2
{

    public enum ModelType
    {
        /// <summary>
        /// None is last here, so its value is five, not zero.
        /// </summary>
        Vhdl, Spice, Schematic, SpiceLib, VhdlLib, None
    }


    //  VHDL Pin Enums

    public enum PinMode
    {
        In, Out, Inout, None
    }

    public enum DistType
    {
        None, Normal, Uniform
    }

    public enum PinOrientation
    {
        North, South, East, West
    }

    public enum PinType
    {
        Signal, Quantity, Terminal
    }

    public enum PropVisibility
    {
        None, Value, All
    }

}
