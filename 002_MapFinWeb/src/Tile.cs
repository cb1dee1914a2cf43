using Android.Graphics;

namespace MapFinWeb
{
    /// <summary>
    /// One map tile: its indices at the zoom it was fetched for, and its image.
    /// </summary>
    public class Tile
    {
        public int x;
        public int y;
        public Bitmap img;

        public Tile(int x, int y, Bitmap img)
        {
            this.x = x;
            this.y = y;
            this.img = img;
        }
    }
}
