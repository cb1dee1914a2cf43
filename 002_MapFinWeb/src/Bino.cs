/*
 * Shows a scrollable screen of place entries. The Bino activity fills its window with an
 * AbsoluteLayout holding a BinoViewS scroll view the size of the display. That scroll view holds
 * one BinoResZ, which places two GeoItemZ entries with fixed values one under the other. Each
 * GeoItemZ lays out its labels, values and a checkbox at fixed pixel positions, and draws the text
 * in two fonts loaded from the app's assets. It copies the checkbox state to its public ViewOnMap
 * field when a touch begins on the entry.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Database;
using Android.Locations;

namespace MapFinWeb
{
	[Activity (Label = "Bino")]			
	public class Bino : Activity
		{
			private AbsoluteLayout al;
			private BinoViewS mBino;
			private AbsoluteLayout.LayoutParams _layoutParamsLandscape;
			private LinearLayout.LayoutParams _llp;

			protected override void OnCreate (Bundle bundle)
			{
				base.OnCreate (bundle);
				// Every class here reads the display size from the window manager, so each view is
				// sized in pixels to the full screen rather than to its parent.
				IWindowManager window = BaseContext.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				Android.Views.Display display = window.DefaultDisplay;
				int width = display.Width;
  				int height = display.Height;
				al = new AbsoluteLayout (this);
				AbsoluteLayout.LayoutParams _layoutParamsPortrait = new AbsoluteLayout.LayoutParams(width, height, 200, 200);
				SetContentView (al, _layoutParamsPortrait);
				mBino = new BinoViewS (this);
				AbsoluteLayout.LayoutParams _mLPLandscape = new AbsoluteLayout.LayoutParams(width, height, 0, 0);
				al.AddView(mBino, _mLPLandscape);
			}
			protected override void OnResume()
			{
				base.OnResume();		
			}
		}
		public class BinoViewS : ScrollView
		{
			public BinoViewS(Android.Content.Context context) : base(context) {
				IWindowManager window = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				Android.Views.Display display = window.DefaultDisplay;
				int width = display.Width;
				int height = display.Height;
				BinoResZ mMainLayout = new BinoResZ (this.Context);
				FrameLayout.LayoutParams _mLPLandscape = new FrameLayout.LayoutParams(width, height);
				this.AddView (mMainLayout, _mLPLandscape);
			}
		}
		public class BinoResZ : AbsoluteLayout
		{
			public BinoResZ(Android.Content.Context context) : base(context) {
				IWindowManager window = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				Android.Views.Display display = window.DefaultDisplay;
				int width = display.Width;
				int height = display.Height;

				// Each entry is 220 pixels tall, which is where its checkbox row ends (180 + 40).
				// The second entry starts at 225, leaving a 5 pixel gap.
				GeoItemZ  a1 = new GeoItemZ(context, 1, "Koba", "Gandhinagar,Koba", 23.02, 72.37, 210 );
				AbsoluteLayout.LayoutParams _l1 = new AbsoluteLayout.LayoutParams(width, 220, 0, 0);
				this.AddView (a1, _l1);

				GeoItemZ  a2 = new GeoItemZ(context, 2, "Kzoba", "Gzaznzdhinagar,Koba", 23.02, 72.37, 210 );
				AbsoluteLayout.LayoutParams _l2 = new AbsoluteLayout.LayoutParams(width, 220, 0, 225);
				this.AddView (a2, _l2);
			
			}
		}
		
		/// <summary>
		/// One place entry with labels and values in custom fonts, plus a View On Map checkbox
		/// whose state is copied to ViewOnMap on touch.
		/// </summary>
		public class GeoItemZ : AbsoluteLayout
		{
			public int FONT_NAME_1 = 0;
			public int FONT_NAME_2 = 1;
			public int FONT_NAME_3 = 2;
			private int NUM_OF_CUSTOM_FONTS = 2;
			/// <summary>
			/// There is one slot per file in fontPath: slot 0 is ARLRDBD.TTF and slot 1 is
			/// BASKVILL.TTF, matching FONT_NAME_1 and FONT_NAME_2.
			/// </summary>
			private Typeface[] fonts = new Typeface[2];
			private string[] fontPath = new string[] { 
			"ARLRDBD.TTF", 
			"BASKVILL.TTF"};

			/// <summary>
			/// The fonts and this flag belong to the instance, so every GeoItemZ loads its own
			/// copies from assets on first use.
			/// </summary>
			private bool fontsLoaded;
			public bool ViewOnMap = false;
			private Android.Content.Context cnt;
			private int ItemNo;

			/// <summary>
			/// Loads both fonts on the first call, then returns the slot named by fontIdentifier;
			/// only indexes 0 and 1 are filled.
			/// </summary>
			public Typeface getTypeface(Android.Content.Context context, int fontIdentifier) {
				if (!fontsLoaded) {
					loadFonts(context);
				}
				return fonts [fontIdentifier];
			}
			/// <summary>
			/// Reads the first NUM_OF_CUSTOM_FONTS entries of fontPath from the context's assets.
			/// The flag is set only after every load has returned.
			/// </summary>
			private void loadFonts(Android.Content.Context context) {
				for (int i = 0; i < NUM_OF_CUSTOM_FONTS; i++) {
					fonts[i] = Typeface.CreateFromAsset(context.Assets, fontPath[i]); 
				}
				fontsLoaded = true;
			}

			private CheckBox chv;
			/// <summary>
			/// Name1 and Name2 fill the two name rows, Lat and Lon share one row, and Dist fills
			/// the distance row; no is kept in ItemNo.
			/// </summary>
			public GeoItemZ(Android.Content.Context context, int no, string Name1, string Name2, double Lat, double Lon, double Dist) : base(context) {
				cnt = context;
				ItemNo = no;
				IWindowManager window = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				Android.Views.Display display = window.DefaultDisplay;
				int width = display.Width;
				int height = display.Height;
				TextView tv1 = new TextView(context);
				// Labels sit at x = 20 and values at x = 30. Each row box is 40 pixels high, but
				// rows start only 20 to 25 pixels apart.
				AbsoluteLayout.LayoutParams _lpTv1 = new AbsoluteLayout.LayoutParams(width, 40, 20, 20);
				tv1.Text = "Name:";
				// Labels use slot 1 (BASKVILL.TTF) and values use slot 0 (ARLRDBD.TTF); this first
				// call triggers loadFonts.
				tv1.Typeface = getTypeface (base.Context, FONT_NAME_2);
				this.AddView (tv1, _lpTv1);
				
				TextView tv11 = new TextView(context);
				AbsoluteLayout.LayoutParams _mlp1 = new AbsoluteLayout.LayoutParams(width, 40, 30, 45);
				tv11.Text = Name1;
				tv11.Typeface = getTypeface (base.Context, FONT_NAME_1);
				this.AddView (tv11, _mlp1);
				
				TextView tv12 = new TextView(context);
				AbsoluteLayout.LayoutParams _lpTv12 = new AbsoluteLayout.LayoutParams(width, 40, 30, 65);
				tv12.Text = Name2;
				tv12.Typeface = getTypeface (base.Context, FONT_NAME_1);
				this.AddView (tv12, _lpTv12);
				
				TextView tv13 = new TextView(context);
				AbsoluteLayout.LayoutParams _lpTv13 = new AbsoluteLayout.LayoutParams(width, 40, 20, 90);
				tv13.Text = "Latitude/Longitude:";
				tv13.Typeface = getTypeface (base.Context, FONT_NAME_2);
				this.AddView (tv13, _lpTv13);
				
				TextView tv14 = new TextView(context);
				AbsoluteLayout.LayoutParams _mlp2 = new AbsoluteLayout.LayoutParams(width, 40, 30, 110);
				// Formatted with the current culture, so 23.02 and 72.37 show as "23.02/72.37", or
				// with comma decimals in some locales.
				tv14.Text = Lat.ToString()+"/"+Lon.ToString();
				tv14.Typeface = getTypeface (base.Context, FONT_NAME_1);
				this.AddView (tv14, _mlp2);
				
				TextView tv15 = new TextView(context);
				AbsoluteLayout.LayoutParams _lpTv15 = new AbsoluteLayout.LayoutParams(width, 40, 20, 135);
				tv15.Text = "Distance:";
				tv15.Typeface = getTypeface (base.Context, FONT_NAME_2);
				this.AddView (tv15, _lpTv15);
				
				TextView tv16 = new TextView(context);
				AbsoluteLayout.LayoutParams _mlp3 = new AbsoluteLayout.LayoutParams(width, 40, 30, 155);
				tv16.Text = Dist.ToString();
				tv16.Typeface = getTypeface (base.Context, FONT_NAME_1);
				this.AddView (tv16, _mlp3);

				chv = new CheckBox (context);
				AbsoluteLayout.LayoutParams _chv1 = new AbsoluteLayout.LayoutParams(width, 40, 30, 180);
				chv.Text = "View On Map";
				// Starts unchecked, matching the initial ViewOnMap value of false.
				chv.Checked = false;
				this.AddView (chv, _chv1);

				this.SetBackgroundColor(Android.Graphics.Color.BlueViolet);
			}
			/// <summary>
			/// ViewOnMap takes the checkbox state seen when a touch starts on this entry, not changes
			/// made afterwards.
			/// </summary>
			public override bool OnTouchEvent (MotionEvent e)
			{
				MotionEventActions mAction = e.Action;
				switch (mAction) {
				case MotionEventActions.Down:
					ViewOnMap = chv.Checked;
					break;
				default:
					break;
				}
				// Returns the base result, so AbsoluteLayout decides whether later events of the
				// same gesture reach this view.
				return base.OnTouchEvent (e);
			}
		}

}
