/*
 * Draws a compass overlay onto a canvas supplied by the caller: a translucent dial in the
 * lower-left corner and a needle bitmap turned by the public bearing field. Both bitmaps are
 * loaded from assets and shrunk once in the constructor. The owner sets bearing and then calls
 * Draw.
 */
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
    public class CompassView
    {
        public ALTABEX mMap;
        private int MyWidth;
        private int MyHeight;
        public float bearing = 0;
        public Bitmap bMapSoy;
        private Paint bitmapPaint;
        Bitmap bMapCompass;

        private Bitmap rotatedBmp;


        public CompassView(Context context, ALTABEX mMap)
        {
            this.mMap = mMap;

            var window_manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = window_manager.DefaultDisplay;
            MyWidth = display.Width;
            MyHeight = display.Height;

            BitmapFactory.Options opts = new BitmapFactory.Options();
            Stream inStream = context.Assets.Open("Compass.png");
            this.bMapCompass = BitmapFactory.DecodeStream(inStream,null,opts);
            inStream.Close();

            // Integer math shrinks both sides to two thirds, so a 150 by 150 asset becomes 100 by
            // 100.
            bMapCompass = Bitmap.CreateScaledBitmap(bMapCompass, bMapCompass.Width * 2/3, bMapCompass.Height * 2/3, true);
            // The alpha is set on the drawable and not on the bitmap, so Draw sets it on
            // bitmapPaint for the dial.
            BitmapDrawable dr = new BitmapDrawable(bMapCompass);
            dr.SetAlpha(80);
            bMapCompass=dr.Bitmap;

                opts = new BitmapFactory.Options();
            inStream = context.Assets.Open("Soy2.png");
            this.bMapSoy = BitmapFactory.DecodeStream(inStream,null,opts);
            inStream.Close();

            bMapSoy = Bitmap.CreateScaledBitmap(bMapSoy, bMapSoy.Width * 2/3, bMapSoy.Height * 2/3, true);
            bitmapPaint = new Paint();

        }
        public void Draw(Canvas canvas)
        {
            // Save and the matching Restore keep the needle's rotation from carrying over into
            // whatever the caller draws next.
            canvas.Save();
            bitmapPaint.Alpha = 80;
            // The dial's top edge is 800 minus its height, so its bottom edge sits at y 800.
            canvas.DrawBitmap(bMapCompass, 0, 800-bMapCompass.Height, bitmapPaint);
            bitmapPaint.Alpha = 255;
            rotatedBmp = bMapSoy;
            // use canvas.rotate to rotate the picture
            canvas.Rotate(bearing, bMapCompass.Width/2+2, 800-bMapCompass.Height/2);
            // The needle is centred on the same point the canvas is rotated about. With a 100
            // pixel dial, that point is (52, 750).
            canvas.DrawBitmap(rotatedBmp, bMapCompass.Width / 2 - bMapSoy.Width / 2 + 2, 800-bMapCompass.Height / 2 - bMapSoy.Height / 2, bitmapPaint);
            canvas.Restore();
        }


    }

}
