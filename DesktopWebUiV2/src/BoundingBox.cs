namespace DesktopWebUiV2
{
    /// <summary>
    /// Symbol body bounds in symbol units, with the origin at the body's centre.
    /// </summary>
    public class BoundingBox
    {
        public int leftBound;
        public int lowerBound;
        public int rightBound;
        public int upperBound;
    }
}
