/*
 * Builds a banner from a bitmap strip with one line of text over it; callers write the text
 * through the public tx field. Fonts come from a static cache for this class. All seven entries
 * are loaded on the first getTypeface call, from whichever context makes that call.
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
	public class TripInfoView : AbsoluteLayout
	{
		private Context cnt;
		public TextView tx;
		ALTABEX mMap;
		public string Name1;
		public double Long, Lat;

		public static int FONT_NAME_1 = 0;
		public static int FONT_NAME_2 = 1;
		public static int FONT_NAME_3 = 2;
		private static int NUM_OF_CUSTOM_FONTS = 7;
		private static bool fontsLoaded = false;
		/// <summary>
		/// Sized from NUM_OF_CUSTOM_FONTS, which equals the number of file names, so the loop loads
		/// all seven.
		/// </summary>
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

		protected override void DispatchDraw (Android.Graphics.Canvas canvas)
		{
			base.DispatchDraw (canvas);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			base.OnLayout (changed, l, t, r, b);
		}

		/// <summary>
		/// Returns a cached font by index 0 to 6; the constructor uses index 6.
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
			for (int i = 0; i < NUM_OF_CUSTOM_FONTS; ++i) {
				fonts [i] = Typeface.CreateFromAsset (context.Assets, fontPath [i]);
			}
			fontsLoaded = true;
		}

		public TripInfoView (Android.Content.Context context, ALTABEX mMap) : base (context)
		{ 
			this.mMap = mMap;
			cnt = context;

			IWindowManager windowManager = context.GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
			Display display = windowManager.DefaultDisplay;
			int w = display.Width;
			int h = display.Height;
			Stream stream = Context.Assets.Open ("TBaseR2.png");
			Bitmap bitmap = BitmapFactory.DecodeStream (stream);
			stream.Close ();
			// Scaled to 680x48 without filtering, then shown in a 630x43 box at the origin.
			Bitmap bmp = Bitmap.CreateScaledBitmap (bitmap, 680, 48, false);
			Drawable d = new BitmapDrawable (bmp);
			ImageView imageView1 = new ImageView (context);
			AbsoluteLayout.LayoutParams bls = new AbsoluteLayout.LayoutParams (630, 43, 0, 0);
			imageView1.SetImageBitmap (bmp);
			this.AddView (imageView1, bls);

			tx = new TextView (context);
			// The text box is 790 pixels wide, wider than the 630-pixel image behind it, and
			// starts 10 pixels in from the top-left corner.
			AbsoluteLayout.LayoutParams bls1 = new AbsoluteLayout.LayoutParams (790, 48, 10, 10);
			tx.Typeface = getTypeface (Context, 6);
			// The size is in pixel units, so it ignores the user's font scale.
			tx.SetTextSize (ComplexUnitType.Px, 16);
			tx.Text = "";
			tx.SetTextColor (Android.Graphics.Color.Black);
			this.AddView (tx, bls1);



		}

	}
}
