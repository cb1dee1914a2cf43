/*
 * Draws a speedometer overlay in the lower-right corner of a 1280 by 800 drawing area. It shows a
 * dial bitmap, a needle turned by the map's current speed, and the speed as text in a custom font.
 * The bitmaps are loaded from assets and shrunk to two thirds in the constructor. The fonts are
 * created lazily once and cached in static fields shared by every instance.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Hardware;
using Android.OS;
using System.IO;
using Android.Locations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Lucuma;
using Lucuma.Libs;
using System.Net.Mail;
using System.Net.Security;





namespace MapFinWeb
{
    public class SpeedView
           {
        public ALTABEX mMap;
        private int MyWidth;
        private int MyHeight;
        public float bearing = 0;
      
        public Bitmap bMapSoy;
        private Paint bitmapPaint;
        Bitmap bMapDial;
        private Bitmap rotatedBmp;

        private static int NUM_OF_CUSTOM_FONTS = 5;
        private static bool fontsLoaded = false;

        /// <summary>
        /// Eight slots, matching the eight paths in fontPath and the fixed loop count in loadFonts.
        /// </summary>
        private static Typeface[] fonts = new Typeface[NUM_OF_CUSTOM_FONTS + 3];

        private static String[] fontPath = {"ARLRDBD.TTF","BASKVILL.TTF","GEORGIAI.TTF","FELIXTI.TTF","ALGER.TTF","STENCIL.TTF",
                                                  "ARLRDBD.TTF","DIGITAL-7.TTF"
                                      };
        public static Typeface getTypeface(Context context, int fontIdentifier)
        {

            // The first call loads all eight fonts, and later calls from any instance reuse the
            // cached ones, so fontIdentifier must be 0 to 7.
            if (!fontsLoaded)
            {
                loadFonts(context);
            }
            return fonts[fontIdentifier];
        }

        private static void loadFonts(Context context)
        {
            for (int i=0;i<8;i++) {
                 fonts[i] = Typeface.CreateFromAsset(context.Assets, fontPath[i]);
            }
            fontsLoaded = true;
        }

        public SpeedView(Context context, ALTABEX mMap)
        {
            this.mMap = mMap;

            var window_manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = window_manager.DefaultDisplay;
            MyWidth = display.Width;
            MyHeight = display.Height;

            BitmapFactory.Options opts = new BitmapFactory.Options();
            Stream inStream = context.Assets.Open("Speedometer.png");
            this.bMapDial = BitmapFactory.DecodeStream(inStream, null, opts);
            inStream.Close();

            bMapDial = Bitmap.CreateScaledBitmap(bMapDial, bMapDial.Width * 2 / 3, bMapDial.Height * 2 / 3, true);


            opts = new BitmapFactory.Options();
            inStream = context.Assets.Open("SpeedSoy2.png");
            this.bMapSoy = BitmapFactory.DecodeStream(inStream, null, opts);
            inStream.Close();
            bMapSoy = Bitmap.CreateScaledBitmap(bMapSoy, bMapSoy.Width * 2 / 3, bMapSoy.Height * 2 / 3, true);

            bitmapPaint = new Paint();

        }
        public void Draw(Canvas canvas)
        {
            canvas.DrawBitmap(bMapDial, 1280 - bMapDial.Width, 800 - bMapDial.Height, bitmapPaint);
            bearing = 2 + mMap.bearing;
            // The needle's angle in degrees is the speed plus 4, so 0 km/h turns it 4 degrees and
            // 60 km/h turns it 64.
            bearing = (float)(mMap.LOCSPEED + 4);
            rotatedBmp = bMapSoy;

            canvas.Save();
            // use canvas.rotate to rotate the picture
            canvas.Rotate(bearing, 1280 - bMapDial.Width + bMapSoy.Width / 2 - 7, 800 - bMapDial.Height + bMapSoy.Height / 2);
            canvas.DrawBitmap(rotatedBmp, 1280 - bMapDial.Width - 7, 800 - bMapDial.Height, bitmapPaint);
            canvas.Restore();

            bitmapPaint.Color = Color.Yellow;
            bitmapPaint.TextSize = 15;

            bitmapPaint.SetTypeface(getTypeface(mMap.Context, 7));
            // N1 prints one decimal and the width 2 pads short values, so a speed of 42 prints as
            // "42.0 km/h" near the dial's centre.
            canvas.DrawText(String.Format("{0,2:N1}", mMap.LOCSPEED) + " km/h", 1280 - bMapDial.Width / 2 - 40 + 8, 800 - bMapDial.Height / 2 + 25 + 8, bitmapPaint);
        

        }


    }

}
