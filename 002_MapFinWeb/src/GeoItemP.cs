/*
 * Shows one search result as a translucent row: a checkbox, the formatted distance with both
 * names, and optional Call and Web buttons, all sized by mMap's scale factors. Ticking the box,
 * when mMap.ProVersion is set, builds a POI from the stored names and coordinates. That POI is
 * recorded in mMap.poiData and added to the first overlay of both mapView and mapViewD. Unticking
 * hides it in poiData and removes it from both overlays. The buttons start dial and view intents
 * through mMap.Context.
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
	public class GeoItemP: AbsoluteLayout
	{
		Context cnt;
		int ItemNo;
		public static int FONT_NAME_1 = 0;
		public static int FONT_NAME_2 = 1;
		public static int FONT_NAME_3 = 2;
		private static int NUM_OF_CUSTOM_FONTS = 3;
		private static bool fontsLoaded = false;
		private static Typeface[] fonts = new Typeface[NUM_OF_CUSTOM_FONTS];
		private static string[] fontPath = {
        "ARLRDBD.TTF",
        "BASKVILL.TTF",
        "GEORGIAI.TTF"
    };

		public CheckBox chv;
		public bool ViewOnMap;
		ALTABEX mMap;
		public string Name1, Name2;
		public double Long, Lat;
		public string Phone;
		public string Web;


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

			return fonts[fontIdentifier];
		}

		private static void loadFonts(Context context) {
			for (int i = 0; i < NUM_OF_CUSTOM_FONTS; ++i) {
				fonts[i] = Typeface.CreateFromAsset(context.Assets, fontPath[i]);
			}
			fontsLoaded = true;
		}

		/// <summary>
		/// Phone and Web must not be null, since their Length is read. An empty string leaves out
		/// the matching button.
		/// </summary>
		public GeoItemP (Context context, int no, string Name1, string Name2, double Lat, double Lon, double Dist, string Phone, string Web, ALTABEX mMap) : base (context)
		{ 
			int w, h;
			this.mMap = mMap;
			cnt = context;
			ItemNo = no;
			this.Name1 = Name1;
			this.Name2 = Name2;
			this.Long = Lon;
			this.Lat = Lat;
			IWindowManager windowManager = context.GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
			Display display = windowManager.DefaultDisplay;
			this.Phone = Phone;
			this.Web = Web;
			w = display.Width;
			h = display.Height;

			chv = new CheckBox (context);
			AbsoluteLayout.LayoutParams bls6 = new AbsoluteLayout.LayoutParams (480, 100, -5, 0);

			String sUnit = " (km)";
			chv.Text = "";
			chv.Checked = false;
			chv.SetMaxLines (2);
			this.AddView (chv, bls6);
			chv.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs> (chv_CheckedChange);



			TextView bt4a = new TextView (context);
			// N3 gives three decimals with group separators, e.g. 3.14159 becomes "3.142" and
			// 1234.5 becomes "1,234.500" in an English culture. The width of 2 only pads values
			// shorter than two characters.
			String sDist = string.Format ("{0,2:N3}", Dist);

			AbsoluteLayout.LayoutParams bls4d = new AbsoluteLayout.LayoutParams ((int) (282 * mMap.dScaleFactorX), (int)(100 * mMap.dScaleFactorY), (int) (40 * mMap.dScaleFactorX) + 5, (int) (5 * mMap.dScaleFactorY));
			bt4a.Text = sDist + sUnit + " " + Name1 + " -- " + Name2;
			bt4a.SetMaxLines (4);
			bt4a.Typeface = getTypeface (Context, FONT_NAME_3);
			bt4a.SetTextColor (Android.Graphics.Color.Black);
			this.AddView (bt4a, bls4d);

			TextView bt4b = new TextView (context);
			// Added after bt4a and offset one pixel up and left of it. The blue distance is
			// therefore drawn over the start of the black line, which begins with the same text.
			bls4d = new AbsoluteLayout.LayoutParams ((int) (242 * mMap.dScaleFactorX), (int) (100 * mMap.dScaleFactorY), (int) (40 * mMap.dScaleFactorX) - 1 + 5, (int) (5 * mMap.dScaleFactorY) - 1);
			bt4b.Text = sDist + sUnit;
			bt4b.Typeface = getTypeface (Context, FONT_NAME_3);
			bt4b.SetTextColor (Android.Graphics.Color.Blue);
			this.AddView (bt4b, bls4d);

			this.SetBackgroundColor (Android.Graphics.Color.CornflowerBlue);
			// Alpha 80 out of 255 leaves the background mostly transparent.
			this.Background.SetAlpha (80);
			if (Phone.Length > 0) {
				Button bt1 = new Button (context);
				bt1.Text = "Call";
				AbsoluteLayout.LayoutParams bls1 = new AbsoluteLayout.LayoutParams (60, 34, (int)(350 * mMap.dScaleFactorX) - 60, (int)(50 * mMap.dScaleFactorY));
				this.AddView (bt1, bls1);
				bt1.Click += new EventHandler (tbp_Click);
			}
			if (Web.Length > 0) {
				Button bt1 = new Button (context);
				bt1.Text = "Web";
				// With scale 1 and a phone number, Call spans x 290 to 350. Web gets 362-60-60-5-9
				// = 228 and ends at 288, just left of Call. Without a phone number, Web moves to
				// 288.
				AbsoluteLayout.LayoutParams bls1 = new AbsoluteLayout.LayoutParams (60, 34, (int)(362 * mMap.dScaleFactorX) - 60 - 60 * (Phone.Length > 0 ? 1 : 0) - 5 - 9, (int)(50 * mMap.dScaleFactorY));
				this.AddView (bt1, bls1);
				bt1.Click += new EventHandler (tbw_Click);
			}

		}
		void tbw_Click (object sender, EventArgs e)
		{
			Intent myIntent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (Web));
			mMap.Context.StartActivity (myIntent);
		}

		void tbp_Click (object sender, EventArgs e)
		{
			Android.Net.Uri telUri = Android.Net.Uri.Parse ("tel:" + Phone);
			Intent intent = new Intent (Intent.ActionDial, telUri);
			mMap.Context.StartActivity (intent);
		}

		void chv_CheckedChange (object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			ViewOnMap = chv.Checked;
			// In the free edition the check state still changes and ViewOnMap is updated, but no
			// waypoint is added or removed.
			if ((!mMap.ProVersion)) {
				Toast.MakeText (mMap.Context, "Related Waypoint will be Created and Displayed in Pro version Only!", ToastLength.Long).Show ();
				return;
			}
			POI p2;
			if (ViewOnMap) {
				// The id is Long*Lat, e.g. 24.94 * 60.17 ≈ 1500.6. The name falls back to Name2
				// when Name1 is blank after trimming.
				POI p1 = new POI (Long * Lat, Name1.Trim ().Length < 1 ? Name2 : Name1, Long, Lat, true, "You are near " + Name1.Trim (), "", Phone, Web);
				mMap.poiData.addPOI (p1.getID (), p1.getName (), p1.getLongitude (), p1.getLatitude (), p1.visible, "", "", Phone, Web);
				mMap.mapView.SetGPSStatus (0, 0);
				mMap.mapView.setSeekLocation (p1.getLongitude (), p1.getLatitude ());
				((POIOverlay)mMap.mapView.overlays [0]).addPoint (p1);
				mMap.mapView.Invalidate ();
				((POIOverlay)mMap.mapViewD.overlays [0]).addPoint (p1);
				mMap.mapViewD.Invalidate ();
			} else {
				// Rebuilt from the same fields, so it carries the same id as the POI added on
				// ticking; that id is what setPointVisible receives.
				p2 = new POI (Long * Lat, Name1.Trim ().Length < 1 ? Name2 : Name1, Long, Lat, false, "You are near " + Name1.Trim (), "", Phone, Web);
				mMap.poiData.setPointVisible (p2.getID (), false);
				((POIOverlay)mMap.mapView.overlays [0]).remPoint (p2);
				mMap.mapView.Invalidate ();
				((POIOverlay)mMap.mapViewD.overlays [0]).remPoint (p2);
				mMap.mapViewD.Invalidate ();
			}
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			return base.OnTouchEvent (e);
		}




	}
}
