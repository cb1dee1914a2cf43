/*
 * Builds a panel from a bitmap strip in the app assets, with one line of text over it; callers
 * fill in the text through the public tx field. Fonts come from a static cache for this class,
 * which is loaded in full on the first getTypeface call.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.IO;
using Android.Hardware;
using Android.Graphics.Drawables;
using Android.Graphics;
using System.Runtime;
using Android.Util;

namespace MapFinWeb
{
	public class TrackView: AbsoluteLayout
	{
		private Context cnt;
		public static int FONT_NAME_1 = 0;
		public static int FONT_NAME_2 = 1;
		public static int FONT_NAME_3 = 2;
		private static int NUM_OF_CUSTOM_FONTS = 5;
		private static bool fontsLoaded = false;
		/// <summary>
		/// Eight slots, matching the eight file names and the loop bound in loadFonts rather than
		/// NUM_OF_CUSTOM_FONTS.
		/// </summary>
		private static Typeface[] fonts = new Typeface[NUM_OF_CUSTOM_FONTS + 3];
		private static string[] fontPath = {
        "ARLRDBD.TTF",
        "BASKVILL.TTF",
        "GEORGIAI.TTF",
		"FELIXTI.TTF", //3
		"ALGER.TTF",// 4
		"STENCIL.TTF", //5
		"ARLRDBD.TTF", //6
		"DIGITAL-7.TTF"
    };
		public TextView tx;
		ALTABEX mMap;
		public string Name1;
		public double Long, Lat;

		protected override void DispatchDraw (Android.Graphics.Canvas canvas)
		{
			base.DispatchDraw (canvas);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			base.OnLayout (changed, l, t, r, b);
		}

		/// <summary>
		/// Returns a cached font by index 0 to 7. The first call, from any instance, loads every
		/// entry from that context's assets.
		/// </summary>
		public static Typeface getTypeface (Context context, int fontIdentifier)
		{
			if (!fontsLoaded) {
				loadFonts (context);
			}

			return fonts [fontIdentifier];
		}

		private static void loadFonts (Context context)
		{
			// The literal 8 loads every entry, including index 7, the font the constructor uses.
			for (int i = 0; i < 8; ++i) {
				fonts [i] = Typeface.CreateFromAsset (context.Assets, fontPath [i]);
			}
			fontsLoaded = true;
		}


		public TrackView (Android.Content.Context context, ALTABEX mMap) : base (context)
		{ 
			this.mMap = mMap;
			cnt = context;

			IWindowManager windowManager = context.GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
			Display display = windowManager.DefaultDisplay;
			int w = display.Width;
			int h = display.Height;
			Stream stream = Context.Assets.Open ("PanelS2.png");
			Bitmap bitmap = BitmapFactory.DecodeStream (stream);
			stream.Close ();
			// Scaled to 847x48 but shown in a 790x43 box at the origin.
			Bitmap bmp = Bitmap.CreateScaledBitmap (bitmap, 847, 48, true);
			Drawable d = new BitmapDrawable (bmp);
			ImageView imageView1 = new ImageView (context);
			AbsoluteLayout.LayoutParams bls = new AbsoluteLayout.LayoutParams (790, 43, 0, 0);
			imageView1.SetImageBitmap (bmp);
			this.AddView (imageView1, bls);

			tx = new TextView (context);
			AbsoluteLayout.LayoutParams bls1 = new AbsoluteLayout.LayoutParams (790, 48, 35, 11);
			// Index 7 is filled only because loadFonts runs past NUM_OF_CUSTOM_FONTS up to 8.
			tx.Typeface = getTypeface (Context, 7);
			// The size is in raw pixels, so it does not follow the device's font scale setting.
			tx.SetTextSize (ComplexUnitType.Px, 23);
			tx.Text = "";
			tx.SetTextColor (Android.Graphics.Color.Black);
			this.AddView (tx, bls1);

						


		}

	}
}
