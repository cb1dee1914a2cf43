/*
 * Draws text overlays on top of the map. Two centred rows of track readouts sit at the bottom,
 * each split into a left and right half over a stretched panel image with progress bars beneath.
 * Geocoding and trip-info boxes go in the top-left corner. Typefaces are loaded lazily from assets
 * into a static cache shared by every instance of this class, on the first getTypeface call. The
 * constructor decodes the two panel images, and Draw, called per frame, measures each string,
 * rescales the matching panel bitmap to fit it and draws both. Draw also clamps the percentage
 * fields of mMap to 0–100 in place.
 */
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Path = System.IO.Path;
using Stream = System.IO.Stream;

namespace MapFinWeb
{
    public class TrackViewB
    {
        public ALTABEX mMap;
        int MyWidth;
        int MyHeight;
        public float bearing;
        private Bitmap bMapRow1;
        public Bitmap bMapRow2;
        public Bitmap bMapGeo;
        public Bitmap bMapTrip;
        private Paint bitmapPaint;
        private Bitmap rotatedBmp;
        private static int NUM_OF_CUSTOM_FONTS = 5;

        private Bitmap bMap;
        private Bitmap bMapB;
        private static bool fontsLoaded = false;
        /// <summary>
        /// Indexed by position in fontPath; both hold nine entries, so indexes 0 to 8 are valid and
        /// any other index throws IndexOutOfRangeException.
        /// </summary>
        private static Typeface[] fonts = new Typeface[9];
        private static string[] fontPath = { "ARLRDBD.TTF", "BASKVILL.TTF", "GEORGIAI.TTF", "FELIXTI.TTF","ALGER.TTF","STENCIL.TTF","ARLRDBD.TTF","DIGITAL-7.TTF","DDream.ttf" };
        private Bitmap bMapRow1b;
        public Bitmap bMapRow2b;
        private float densityMultiplier;
        private float scaledPx;
        private float size;
        private float size1;

        /// <summary>
        /// Loads the whole cache on first use, so the first call needs a Context whose assets hold
        /// every font; later calls ignore the context and return the cached face.
        /// </summary>
        public static Typeface getTypeface(Context context, int fontIdentifier) 
        {
            if (!fontsLoaded) 
            {
                loadFonts(context);
            }
            return fonts[fontIdentifier];
        }

        private static void loadFonts(Context context) 
        {
            for (int i = 0; i < fontPath.Length; i++) 
            {
                fonts[i] = Typeface.CreateFromAsset(context.Assets, fontPath[i]);
            }
            // The flag is set only after the loop has filled every slot.
            fontsLoaded = true; 
        }

        public TrackViewB(Context context, ALTABEX mMap)
        {
            bearing = 0;
            this.mMap = mMap;
            IWindowManager winMan = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = winMan.DefaultDisplay;
            MyWidth = display.Width;
            MyHeight = display.Height;

            // PanelS3.png, kept in bMap, backs the track rows and the trip-info box; TBaseR2.png,
            // kept in bMapB, backs only the geocoding box.
            Stream strMap1 = context.Assets.Open("PanelS3.png");
            bMap = BitmapFactory.DecodeStream(strMap1);
            strMap1.Close();

            Stream strMap2 = context.Assets.Open("TBaseR2.png");
            bMapB = BitmapFactory.DecodeStream(strMap2);
            strMap2.Close();

            // Starting widths, all 48 px tall. Draw replaces each one once its text measures to a
            // different width, scaling again from the unscaled source rather than from the
            // previous result.
            bMapRow1 = Bitmap.CreateScaledBitmap(bMap, 467, 48, true);
            bMapRow1b = Bitmap.CreateScaledBitmap(bMap, 467, 48, true);
            bMapRow2 = Bitmap.CreateScaledBitmap(bMap, 507, 48, true);
            bMapRow2b = Bitmap.CreateScaledBitmap(bMap, 507, 48, true);
            bMapGeo = Bitmap.CreateScaledBitmap(bMap, 707, 48, true);
            bMapTrip = Bitmap.CreateScaledBitmap(bMap, 287, 48, true);

            bitmapPaint = new Paint();

        }



        public void Draw(Canvas canvas)
        {
            bitmapPaint.Alpha = 80;

            if (mMap.TrackStrsVisible)
            {
                // Both rows are drawn when any of the four strings has text. An empty half
                // measures 0 and still gets a bare 40 px panel.
                if ((mMap.TrackStr1.Length > 0) || (mMap.TrackStr2.Length > 0) || (mMap.TrackStr1b.Length > 0) || (mMap.TrackStr2b.Length > 0))
                {
                    // Assigning Color sets all four channels, so black resets alpha to 255. Alpha
                    // is reapplied next, giving the panels and text about 31% opacity (80 of 255).
                    bitmapPaint.Color = Color.Black;
                    bitmapPaint.Alpha = 80;
                    bitmapPaint.TextSize = 24;
                    // Index 7 is DIGITAL-7.TTF in fontPath.
                    bitmapPaint.SetTypeface(getTypeface(mMap.Context, 7));

                    size = bitmapPaint.MeasureText(mMap.TrackStr1);
                    size1 = bitmapPaint.MeasureText(mMap.TrackStr1b);

                    // Each half is its text width plus 20 px of padding on each side; the int cast
                    // drops the fraction of the measured width.
                    if (size + 40 != bMapRow1.Width)
                        bMapRow1 = Bitmap.CreateScaledBitmap(bMap, (int)size + 40, 48, true);
                    if (size1 + 40 != bMapRow1b.Width)
                        bMapRow1b = Bitmap.CreateScaledBitmap(bMap, (int)size1 + 40, 48, true);
                    // Row 1 fills the strip from y 752 to 800, and the pair is centred on x 640.
                    // Text widths 200 and 160 give halves of 240 and 200, so the left half starts
                    // at 640 − 440 / 2 = 420 and the right half at 660, with text at 440 and 680
                    // on baseline 784.
                    canvas.DrawBitmap(bMapRow1, 640-(bMapRow1.Width+bMapRow1b.Width)/2, 800 - 48, bitmapPaint);
                    canvas.DrawText(mMap.TrackStr1, 640-(bMapRow1.Width + bMapRow1b.Width) / 2+ 20, 800 - 16, bitmapPaint);
                    canvas.DrawBitmap(bMapRow1b, 640-(bMapRow1.Width + bMapRow1b.Width) / 2 + bMapRow1.Width, 800 - 48, bitmapPaint);
                    canvas.DrawText(mMap.TrackStr1b, 640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20 + bMapRow1.Width, 800 - 16, bitmapPaint);
                    // Clamped in place on mMap, so other readers see the limited values too; the
                    // fills below rely on the 0–100 range to stay within their tracks.
                    if (mMap.TrackDistP > 100) mMap.TrackDistP = 100;
                    if (mMap.TrackDistP < 0) mMap.TrackDistP = 0;
                    if (mMap.TrackMinP > 100) mMap.TrackMinP = 100;
                    if (mMap.TrackMinP < 0) mMap.TrackMinP = 0;
                    Paint paint = new Paint();
                    paint.Color = Color.Blue;
                    paint.StrokeWidth = 6;
                    // A 6 px blue track under the left text spans the half's width minus its 40 px
                    // of padding. The 4 px AliceBlue line drawn over it fills TrackDistP percent
                    // of that: a 240 px half at 25 gives 200 × 25 / 100 = 50 px.
                    canvas.DrawLine(640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20, 800 - 12, 640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20 + bMapRow1.Width-40, 800 - 12, paint);
                    paint.Color = Color.AliceBlue;
                    paint.StrokeWidth = 4;
                    canvas.DrawLine(640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20, 800 - 12, 640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20+(float)((bMapRow1.Width - 40) * mMap.TrackDistP/100), 800 - 12, paint);

                    paint.Color = Color.Blue;
                    paint.StrokeWidth = 6;
                    // The right half's track and fill show TrackMinP in the same way.
                    canvas.DrawLine(640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20 + bMapRow1.Width, 800 - 12, 640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20 + bMapRow1.Width + bMapRow1b.Width - 40, 800 - 12, paint);
                    paint.Color = Color.AliceBlue;
                    paint.StrokeWidth = 4;
                    canvas.DrawLine(640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20 + bMapRow1.Width, 800 - 12, 640 - (bMapRow1.Width + bMapRow1b.Width) / 2 + 20 + bMapRow1.Width + (float)((bMapRow1b.Width - 40) * mMap.TrackMinP / 100), 800 - 12, paint);
                    // The right half of the second row uses a smaller 19 px serif face, so it is
                    // measured after its own font and size are set, before either half is placed.
                    bitmapPaint.SetTypeface(getTypeface(mMap.Context, 2));
                    bitmapPaint.TextSize = 19;
                    size1 = bitmapPaint.MeasureText(mMap.TrackStr2b);
                    if (size1 + 40 != bMapRow2b.Width)
                        bMapRow2b = Bitmap.CreateScaledBitmap(bMap, (int)size1+40, 48, true);
                    // The left half's font and size are restored to measure and draw TrackStr2;
                    // the small face is set again before the right half is drawn.
                    bitmapPaint.TextSize = 24;
                    bitmapPaint.SetTypeface(getTypeface(mMap.Context, 7));
                    size = bitmapPaint.MeasureText(mMap.TrackStr2);
                    if (size + 40 != bMapRow2.Width)
                        bMapRow2 = Bitmap.CreateScaledBitmap(bMap, (int)size + 40, 48, true);
                    // Row 2 sits directly above row 1, from y 704 to 752 with baseline 736, and is
                    // centred on x 640 in the same way.
                    canvas.DrawBitmap(bMapRow2, 640-(bMapRow2.Width+bMapRow2b.Width)/2, 800 - 96, bitmapPaint);
                    canvas.DrawText(mMap.TrackStr2, 640 - (bMapRow2.Width + bMapRow2b.Width) / 2 + 20, 800 - 64, bitmapPaint);

                    bitmapPaint.SetTypeface(getTypeface(mMap.Context, 2));
                    bitmapPaint.TextSize = 19;
                    canvas.DrawBitmap(bMapRow2b, 640-(bMapRow2.Width+bMapRow2b.Width)/2 + bMapRow2.Width, 800 - 96, bitmapPaint);
                    canvas.DrawText(mMap.TrackStr2b, 640 - (bMapRow2.Width + bMapRow2b.Width) / 2 + 20 + bMapRow2.Width, 800 - 64, bitmapPaint);

                    // Only the left half of row 2 has a bar, showing TrackStepP at y 740.
                    if (mMap.TrackStepP > 100) mMap.TrackStepP = 100;
                    if (mMap.TrackStepP < 0) mMap.TrackStepP = 0;
                    paint = new Paint();
                    paint.Color = Color.Blue;
                    paint.StrokeWidth = 6;
                    canvas.DrawLine(640 - (bMapRow2.Width + bMapRow2b.Width) / 2 + 20, 800 - 60, 640 - (bMapRow2.Width + bMapRow2b.Width) / 2 + 20 + bMapRow2.Width-40, 800 - 60, paint);
                    paint.Color = Color.AliceBlue;
                    paint.StrokeWidth = 4;
                    canvas.DrawLine(640 - (bMapRow2.Width + bMapRow2b.Width) / 2 + 20, 800 - 60, 640 - (bMapRow2.Width + bMapRow2b.Width) / 2 + 20 + (float)((bMapRow2.Width-40) * mMap.TrackStepP / 100), 800 - 60, paint);
                }
            }
            // Geocoding box at the top-left corner, 48 px tall, with 40 px more padding than the
            // other boxes. The text starts at x 20, so the extra room falls on the right. Index 5
            // is STENCIL.TTF.
            if (mMap.GeoCodingVisible && (mMap.GeoCodingStr.Length > 0))
            {
                bitmapPaint.Color = Color.Black;
                bitmapPaint.Alpha = 80;
                bitmapPaint.TextSize = 16;
                bitmapPaint.SetTypeface(getTypeface(mMap.Context, 5));

                size = bitmapPaint.MeasureText(mMap.GeoCodingStr);

                if (size + 40 + 40 != bMapGeo.Width)
                    bMapGeo = Bitmap.CreateScaledBitmap(bMapB, (int)size + 40 + 40, 48, true);
                canvas.DrawBitmap(bMapGeo, 0, 0, bitmapPaint);
                canvas.DrawText(mMap.GeoCodingStr, 20, 32, bitmapPaint);
            }
            // The trip-info box sits just under the geocoding strip, from y 48 to 96, and is drawn
            // whether or not that strip is shown. Index 6 loads ARLRDBD.TTF.
            if (mMap.TInfoVisible && (mMap.TInfoStr.Length > 0))
            {
                bitmapPaint.Color = Color.Black;
                bitmapPaint.Alpha = 80;
                bitmapPaint.TextSize = 15;
                bitmapPaint.SetTypeface(getTypeface(mMap.Context, 6));

                size = bitmapPaint.MeasureText(mMap.TInfoStr);

                if (size + 40 != bMapTrip.Width)
                    bMapTrip = Bitmap.CreateScaledBitmap(bMap, (int)size + 40, 48, true);
                canvas.DrawBitmap(bMapTrip, 0, 48, bitmapPaint);
                canvas.DrawText(mMap.TInfoStr, 20, 80, bitmapPaint);
            }

        }
    }


}
