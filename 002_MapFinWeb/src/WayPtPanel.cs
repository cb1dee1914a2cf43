/*
 * Provides the edit panel for one waypoint: labeled fields for name, coordinates, distance, near
 * alert and phone, plus Save and Navigate To buttons over a translucent image background. Like the
 * results panel, it draws its children shrunk by the map's scale factors and scales touches back
 * up. Lat and Long act as the key. Save either rewrites the stored POI found at exactly those
 * coordinates or creates one with id longitude * latitude, in both the first map overlay and
 * mMap.poiData. Navigate To hands Lat and Long to mMap as the destination before CalcRoute. Each
 * successful action hides the panel and calls Restore3DViewState.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;

namespace MapFinWeb
{
    public class WayPtPanel : AbsoluteLayout
    {
		public new ALTABEX mMap;
		
		public EditText edPlace;
		public EditText txLongV;
		public EditText txLatV;
		public TextView txDistV;
		public EditText edNear;
		public EditText edPhoneNo;
		public EditText edPhone;
        public EditText edWeb;
        /// <summary>
        /// Coordinates of the waypoint being edited. Save matches stored points against these
        /// exactly, not against the text fields, and Navigate To uses them as the destination.
        /// </summary>
        public double Lat,Long;

		public TextView txInfo;
		public string Phone = "";
        /// <summary>
        /// Web is written unchanged into each saved point; no field on the panel edits it.
        /// </summary>
        public string Web = "";

		/// <summary>
		/// Draws children at 1/dScaleFactor size inside Save and Restore, so the scale affects only
		/// this panel.
		/// </summary>
		protected override void DispatchDraw(Canvas canvas) {
			canvas.Save (Android.Graphics.SaveFlags.Matrix);
			canvas.Scale (1 / mMap.dScaleFactorX, 1 / mMap.dScaleFactorY);
			base.DispatchDraw(canvas);
			canvas.Restore();
		}
		
		/// <summary>
		/// Scales touch coordinates up by the same factors the drawing scales down, so a tap lands
		/// on the child drawn under it.
		/// </summary>
		public override bool DispatchTouchEvent (MotionEvent e)
		{
			e.SetLocation (e.GetX () * mMap.dScaleFactorX, e.GetY () * mMap.dScaleFactorY);
			return base.DispatchTouchEvent (e);
		}

		/// <summary>
		/// Gives every TextView child, including EditText and Button subclasses, a size of 12 * the
		/// smaller scale factor in pixels. The current size is multiplied by zero, so factors 1.5
		/// and 2 give 18 px whatever was set before. Once layout runs, this replaces the 16 and 20
		/// px sizes set in the constructor. A child that is not a TextView makes the cast throw and
		/// is skipped by the empty catch.
		/// </summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b) {
			int n = ChildCount;
			Android.Widget.AbsoluteLayout.LayoutParams lp;
			for (int i = 0; i < n; i++) {
				View child = GetChildAt (i);
				lp = (Android.Widget.AbsoluteLayout.LayoutParams)child.LayoutParameters;
				try {
					((TextView) child).SetTextSize (ComplexUnitType.Px, (((TextView)child).TextSize * (0.0f) + 12) * Math.Min (mMap.dScaleFactorX, mMap.dScaleFactorY));
				} catch { }
			}
			base.OnLayout (changed, l, t, r, b);
		}
        
        public WayPtPanel (Context context, ALTABEX mMap) : base (context)
        {
            Android.Views.IWindowManager windowManager = context.GetSystemService ("window").JavaCast<Android.Views.IWindowManager> ();
			Display displaydevice = windowManager.DefaultDisplay;
            this.mMap = mMap;
            
			var screenWidth = displaydevice.Width;
			var screenHeight = displaydevice.Height;
			
			//Size & Pos Info
			AbsoluteLayout.LayoutParams layoutParT;
			
			// Positions and sizes in this constructor are plain pixels, not multiplied by the
			// scale factors, so the 1/scale drawing shrinks the whole form when the factors are
			// above 1.
			layoutParT = new AbsoluteLayout.LayoutParams(320, 40, 40, 20);
			txInfo = new Android.Widget.TextView (context);
			txInfo.SetTextSize (Android.Util.ComplexUnitType.Px, (20));
			txInfo.SetTextColor(Color.Blue);
			AddView (txInfo, layoutParT);
			
			//Name & Longitude
			layoutParT = new AbsoluteLayout.LayoutParams(80, 40, 40, 60);
			TextView txPlace = new Android.Widget.TextView (context);
			txPlace.Text = "Name";
			txPlace.SetTextColor(Color.Black);
			txPlace.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txPlace, layoutParT);
			
			layoutParT = new AbsoluteLayout.LayoutParams(180, 40, 140, 52);
			edPlace = new Android.Widget.EditText (context);
			edPlace.Text = "";
			edPlace.SetMaxLines(1);
			AddView (edPlace, layoutParT);
			
			layoutParT = new AbsoluteLayout.LayoutParams(140, 40, 40, 97);
			TextView txLong = new Android.Widget.TextView (context);
			txLong.Text = "Longitude";
			txLong.SetTextColor(Color.Black);
			txLong.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txLong, layoutParT);
			
			layoutParT = new AbsoluteLayout.LayoutParams(180, 40, 140, 92);
			txLongV = new Android.Widget.EditText (context);
			txLongV.Text = "";
			txLongV.SetTextColor(Color.Black);
			txLongV.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txLongV, layoutParT);
			
			//Latitude & Distance
			layoutParT = new AbsoluteLayout.LayoutParams(140, 40, 40, 133);
			TextView txLat = new Android.Widget.TextView (context);
			txLat.Text = "Latitude";
			txLat.SetTextColor(Color.Black);
			txLat.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txLat, layoutParT);
			
			layoutParT = new AbsoluteLayout.LayoutParams(180, 40, 140, 125);
			txLatV = new Android.Widget.EditText (context);
			txLatV.Text = "";
			txLatV.SetTextColor(Color.Black);
			txLatV.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txLatV, layoutParT);

			layoutParT = new AbsoluteLayout.LayoutParams(140, 40, 40, 165);
			TextView txDist = new Android.Widget.TextView (context);
			txDist.Text = "Distance";
			txDist.SetTextColor(Color.Black);
			txDist.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txDist, layoutParT);
			
			layoutParT = new AbsoluteLayout.LayoutParams(140, 40, 140, 165);
			txDistV = new Android.Widget.TextView (context);
			txDistV.Text = "";
			txDistV.SetTextColor(Color.Black);
			txDistV.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txDistV, layoutParT);
			
			//Near & Phone
			layoutParT = new AbsoluteLayout.LayoutParams(80, 40, 40, 200);
			TextView txNear = new Android.Widget.TextView (context);
			txNear.Text = "Near Alert";
			txNear.SetTextColor(Color.Black);
			txNear.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			AddView (txNear, layoutParT);
			
			layoutParT = new AbsoluteLayout.LayoutParams(180, 40, 140, 190);
			edNear = new Android.Widget.EditText (context);
			edNear.Text = "";
			edNear.SetMaxLines(1);
			AddView (edNear, layoutParT);
			
			Button btPhone = new Android.Widget.Button (context);
			layoutParT = new AbsoluteLayout.LayoutParams(80, 40, 36, 204);
			btPhone.Text = "Phone";
			btPhone.SetTextColor(Color.Black);
			btPhone.SetTextSize(Android.Util.ComplexUnitType.Px, (16));
			btPhone.Click += new EventHandler(btPhone_Click);
			
			edPhoneNo = new Android.Widget.EditText (context);
			layoutParT = new AbsoluteLayout.LayoutParams(180, 40, 140, 204);
			edPhoneNo.Text = "";
			edPhoneNo.SetMaxLines(1);
			
			// Navigate & Save
			Button bNavigate = new Android.Widget.Button (context);
			layoutParT = new AbsoluteLayout.LayoutParams(140, 40, 40, 240);
			bNavigate.Text = "Navigate To";
			AddView (bNavigate, layoutParT);
			
			Button bSave = new Android.Widget.Button (context); 
			layoutParT = new AbsoluteLayout.LayoutParams(140, 40, 180, 240);
			bSave.Text = "Save";
			AddView (bSave, layoutParT);
			
			Button btnUpdate = new Android.Widget.Button (context);
			layoutParT = new AbsoluteLayout.LayoutParams(78, 36, 247, 28);
			btnUpdate.Text = "Save";
			
			Button bClose = new Android.Widget.Button (context);
			layoutParT = new AbsoluteLayout.LayoutParams(140, 40, 180, 300);
			bClose.Text = "Close";
			
			// Panel Background Image
			Stream panelStream = this.Context.Assets.Open ("PanelS.png");
			Bitmap panelImage = BitmapFactory.DecodeStream (panelStream);
			panelStream.Close ();
			// The background image is scaled to a fixed 340 by 310 and given alpha 110 out of 255.
			// It replaces the BlueViolet colour set just before.
			Bitmap scaledPanelImage = Bitmap.CreateScaledBitmap (panelImage, 340, 310, true);
			BitmapDrawable panelDrawable = new BitmapDrawable (scaledPanelImage);
			SetBackgroundColor (Color.BlueViolet);
			panelDrawable.SetAlpha (110);
			SetBackgroundDrawable (panelDrawable);
			
			bClose.Click += (sender, e) => {
				mMap.Restore3DViewState();
                Visibility = ViewStates.Invisible;
			};
			
			btnUpdate.Click += (sender, e) => {
				//Do nothing
			};
			
			bSave.Click += (sender, e) => {
				int len;
				int i;

				// Coordinates that are empty or not numbers stop the save before anything is changed.
				if(!double.TryParse(txLongV.Text, out _) || !double.TryParse(txLatV.Text, out _)) {
					Toast.MakeText (Context, "Please Enter Valid WayPoint Coordinates.", ToastLength.Long).Show ();
					return;
				}
				// The panel's Lat and Long, not the typed values, pick the point to update.
				// Equality is exact, so a stored point whose coordinates differ even slightly is
				// not matched, and the handler falls through to the create branch.
				List<POI> pl = mMap.poiData.getAllPoints (false);
				len = pl.Count();
				bool found = false;
				for (i = 0; i < len; i++) {
					if(pl[i].longitude == Long && pl[i].latitude == Lat) {
						POI poi = pl[i];
						if(edPlace.Text.Trim().Length < 1) {
							Toast.MakeText (Context, "Please Enter a Valid WayPoint Name.", ToastLength.Long).Show ();
							return;
						}
						found = true;
						poi.name = edPlace.Text;
						poi.longitude = Convert.ToDouble(txLongV.Text);
						poi.latitude = Convert.ToDouble(txLatV.Text);
						poi.alin = edNear.Text;
						poi.alout = "";
						poi.Phone = edPhoneNo.Text;
						poi.Web = Web;
						
						((POIOverlay)mMap.mapView.overlays[0]).editPoint (pl[i], poi);
						// updatePOI is given poi.id before the next line recomputes it from the
						// new coordinates. A point with id 20 moved to (5, 3) is therefore updated
						// under id 20 and then carries id 15.
						mMap.poiData.updatePOI (poi.id, poi.name, poi.longitude, poi.latitude, poi.alin, poi.alout, poi.Phone, poi.Web);
						poi.id = poi.longitude * poi.latitude;
						mMap.mapView.Invalidate ();
						Toast.MakeText (Context, "WayPoint Information Saved.", ToastLength.Long).Show ();
						Visibility = ViewStates.Invisible;
						mMap.Restore3DViewState();
						return;
					}
				}

				
				if(!found) {
					if(edPlace.Text.Trim().Length < 1) {
						Toast.MakeText (Context, "Please Enter a Valid WayPoint Name.", ToastLength.Long).Show ();
						return;
					}

					// The id is derived as Long*Lat; for (10, 2) it is 20, so any two points whose
					// product is equal share an id. No point here is stored at Long, Lat, so a stored
					// point with that id is another one, and it is kept.
					if(pl.Any(p => p.id == Long*Lat)) {
						Toast.MakeText (Context, "Another WayPoint has the same ID.", ToastLength.Long).Show ();
						return;
					}
					// This point is built from the panel's previous Long and Lat. It is removed
					// from the overlay and deleted from poiData by its id before the typed
					// coordinates are read.
					POI poi = new POI (Long*Lat, edPlace.Text, Long, Lat, true, edNear.Text, "", edPhoneNo.Text, Web);

					((POIOverlay)mMap.mapView.overlays[0]).remPoint (poi);
					mMap.poiData.deletePOI (poi.id);
					
					// Both strings already passed double.TryParse, which accepts the same formats
					// under the current culture, so these conversions do not throw. Long and Lat
					// now hold the saved coordinates, so a later Save or Navigate To uses them.
					Long = Convert.ToDouble(txLongV.Text);
					Lat = Convert.ToDouble(txLatV.Text);
					
					// The new id is the product of the typed coordinates, e.g. 5 * 3 = 15, while
					// the duplicate check above used the product of the previous Long and Lat.
					poi = new POI (Long*Lat, edPlace.Text, Long, Lat, true, edNear.Text, "", edPhoneNo.Text, Web);
					
					((POIOverlay)mMap.mapView.overlays[0]).addPoint (poi);//add point to the map area
                    mMap.poiData.addPOI (poi.id, poi.name, poi.longitude, poi.latitude, poi.visible, poi.alin, poi.alout, poi.Phone, poi.Web);
					mMap.mapView.Invalidate ();
					Toast.MakeText (Context, "WayPoint Information Saved.", ToastLength.Long).Show ();
					Visibility = ViewStates.Invisible;
					mMap.Restore3DViewState();
				}
			};
			
			bNavigate.Click += new EventHandler (bNavigate_Click);
			bNavigate.Click += (sender, e) => {
			};

		}
		
		/// <summary>
		/// Without a GPS fix the panel still closes and restores the 3D view, then shows a toast
		/// instead of routing. Otherwise the destination comes from Lat and Long, so coordinates
		/// typed but not saved are not used. The panel is hidden before CalcRoute runs.
		/// </summary>
		private void bNavigate_Click(object sender, EventArgs e) {
			if (mMap.mapView.gpsLocation == null) {
				Visibility = ViewStates.Invisible;
				mMap.Restore3DViewState();
				Toast.MakeText (Context, "Current Location Unavailable (GPS Inactive)", ToastLength.Long).Show ();
				return;
			}
			Visibility = ViewStates.Invisible;
			mMap.Restore3DViewState();

			mMap.DestLat = Lat;
			mMap.DestLong = Long;
			mMap.CalcRoute ();
		}
		
		private void btPhone_Click(object sender, EventArgs e) {
			// ActionDial shows the number in the dialer without placing the call. The activity is
			// started through mMap.Context.
			Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + edPhoneNo.Text);
			Intent intent = new Intent(Intent.ActionDial, uri);
			mMap.Context.StartActivity (intent);
		}
    }
}
