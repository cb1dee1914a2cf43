/*
 * Draws a dashboard panel along the bottom edge with a heading needle, a speed readout and a speed
 * needle. A track panel of wrapped text and progress bars is added when mMap.drs is set, a track
 * string is non-empty and ProVersion is true. Geocoding and trip-info boxes go in the top-left
 * corner. Typefaces come from a static cache shared by every instance of this class, filled on the
 * first getTypeface call. The constructor decodes all images from assets once; Draw runs per
 * frame, reads heading, speed and strings from mMap, and clamps three percentage fields to 0–100
 * in place.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Path = System.IO.Path;
using Stream = System.IO.Stream;

namespace MapFinWeb
{
    public class TrackViewC
    {
        public ALTABEX mMap;
        int MyWidth;
        int MyHeight;
        public float bearing;
        public Bitmap bMapMain;
        public Bitmap bMapMainC;
        public Bitmap bMapHeadingNeedle;
        public Bitmap bMapSpeedNeedle;
        private Paint bitmapPaint;
        private Bitmap rotatedBmp;
        private static int NUM_OF_CUSTOM_FONTS = 5;

        private Bitmap bMapD;
        private Bitmap bMapGeo;
        private Bitmap bMapTInfo;
        private static bool fontsLoaded = false;
        /// <summary>
        /// Ten slots, one per fontPath entry; index 9 is TERM.TTF, used only for the track detail
        /// text. This cache is separate from TrackViewB's, so each class loads its own copies.
        /// </summary>
        private static Typeface[] fonts = new Typeface[10];
        private static string[] fontPath = { "ARLRDBD.TTF", "BASKVILL.TTF", "GEORGIAI.TTF", "FELIXTI.TTF", "ALGER.TTF", "STENCIL.TTF", "ARLRDBD.TTF", "DIGITAL-7.TTF", "DDream.ttf", "TERM.TTF" };
        private float densityMultiplier;
        private float scaledPx;
        private float size;
        private float size1;

        /// <summary>
        /// The first call loads every font, so it needs a Context with these assets; an index
        /// outside 0–9 throws IndexOutOfRangeException.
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
            fontsLoaded = true;
        }

        public TrackViewC(Context context, ALTABEX mMap)
        {
            bearing = 0;
            this.mMap = mMap;
            IWindowManager winMan = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = winMan.DefaultDisplay;
            MyWidth = display.Width;
            MyHeight = display.Height;

            // Four dashboard images: the base panel, its overlay for the track panel, and the two
            // needle images that are drawn rotated about their centres.
            Stream strMap = context.Assets.Open("BP2.png");
            bMapMain = BitmapFactory.DecodeStream(strMap);
            strMap.Close();
            strMap = context.Assets.Open("BP2c.png");
            bMapMainC = BitmapFactory.DecodeStream(strMap);
            strMap.Close();
            strMap = context.Assets.Open("Soy2.png");
            bMapHeadingNeedle = BitmapFactory.DecodeStream(strMap);
            strMap.Close();
            strMap = context.Assets.Open("SpeedSoy2.png");
            bMapSpeedNeedle = BitmapFactory.DecodeStream(strMap);
            strMap.Close();


            // TBaseR2.png is decoded three times. bMapD stays unscaled as the source for
            // rescaling, while bMapGeo and bMapTInfo are replaced by scaled copies of it once
            // their text is measured.
            strMap = context.Assets.Open("TBaseR2.png");
            bMapD = BitmapFactory.DecodeStream(strMap);
            strMap.Close();
            strMap = context.Assets.Open("TBaseR2.png");
            bMapGeo = BitmapFactory.DecodeStream(strMap);
            strMap.Close();
            strMap = context.Assets.Open("TBaseR2.png");
            bMapTInfo = BitmapFactory.DecodeStream(strMap);
            strMap.Close();
            bitmapPaint = new Paint();
        }

        public void Draw(Canvas canvas)
        {
            // The pivots of the heading and speed dials: X on the canvas, Y below the top of the
            // bMapMain panel.
            int headingX = 118;
            int headingY = 81;
            int speedX = 1162;
            int speedY = 85;

            // The panel's bottom edge sits at y 800, so each panel-relative Y below is 800 −
            // bMapMain.Height plus an offset.
            canvas.DrawBitmap(bMapMain, 0, 800 - bMapMain.Height, bitmapPaint);
        	canvas.Save();
			// Rotates the heading needle by mapView.Heading degrees clockwise about the dial
			// pivot; the Restore after the draw undoes it before the speed text.
			canvas.Rotate((float)mMap.mapView.Heading, headingX,
                   800 - bMapMain.Height + headingY);
    
            // Subtracting half the needle size centres the image on the pivot so it spins in
            // place.
            canvas.DrawBitmap(bMapHeadingNeedle, headingX - bMapHeadingNeedle.Width / 2, 800 - bMapMain.Height + headingY - bMapHeadingNeedle.Height / 2, bitmapPaint);    
	        canvas.Restore();

            bitmapPaint.Color = Color.Black;
            bitmapPaint.TextSize = 15;

            bitmapPaint.SetTypeface(getTypeface(mMap.Context, 7));
            // Speed is shown with one decimal, right-aligned to width 2 with a trailing space, so
            // 12.34 gives 12.3 followed by a space. The baseline is 800 − 85 + 66 = 781 at x 1154,
            // measured from 800 rather than from the panel top.
            canvas.DrawText(String.Format("{0,2:N1} ", mMap.LOCSPEED), speedX - 20 + 12, 800 - speedY + 25+ 25+8+15-7, bitmapPaint);
            // The same text is drawn again one pixel right and down to thicken the digits.
            canvas.DrawText(String.Format("{0,2:N1} ", mMap.LOCSPEED), speedX - 20 + 12+1, 801 - speedY + 25+ 25+8+15-7, bitmapPaint);
        	canvas.Save();
				// The needle angle is LOCSPEED × 180 / 80 plus 3 degrees; the heading term is
				// multiplied by 0 and adds nothing. Speed 40 gives 90 + 3 = 93 degrees, and speed
				// 80 gives 183.
				canvas.Rotate((float)(mMap.LOCSPEED *180/80)+0*(float)mMap.mapView.Heading*2+3, speedX,
                   800 - bMapMain.Height + speedY);

			canvas.DrawBitmap(bMapSpeedNeedle, speedX - bMapSpeedNeedle.Width / 2, 800 - bMapMain.Height + speedY - bMapSpeedNeedle.Height / 2, bitmapPaint);
		    canvas.Restore();

         // The track panel needs mMap.drs set, text in any of the four track strings, and
         // ProVersion; otherwise only the base dashboard and the corner boxes are drawn.
         if (mMap.drs != null)
         {

             if ((mMap.TrackStr1.Length > 0) || (mMap.TrackStr2.Length > 0) || (mMap.TrackStr1b.Length > 0) || (mMap.TrackStr2b.Length > 0))
             {
                 
                 if (mMap.ProVersion)
                 {
                     // The overlay is drawn at the same position as the base panel.
                     canvas.DrawBitmap(bMapMainC, 0, 800 - bMapMain.Height, bitmapPaint);
                 
                            canvas.Save();
                         
                            // This translation and the horizontal stretch below, about 10.4%
                            // around (680, 690), apply to everything until the Restore after
                            // TrackStr1. The coordinates inside that span are before scaling.
                            canvas.Translate(25,0);

                            float scaleX = 1.1041666f;
                            float scaleY = 1f;
                            canvas.Scale(scaleX, scaleY, 680, 690);
                            RectF rs = new RectF(440,800-bMapMain.Height +50-30+5+4, 800, 30+bMapMain.Height-30+4);
                            // Only Left, Top and Width of these rectangles are read. StaticLayout
                            // wraps the text to the 360 px width and takes its height from its own
                            // lines.
                            rs = new RectF(440 + 1, 800 - bMapMain.Height + 50 - 30 + 5 + 4+1, 800+1, 30+bMapMain.Height-30+4+1);
                            bitmapPaint.TextSize = 18;
                            bitmapPaint.Color = Color.Black;
                            // TextPaint copies size and colour from bitmapPaint and then gets its
                            // own typeface.
                            TextPaint tp = new TextPaint(bitmapPaint);
                           tp.SetTypeface(getTypeface(mMap.Context, 7));

                            StaticLayout layout = new StaticLayout(mMap.TrackStr2, tp, (int)rs.Width(), Layout.Alignment.AlignCenter, 1.0F, 1.0F, false);

                            canvas.Save();
                            // A StaticLayout draws from the canvas origin, so translating to the
                            // rectangle's corner is what positions it.
                            canvas.Translate(rs.Left, rs.Top);
                            layout.Draw(canvas);
                            canvas.Restore();
                            // TrackStr2 was drawn first in black, one pixel down and right;
                            // drawing it here in dark blue at the exact spot leaves a shadow edge.
                            rs = new RectF(440, 800 - bMapMain.Height + 50 - 30 + 5 + 4, 800, 30 + bMapMain.Height - 30 + 4);
                            bitmapPaint.TextSize = 18;
                            bitmapPaint.Color = Color.DarkBlue;
                            tp = new TextPaint(bitmapPaint);
                            tp.SetTypeface(getTypeface(mMap.Context, 7));

                            layout = new StaticLayout(mMap.TrackStr2, tp, (int)rs.Width(), Layout.Alignment.AlignCenter, 1.0F, 1.0F, false);

                            canvas.Save();
                            canvas.Translate(rs.Left, rs.Top);
                            layout.Draw(canvas);
                            canvas.Restore();

                            // Clamped in place on mMap so that the fills below stay within their
                            // tracks.
                            if (mMap.TrackStepP < 0) mMap.TrackStepP = 0;
                            if (mMap.TrackStepP > 100) mMap.TrackStepP = 100;
                            if (mMap.TrackDistP < 0) mMap.TrackDistP = 0;
                            if (mMap.TrackDistP > 100) mMap.TrackDistP = 100;
                            if (mMap.TrackMinP < 0) mMap.TrackMinP = 0;
                            if (mMap.TrackMinP > 100) mMap.TrackMinP = 100;
                            Paint paint = new Paint();
                            paint.Alpha = 120;
                            paint.Color = Color.BlueViolet;
                            paint.StrokeWidth = 6;
                            // Step bar: a track from x 444 to 796, 352 px long, at panel top + 47.
                            // The fill covers 352 × TrackStepP / 100, so 50 gives 176 px ending at
                            // x 620.
                            canvas.DrawLine(444, 800 - bMapMain.Height + 50 - 30 + 5 + 4 + 16 + 2, 796, 800 - bMapMain.Height + 50 - 30 + 5 + 4 + 16 + 2, paint);
                            paint.Color = Color.AliceBlue;
                            paint.StrokeWidth = 4;
                            canvas.DrawLine(444, 800 - bMapMain.Height + 50 - 30 + 5 + 4 + 16 + 2, 444 + (int)(352 * mMap.TrackStepP / 100), 800 - bMapMain.Height + 50 - 30 + 5 + 4 + 16 + 2, paint);
                            paint.Color = Color.BlueViolet;
                            paint.StrokeWidth = 9;

                            // Vertical bar at x 438 for TrackDistP. The track runs from panel top
                            // + 92 up to + 39, and the fill rises from the bottom by 43 ×
                            // TrackDistP / 100; 50 gives 21 px after the int cast.
                            canvas.DrawLine(438, 800 - bMapMain.Height + 50 + 5 + 4 + 16 + 2+8+3+4, 438, 800 - bMapMain.Height + 50 - 5 + 4 + 16 + 2 + 8 + 3 + 4 - 43, paint);
                            paint.Color = Color.AliceBlue;
                            paint.StrokeWidth = 5;

                            canvas.DrawLine(438, 800 - bMapMain.Height + 50 + 5 + 4 + 16 + 2 + 8 + 3 + 4, 438, 800 - bMapMain.Height + 50 + 5 + 4 + 16 + 2 + 8 + 3 + 4 - (int)(43 * mMap.TrackDistP / 100), paint);
                            paint.Color = Color.BlueViolet;
                            paint.StrokeWidth = 9;

                            // The same vertical bar at x 801 shows TrackMinP.
                            canvas.DrawLine(801, 800 - bMapMain.Height + 50 + 5 + 4 + 16 + 2 + 8 + 3 + 4, 801, 800 - bMapMain.Height + 50 - 5 + 4 + 16 + 2 + 8 + 3 + 4 - 43, paint);
                            paint.Color = Color.AliceBlue;
                            paint.StrokeWidth = 5;

                            canvas.DrawLine(801, 800 - bMapMain.Height + 50 + 5 + 4 + 16 + 2 + 8 + 3 + 4, 801, 800 - bMapMain.Height + 50 + 5 + 4 + 16 + 2 + 8 + 3 + 4 - (int)(43 * mMap.TrackMinP / 100), paint);
                    
                            RectF r = new RectF(440, 800 - bMapMain.Height + 50 + -30 + 5 + 40 - 10, 800, 100+bMapMain.Height - 30 - 10);
                            bitmapPaint.TextSize = 12;
                            bitmapPaint.Color = Color.Black;
                            tp = new TextPaint(bitmapPaint);
                            // TrackStr2b uses 12 px TERM.TTF, wrapped and centred in the same 360
                            // px column, starting 55 px below the panel top.
                            tp.SetTypeface(getTypeface(mMap.Context, 9));

                            layout = new StaticLayout(mMap.TrackStr2b, tp, (int)r.Width(), Layout.Alignment.AlignCenter, 1.0F, 1.0F, false);

                            canvas.Save();
                            canvas.Translate(r.Left, r.Top);
                            layout.Draw(canvas);
                            canvas.Restore();

                            r = new RectF(350, 800 - bMapMain.Height + 50, 425, 100 + bMapMain.Height);
                            bitmapPaint.TextSize = 23;
                            bitmapPaint.Color = Color.Black;
                            tp = new TextPaint(bitmapPaint);
                            tp.SetTypeface(getTypeface(mMap.Context, 7));

                            // TrackStr1 goes in a 75 px column from x 350 to 425; AlignOpposite
                            // right-aligns left-to-right text so that it ends beside the track
                            // panel.
                            layout = new StaticLayout(mMap.TrackStr1, tp, (int)r.Width(), Layout.Alignment.AlignOpposite, 1.0F, 1.0F, false);

                            canvas.Save();
                            canvas.Translate(r.Left, r.Top);
                            layout.Draw(canvas);
                            canvas.Restore();

                            // Ends the outer translate and stretch, so TrackStr1b below is placed
                            // in plain canvas coordinates.
                            canvas.Restore();

                            r = new RectF(858, 800 - bMapMain.Height + 50, 925, 100 + bMapMain.Height);
                            bitmapPaint.TextSize = 23;
                            bitmapPaint.Color = Color.Black;
                            tp = new TextPaint(bitmapPaint);
                            tp.SetTypeface(getTypeface(mMap.Context, 7));

                            // TrackStr1b sits in a 67 px column from x 858 with normal alignment,
                            // which is left for left-to-right text.
                            layout = new StaticLayout(mMap.TrackStr1b, tp, (int)r.Width(), Layout.Alignment.AlignNormal, 1.0F, 1.0F, false);

                            canvas.Save();
                            canvas.Translate(r.Left, r.Top);
                            layout.Draw(canvas);
                            canvas.Restore();
                }
            }
         }
            // Geocoding box in the top-left corner. Its background is rescaled from the unscaled
            // bMapD to the text width plus 40 px, and the text is drawn even without a background
            // bitmap. Index 4 is ALGER.TTF.
            if (mMap.GeoCodingVisible && (mMap.GeoCodingStr.Length > 0))
            {
                bitmapPaint.Color = Color.Black;
                bitmapPaint.TextSize = 16;
                bitmapPaint.SetTypeface(getTypeface(mMap.Context, 4));

                size = bitmapPaint.MeasureText(mMap.GeoCodingStr);

                if (bMapGeo != null)
                {
                    if (size + 40 != bMapGeo.Width)
                        bMapGeo = Bitmap.CreateScaledBitmap(bMapD, (int)size + 40, 48, true);
                    canvas.DrawBitmap(bMapGeo, 0, 0, bitmapPaint);
                }
                canvas.DrawText(mMap.GeoCodingStr, 20, 32, bitmapPaint);
            }
            // Trip info has no visibility flag here. It is drawn whenever TInfoStr has text, in a
            // box at y 58 with baseline 90, below the geocoding strip.
            if ((mMap.TInfoStr.Length > 0))
            {
                bitmapPaint.Color = Color.Black;
                bitmapPaint.TextSize = 16;
                bitmapPaint.SetTypeface(getTypeface(mMap.Context, 4));

                size = bitmapPaint.MeasureText(mMap.TInfoStr);

                if (bMapTInfo != null)
                {
                    if (size + 40 != bMapTInfo.Width)
                        bMapTInfo = Bitmap.CreateScaledBitmap(bMapD, (int)size + 40, 48, true);
                    canvas.DrawBitmap(bMapTInfo, 0, 58, bitmapPaint);
                }
                canvas.DrawText(mMap.TInfoStr, 20, 90, bitmapPaint);
            }

        }
    }


}
