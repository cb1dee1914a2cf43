/*
 * Builds a fixed-position banner: a bitmap strip loaded from the app assets, with one line of text
 * laid over it. Callers fill in that text through the public tx field. Fonts come from a static
 * cache for this class, which loads every listed asset font on the first getTypeface call and
 * serves later calls from the array.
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
	public class GeoCodingView: AbsoluteLayout
	{
		private Context cnt;
		public static int FONT_NAME_1 = 0;
		public static int FONT_NAME_2 = 1;
		public static int FONT_NAME_3 = 2;
		private static int NUM_OF_CUSTOM_FONTS = 7;
		private static bool fontsLoaded = false;
		private static Typeface[] fonts = new Typeface[NUM_OF_CUSTOM_FONTS];
		private static string[] fontPath = {
        "ARLRDBD.TTF",
        "BASKVILL.TTF",
        "GEORGIAI.TTF",
		"FELIXTI.TTF", //3
		"ALGER.TTF",// 4
		"STENCIL.TTF", //5
		"ARLRDBD.TTF" //6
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
		/// Returns a cached font by array index. The first call for this class, from any instance,
		/// fills the whole cache from the given context's assets. Valid indices are 0 to 6.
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
			// The bound must match both the array length and the number of file names.
			for (int i = 0; i < NUM_OF_CUSTOM_FONTS; ++i) {
				fonts [i] = Typeface.CreateFromAsset (context.Assets, fontPath [i]);
			}
			fontsLoaded = true;
		}


		public GeoCodingView (Android.Content.Context context, ALTABEX mMap) : base (context)
		{ 
			this.mMap = mMap;
			cnt = context;

			Stream stream = Context.Assets.Open ("TBaseR2.png");
			Bitmap bitmap = BitmapFactory.DecodeStream (stream);
			stream.Close ();
			// The bitmap is scaled to 880x48 but placed in a 926x43 box that starts at x -96, so
			// its left 96 pixels fall outside this layout.
			Bitmap bmp = Bitmap.CreateScaledBitmap (bitmap, 880, 48, true);
			Drawable d = new BitmapDrawable (bmp);
			ImageView imageView1 = new ImageView (context);
			AbsoluteLayout.LayoutParams bls = new AbsoluteLayout.LayoutParams (926, 43, -96, 0);
			imageView1.SetImageBitmap (bmp);
			this.AddView (imageView1, bls);

			tx = new TextView (context);
			AbsoluteLayout.LayoutParams bls1 = new AbsoluteLayout.LayoutParams (790, 48, 10, 10);
			// Index 6 is the last of the seven loaded fonts.
			tx.Typeface = getTypeface (Context, 6);
			// The size is in raw pixels, so it does not follow the device's font scale setting.
			tx.SetTextSize (ComplexUnitType.Px, 17);
			tx.Text = "";
			tx.SetTextColor (Android.Graphics.Color.Black);
			this.AddView (tx, bls1);



		}

	}
}
