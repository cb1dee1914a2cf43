namespace MapFinWeb
{
    /// <summary>
    /// A pair of doubles. For map positions x is the longitude and y the latitude; for screen
    /// positions they are pixels.
    /// </summary>
    public class PointD
    {
        public double x;
        public double y;

        public PointD(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
