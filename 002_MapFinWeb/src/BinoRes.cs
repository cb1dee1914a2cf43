/*
 * Shows a search-results panel over the map. BinoRes is a translucent absolute layout holding a
 * header label, a Close button and a BinoView scroller. That scroller wraps a BinoGroup with one
 * GeoItemP row per entry in mMap.bpanel. BinoRes draws its children shrunk by the map's
 * dScaleFactorX and dScaleFactorY and scales touch coordinates up by the same factors. Children
 * placed at scaled positions therefore appear at unscaled screen positions and still receive their
 * taps. Close calls mMap.Restore3DViewState and then hides the panel.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;

using System;
using System.Linq;
using System.IO;

namespace MapFinWeb
{
	public class BinoRes : AbsoluteLayout
    {
		public new ALTABEX mMap;
		public BinoView mBino;

		/// <summary>
		/// Draws the children at 1/dScaleFactor size: with dScaleFactorX of 2, a child laid out at
		/// x 648 appears at x 324. Save and Restore bracket the base call so the scale does not
		/// carry into later drawing.
		/// </summary>
		protected override void DispatchDraw(Canvas canvas) {
			canvas.Save (Android.Graphics.SaveFlags.Matrix);
			canvas.Scale (1 / mMap.dScaleFactorX, 1 / mMap.dScaleFactorY);
			base.DispatchDraw(canvas);
			canvas.Restore();
		}

		/// <summary>
		/// Inverts the drawing scale so taps hit the children where they appear: a tap at screen x
		/// 324 with dScaleFactorX of 2 is passed on as 648.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent e) {
			e.SetLocation (e.GetX () * mMap.dScaleFactorX, e.GetY () * mMap.dScaleFactorY);
			return base.DispatchTouchEvent (e);
		}

		/// <summary>
		/// Gives every TextView child except the header 12 * the smaller scale factor in pixels,
		/// e.g. 18 px for factors 1.5 and 2. The Close button is included because Button derives
		/// from TextView. The cast throws for the BinoView child, and the empty catch skips it.
		/// </summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b) {
			int n = ChildCount;
			Android.Widget.AbsoluteLayout.LayoutParams lp;
			for (int i = 0; i < n; i++) {
				View child = GetChildAt (i);
				lp = (Android.Widget.AbsoluteLayout.LayoutParams)child.LayoutParameters;
				child.LayoutParameters = lp;
				try {
					if (((Android.Widget.TextView) child).Text.CompareTo ("Search Results") != 0)
						((Android.Widget.TextView)child).SetTextSize (ComplexUnitType.Px, 12 * Math.Min (mMap.dScaleFactorX, mMap.dScaleFactorY));
				} catch { }
			}
			base.OnLayout (changed, l, t, r, b);
		}
		
		public BinoRes (Context context, ALTABEX mMap) : base (context) {

			this.mMap = mMap;

			Android.Views.IWindowManager windowManager = context.GetSystemService ("window").JavaCast<Android.Views.IWindowManager> ();
			Display displaydevice = windowManager.DefaultDisplay;
			var screenWidth = displaydevice.Width;
			var screenHeight = displaydevice.Height;

			SetBackgroundColor (Color.BlueViolet);

			TextView txc = new Android.Widget.TextView (context);
			txc.Text = "Search Results";
			txc.SetTextSize (Android.Util.ComplexUnitType.Px, 20);
			txc.SetTextColor (Color.Blue);
			AbsoluteLayout.LayoutParams layoutParDT;
			layoutParDT = new AbsoluteLayout.LayoutParams (480, 656, 40, 50);
			AddView (txc, layoutParDT);

			var bClose = new Button (context);
			bClose.Text = "Close";
			bClose.SetTextColor (Color.Black);
			bClose.SetTextSize (Android.Util.ComplexUnitType.Px, 12 * Math.Min (mMap.dScaleFactorX, mMap.dScaleFactorY));
			AbsoluteLayout.LayoutParams layoutParC;
			layoutParC = new AbsoluteLayout.LayoutParams (60, 35, (int)(324 * mMap.dScaleFactorX), 45);
			AddView (bClose, layoutParC);

			bClose.Click += (sender, e) => {
				mMap.Restore3DViewState();
                Visibility = ViewStates.Invisible;
			};

			mBino = new BinoView (context, mMap);
			AbsoluteLayout.LayoutParams layoutParB;
			// Every value is multiplied by the scale factors, so after the 1/scale drawing the
			// scroller shows as 380 by 562 at (20, 98).
			layoutParB = new AbsoluteLayout.LayoutParams ((int)(380 * mMap.dScaleFactorX), (int)(562 * mMap.dScaleFactorY), (int)(20 * mMap.dScaleFactorX), (int)(98 * mMap.dScaleFactorY));
			AddView (mBino, layoutParB);

			// Panel Background Image
			Stream panelStream = this.Context.Assets.Open ("PanelS.png");
			Bitmap panelImage = BitmapFactory.DecodeStream (panelStream);
			panelStream.Close ();
			Bitmap scaledPanelImage = Bitmap.CreateScaledBitmap (panelImage, 480, 320, true);
			BitmapDrawable panelDrawable = new BitmapDrawable (scaledPanelImage);
			SetBackgroundColor (Color.BlueViolet);
			panelDrawable.SetAlpha (110);
			// The bitmap drawable replaces the colored background and carries the alpha of 110.
			SetBackgroundDrawable (panelDrawable);
		}

	}

	public class BinoView : ScrollView {
		public new ALTABEX mMap;
		
		public BinoView (Context context, ALTABEX mMap) : base (context) {
			this.mMap = mMap;
			
			Android.Views.IWindowManager windowManager = context.GetSystemService ("window").JavaCast<Android.Views.IWindowManager> ();
			Display displaydevice = windowManager.DefaultDisplay;
			var screenWidth = displaydevice.Width;
			var screenHeight = displaydevice.Height;
			
			BinoGroup binog = new BinoGroup (this.Context, mMap);
			AbsoluteLayout.LayoutParams layoutParB;
			layoutParB = new AbsoluteLayout.LayoutParams (1280, 752, 0, 0);
			AddView (binog, layoutParB);
			
		}
	}
	
	public class BinoGroup : AbsoluteLayout {
		public new ALTABEX mMap;
		
		protected override void DispatchDraw(Canvas canvas) {
			base.DispatchDraw(canvas);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b) {
			base.OnLayout (changed, l, t, r, b);
		}
		
		public BinoGroup (Context context, ALTABEX mMap) : base (context) {
			
			this.mMap = mMap;
			
			Android.Views.IWindowManager windowManager = context.GetSystemService ("window").JavaCast<Android.Views.IWindowManager> ();
			Display displaydevice = windowManager.DefaultDisplay;
			var screenWidth = displaydevice.Width;
			var screenHeight = displaydevice.Height;
			
			// Builds one row per entry of Name1 and reads the same index from the other parallel
			// lists. Name2, Lat, Long, Dist, Phone and Web must each hold at least as many items,
			// or ElementAt throws.
			for (int i=0; i<mMap.bpanel.Name1.Count; i++) {
				GeoItemP geoItem = new GeoItemP (context, 1, mMap.bpanel.Name1.ElementAt(i).ToString (), mMap.bpanel.Name2.ElementAt(i).ToString (), 
				                                 mMap.bpanel.Lat.ElementAt(i),  mMap.bpanel.Long.ElementAt(i), 
				                                 mMap.bpanel.Dist.ElementAt(i), mMap.bpanel.Phone.ElementAt(i), mMap.bpanel.Web.ElementAt(i), mMap);
				AbsoluteLayout.LayoutParams layoutParC;
				// Rows are 80 * dScaleFactorY high with a stride of (int)(80 * dScaleFactorY + 2),
				// stacked from y 0. For a factor of 1.5 the stride is 122, so row 3 starts at y
				// 366.
				layoutParC = new AbsoluteLayout.LayoutParams ((int)(372 * mMap.dScaleFactorX), (int)(80 * mMap.dScaleFactorY), 30, (int)(80 * mMap.dScaleFactorY + 2)*i);
				AddView (geoItem, layoutParC);
			}
			
			
		}
	}
	
}
