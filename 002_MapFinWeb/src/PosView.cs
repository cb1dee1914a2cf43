/*
 * Draws the GPS position marker on the map canvas, rotated by the map's pbearing. The constructor
 * loads the marker image from the app assets once. Draw is then called with a canvas for each
 * frame and reads the GPS fix, the seek centre, the zoom and the view size from mMap.mapView.
 * Nothing is drawn until a GPS location exists, or while the scale gesture is in progress.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Path = System.IO.Path;
using Stream = System.IO.Stream;

namespace MapFinWeb
{
    public class PosView
    {
        public ALTABEX mMap;
        int MyWidth;
        int MyHeight;
        public float bearing;
        public Bitmap bMapSoy;
        private Paint bitmapPaint;
        private Bitmap bMapMarker;
        private Bitmap rotatedBmp;


        public PosView(Context context, ALTABEX mMap)
        {
            bearing = 0;
            this.mMap = mMap;
            IWindowManager winMan = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = winMan.DefaultDisplay;
            MyWidth = display.Width;
            MyHeight = display.Height;
            BitmapFactory.Options Options = new BitmapFactory.Options();
            Stream strMap = context.Assets.Open("rcar48.png");
            bMapMarker = BitmapFactory.DecodeStream(strMap, null, Options);
            strMap.Close();
            BitmapDrawable bitmapDrawable = new BitmapDrawable(bMapMarker);
            bitmapDrawable.SetAlpha(100);
            bMapMarker = bitmapDrawable.Bitmap;
            bitmapPaint = new Paint();
           }

        public void Draw(Canvas canvas)
        {
            bearing = 2 + mMap.bearing;
            // Only pbearing reaches the rotation below, and Canvas.Rotate reads it as clockwise
            // degrees.
            bearing = (float)(mMap.pbearing);

            rotatedBmp = bMapMarker;

            if (mMap.mapView.gpsLocation != null)
            {
                if (!mMap.mapView.mScaleDetector.IsInProgress)
                {
                    Point gpsMyXY = mMap.mapView.tileManager.lonLatToPixelXY(mMap.mapView.gpsLocation.Longitude, mMap.mapView.gpsLocation.Latitude);
                    PointD seekPTR = mMap.mapView.calcRatio(mMap.mapView.seekLocation.x, mMap.mapView.seekLocation.y);
                    // Full map width in pixels at this zoom: zoom 3 with 256-pixel tiles gives 8 ×
                    // 256 = 2048.
                    int mapSize = (int)Math.Pow(2, mMap.mapView.tileManager.getZoom()) * mMap.mapView.tilesSize;
                    // seekPTR is scaled by the map width as a fraction, which gives the view
                    // centre in map pixels.
                    Point CXY = new Point((int)(seekPTR.x * mapSize), (int)(seekPTR.y * mapSize));
                    // Subtracting half the view size gives the map pixel at the canvas's top-left.
                    // A centre of (1024, 1024) in a 1280 × 800 view gives (384, 624), so a GPS
                    // pixel of (1100, 1000) lands at canvas (716, 376).
                    Point viewOrigin = new Point(CXY.X - mMap.mapView.viewWidth / 2, CXY.Y - mMap.mapView.viewHeight / 2);
                    // Save and the Restore below keep the rotation from affecting anything drawn
                    // on this canvas afterwards.
                    canvas.Save();
                    // The pivot is the marker centre, which stays on the GPS point.
                    canvas.Rotate(bearing, (float)gpsMyXY.X - viewOrigin.X, (float)gpsMyXY.Y - viewOrigin.Y);
                    // 190 of 255 draws the marker at about three-quarters opacity.
                    bitmapPaint.Alpha = 190;
                    // Subtracting half the bitmap size puts the image centre, not its corner, on
                    // the GPS point.
                    canvas.DrawBitmap(rotatedBmp, gpsMyXY.X - viewOrigin.X - bMapMarker.Width / 2, gpsMyXY.Y - viewOrigin.Y - bMapMarker.Height / 2, bitmapPaint);
                    canvas.Restore();
                }
            }
        }
    }

 
}
