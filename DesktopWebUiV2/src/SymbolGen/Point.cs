/*
 * Integer X and Y coordinate pair with public fields and a parameterless constructor.
 */
namespace DesktopWebUiV2.SymbolGen
{
    public class Point
    {
        public int X;
        public int Y;

        public Point()
        {

        }
    }

}
