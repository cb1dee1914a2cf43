/*
 * Draws the direction marker from PosDir48.png on the canvas of the second map view,
 * mMap.mapViewD, with the same steps PosView uses. The asset is loaded once in the constructor.
 * Each Draw converts the GPS fix and the seek centre to pixels at the current zoom, rotates about
 * the fix by pbearing and draws the centred image. It skips drawing without a GPS location or
 * during a scale gesture, and paints with a default, fully opaque Paint.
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
    public class PosViewD
    {
        public ALTABEX mMap;
        int MyWidth;
        int MyHeight;
        public float bearing;
        public Bitmap bMapSoy;
        private Paint bitmapPaint;
        private Bitmap bMapMarker;
        private Bitmap rotatedBmp;


        public PosViewD(Context context, ALTABEX mMap)
        {
            bearing = 0;
            this.mMap = mMap;
            IWindowManager winMan = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = winMan.DefaultDisplay;
            MyWidth = display.Width;
            MyHeight = display.Height;
            BitmapFactory.Options Options = new BitmapFactory.Options();
            Stream strMap = context.Assets.Open("PosDir48.png");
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
            // Only pbearing reaches the rotation, as clockwise degrees.
            bearing = (float)(mMap.pbearing);

            rotatedBmp = bMapMarker;

            if (mMap.mapViewD.gpsLocation != null)
            {
                if (!mMap.mapViewD.mScaleDetector.IsInProgress)
                {
                    Point gpsMyXY = mMap.mapViewD.tileManager.lonLatToPixelXY(mMap.mapViewD.gpsLocation.Longitude, mMap.mapViewD.gpsLocation.Latitude);
                    PointD seekPTR = mMap.mapViewD.calcRatio(mMap.mapViewD.seekLocation.x, mMap.mapViewD.seekLocation.y);
                    // Map width in pixels at the current zoom, 2^zoom tiles of tilesSize each:
                    // zoom 2 with 256-pixel tiles gives 1024.
                    int mapSize = (int)Math.Pow(2, mMap.mapViewD.tileManager.getZoom()) * mMap.mapViewD.tilesSize;
                    Point CXY = new Point((int)(seekPTR.x * mapSize), (int)(seekPTR.y * mapSize));
                    // The view's top-left in map pixels, found by taking half the view size off
                    // the centre; subtracting it from a map pixel gives canvas coordinates.
                    Point viewOrigin = new Point(CXY.X - mMap.mapViewD.viewWidth / 2, CXY.Y - mMap.mapViewD.viewHeight / 2);
                    // Save and Restore confine the rotation to this marker.
                    canvas.Save();
                    // The pivot is the GPS point on the canvas, so the marker turns in place
                    // around the fix.
                    canvas.Rotate(bearing, (float)gpsMyXY.X - viewOrigin.X, (float)gpsMyXY.Y - viewOrigin.Y);
                    // Half the marker size is subtracted so the image is centred on the GPS point.
                    canvas.DrawBitmap(rotatedBmp, gpsMyXY.X - viewOrigin.X - bMapMarker.Width / 2, gpsMyXY.Y - viewOrigin.Y - bMapMarker.Height / 2, bitmapPaint);
                    canvas.Restore();
                }
            }
        }
    }

 
}
