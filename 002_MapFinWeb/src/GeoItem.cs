/*
 * Shows one result as a panel of labelled lines: name, second name, latitude/longitude and
 * distance. The lines sit at fixed pixel positions on a blue-violet background, with a "View On
 * Map" checkbox below them. Fonts come from a static cache for this class that holds two asset
 * fonts and is filled on the first getTypeface call. The checkbox state is copied into the public
 * ViewOnMap field when a touch on the panel begins.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System;
using Android.Hardware;
using Android.Graphics.Drawables;
using Android.Graphics;
using System.Runtime;

namespace MapFinWeb
{
	public class GeoItem: AbsoluteLayout
	{
		Context cnt;
		/// <summary>
		/// Stored from the constructor's no argument.
		/// </summary>
		int ItemNo;
		public static int FONT_NAME_1 = 0;
		public static int FONT_NAME_2 = 1;
		public static int FONT_NAME_3 = 2;
		private static int NUM_OF_CUSTOM_FONTS = 2;
		private static bool fontsLoaded = false;
		private static Typeface[] fonts = new Typeface[NUM_OF_CUSTOM_FONTS];
		private static string[] fontPath = {
        "ARLRDBD.TTF",
        "BASKVILL.TTF",
        "GEORGIAI.TTF"
    };

		CheckBox chv;
		public bool ViewOnMap;
		ALTABEX mMap;

		protected override void  DispatchDraw (Android.Graphics.Canvas canvas)
		{
			base.DispatchDraw (canvas);
		}

		protected override void  OnLayout (bool changed, int l, int t, int r, int b)
		{
			base.OnLayout (changed, l, t, r, b);
		}

		public static Typeface getTypeface(Context context, int fontIdentifier) {
			if (!fontsLoaded) {
				loadFonts(context);
			}

			// Only identifiers 0 and 1 are backed by a loaded font; any higher value throws, as
			// the array holds two.
			return fonts[fontIdentifier];
		}

		private static void loadFonts(Context context) {
			// Only the first NUM_OF_CUSTOM_FONTS paths are loaded; the third font file is not.
			for (int i = 0; i < NUM_OF_CUSTOM_FONTS; ++i) {
				fonts[i] = Typeface.CreateFromAsset(context.Assets, fontPath[i]);
			}
			fontsLoaded = true;
		}

		/// <summary>
		/// Each view is added with an absolute (width, height, x, y) box. Labels sit at x 25 in
		/// font 1, and values are indented to x 35 (the first name to x 53) in font 0. Rows run
		/// every 20 to 25 pixels from y 20 down to the checkbox at y 180.
		/// </summary>
		public GeoItem (Android.Content.Context context, int no, string Name1, string Name2, double Lat, double Lon, double Dist, ALTABEX mMap) : base (context)
		{ 
			int w, h;
			this.mMap = mMap;
			cnt = context;
			ItemNo = no;
			IWindowManager windowManager = context.GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
			Display display = windowManager.DefaultDisplay;
			w = display.Width;
			h = display.Height;
			TextView bt1 = new TextView (context);
			AbsoluteLayout.LayoutParams bls = new AbsoluteLayout.LayoutParams (1280, 40, 25, 20);
			bt1.Text = "Name:";
			bt1.Typeface = getTypeface (Context, FONT_NAME_2);
			this.AddView (bt1, bls);
			TextView bt2 = new TextView (context);
			AbsoluteLayout.LayoutParams bls1 = new AbsoluteLayout.LayoutParams (1280, 40, 53, 45);
			bt2.Text = Name1;
			bt2.Typeface = getTypeface (Context, FONT_NAME_1);
			this.AddView (bt2, bls1);
			TextView bt2a = new TextView (context);
			AbsoluteLayout.LayoutParams bls1a = new AbsoluteLayout.LayoutParams (1280, 40, 35, 65);
			bt2a.Text = Name2;
			bt2a.Typeface = getTypeface (Context, FONT_NAME_1);
			this.AddView (bt2a, bls1a);

			TextView bt3 = new TextView (context);
			AbsoluteLayout.LayoutParams bls2 = new AbsoluteLayout.LayoutParams (1280, 40, 25, 90);
			bt3.Text = "Latitude/Longitude:";
			bt3.Typeface = getTypeface (Context, FONT_NAME_2);
			this.AddView (bt3, bls2);
			TextView bt4 = new TextView (context);
			AbsoluteLayout.LayoutParams bls3 = new AbsoluteLayout.LayoutParams (1280, 40, 35, 110);
			// Joined with a slash using the current culture's number format, e.g. Lat 60.17 and
			// Lon 24.94 give "60.17/24.94" where the decimal separator is a point.
			bt4.Text = Lat.ToString () + "/" + Lon.ToString ();
			bt4.Typeface = getTypeface (Context, FONT_NAME_1);
			this.AddView (bt4, bls3);

			TextView bt5 = new TextView (context);
			AbsoluteLayout.LayoutParams bls4 = new AbsoluteLayout.LayoutParams (1280, 40, 25, 135);
			bt5.Text = "Distance:";
			bt5.Typeface = getTypeface (Context, FONT_NAME_2);
			this.AddView (bt5, bls4);
			TextView bt6 = new TextView (context);
			AbsoluteLayout.LayoutParams bls5 = new AbsoluteLayout.LayoutParams (1280, 40, 35, 155);
			// No fixed number of decimals is applied here, unlike the three-decimal form that
			// GeoItemP builds for the same value.
			bt6.Text = Dist.ToString ();
			bt6.Typeface = getTypeface (Context, FONT_NAME_1);
			this.AddView (bt6, bls5);

			chv = new CheckBox (context);
			chv.Text = "View On Map";
			// The box starts unticked; ViewOnMap keeps its default false until the first touch.
			chv.Checked = false;
			AbsoluteLayout.LayoutParams bls7 = new AbsoluteLayout.LayoutParams (1280, 40, 35, 180);
			this.AddView (chv, bls7);

			// Set after all children are added; it colours the whole panel area behind them.
			this.SetBackgroundColor (Android.Graphics.Color.BlueViolet);

		}

		/// <summary>
		/// Only a Down action is acted on. The event is then always passed to the base handler, and
		/// its result is returned.
		/// </summary>
		public override bool OnTouchEvent (MotionEvent e)
		{
			MotionEventActions action = e.Action;
			switch (action) {
			case MotionEventActions.Down:
				// ViewOnMap is copied from the checkbox only when a touch starts, so it holds the state
				// from before the tap and stays unchanged when the box is set in code.
				ViewOnMap = chv.Checked;
				break;
			}

			return base.OnTouchEvent (e);
		}


	}
}
