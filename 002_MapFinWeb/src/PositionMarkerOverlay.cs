/*
 * Keeps the longitude and latitude of the latest fix and, on each draw, turns them into a world
 * pixel with tilesManager and paints the marker bitmap there, or a 10-pixel circle when no bitmap
 * was given; the overlay ignores clicks and long presses.
 */
using Android.Graphics;

namespace MapFinWeb
{
    /// <summary>
    /// Draws the marker centred on the last GPS fix. Nothing is drawn before the first fix.
    /// </summary>
    public class PositionMarkerOverlay : MapOverlay
    {
        protected Bitmap marker;
        protected Paint paint = new Paint();
        /// <summary>
        /// Set by onLocationChange; without it the zero defaults below would place a marker at
        /// longitude 0, latitude 0.
        /// </summary>
        protected bool hasFix = false;
        protected double longitude;
        protected double latitude;

        public PositionMarkerOverlay(TilesManager tilesManager, Bitmap marker)
            : base(tilesManager)
        {
            this.marker = marker;
        }

        /// <summary>
        /// Hides MapOverlay.onLocationChange, so it must be called on a PositionMarkerOverlay
        /// reference.
        /// </summary>
        public new void onLocationChange(double longitude, double latitude, double altitude, float accuracy)
        {
            this.longitude = longitude;
            this.latitude = latitude;
            hasFix = true;
        }

        protected override void drawOverlay(Canvas canvas, int x, int y)
        {
            if (!hasFix)
            {
                return;
            }
            Point p = tilesManager.lonLatToPixelXY(longitude, latitude);
            if (marker != null)
            {
                // Half the bitmap size is subtracted so its centre lands on the fix; a 32x32
                // marker at pixel (100,50) with x=y=0 is drawn from (84,34).
                canvas.DrawBitmap(marker, p.X + x - marker.Width / 2, p.Y + y - marker.Height / 2, paint);
            }
            else
            {
                canvas.DrawCircle(p.X + x, p.Y + y, 10, paint);
            }
        }

        public override void onClick(double longitude, double latitude)
        {
        }

        /// <summary>
        /// Reports that the long press was not handled here.
        /// </summary>
        public override bool onLongPress(double longitude, double latitude)
        {
            return false;
        }
    }
}
