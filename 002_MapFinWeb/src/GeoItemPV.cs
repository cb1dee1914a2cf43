/*
 * Builds one list row for a saved point of interest: a checkbox, a distance-and-name label, and
 * buttons to delete, dial, open the web address and share. The constructor places each child at an
 * absolute pixel position scaled by mMap.dScaleFactorX/Y. The handlers reach the rest of the app
 * through mMap: its context, poiData, both map views and the waypoint list. Toggling the checkbox
 * shows or hides the point on the first overlay of mapView and mapViewD, and Delete removes it
 * from storage and both overlays. Custom typefaces are loaded once from assets into a static cache
 * shared by all rows.
 */
using System;
using Java.IO;
using Java.Util;
using Android.Graphics;
using Android.Runtime;

namespace MapFinWeb
{
    public class GeoItemPV : Android.Widget.AbsoluteLayout
    {
        /// <summary>
        /// Set only in chv_CheckedChange, so it stays false until the user toggles the box, even
        /// when the row starts checked.
        /// </summary>
        public  bool ViewOnMap;
        Android.Content.Context cnt;
        private int ItemNo;
        ALTABEX       mMap;
        public Android.Widget.CheckBox chv;
        public string Name1;
        public string Name2;
        public double Long;
        public double Lat;
        public string Phone;
        public string Web;
        public static int FONT_NAME_1 = 0;
        public static int FONT_NAME_2 = 1;
        public static int FONT_NAME_3 = 2;
        /// <summary>
        /// One array slot per FONT_NAME_ index. A new font needs a new index, a larger count and a
        /// fontPath entry at the same position.
        /// </summary>
        private static int NUM_OF_CUSTOM_FONTS = FONT_NAME_3 + 1;

        private static bool fontsLoaded = false;
        private static Android.Graphics.Typeface[] fonts = 
            new Android.Graphics.Typeface[NUM_OF_CUSTOM_FONTS];

        private static string[] fontPath = {
            "ARLRDBD.TTF",        // FONT_NAME_1
            "BASKVILL.TTF",         // FONT_NAME_2
            "GEORGIAI.TTF"          // FONT_NAME_3
        };

    protected override void DispatchDraw(Canvas canvas)
    {

       
        base.DispatchDraw(canvas); 
    }
    /// <summary>
    /// Passes the bounds through unchanged.
    /// </summary>
    protected override void OnLayout(Boolean changed, int l, int t, int r, int b) {
         base.OnLayout(changed, l, t, r, b);
    }
    /// <summary>
    /// Loads every font on the first call from any row and returns the cached typeface after that.
    /// fontIdentifier must be 0..NUM_OF_CUSTOM_FONTS-1, or the array index throws.
    /// </summary>
    public static Android.Graphics.Typeface getTypeface(Android.Content.Context context, 
            int fontIdentifier) 
    {
        if (!fontsLoaded) {
            loadFonts(context);
        }

        return fonts[fontIdentifier];
    }

    private static void loadFonts(Android.Content.Context context) 
    {
        for (int i = 0; i < NUM_OF_CUSTOM_FONTS; i++) {
            // Each typeface is read from the app's assets using the file name at the same index in
            // fontPath.
            fonts[i] = Android.Graphics.Typeface.CreateFromAsset(context.Assets, fontPath[i]);
        }

        fontsLoaded = true;
    }

     public  GeoItemPV(Android.Content.Context context, int no, Boolean visible, string Name1, string Name2,
          double Lat, double Lon, double Dist, string Phone, string Web, ALTABEX mMap)
         : base(context)
     {
              this.mMap = mMap;
              cnt = context;
              ItemNo = no;
              this.Name1 =Name1;
              this.Name2 = Name2;
              Long = Lon;
              this.Lat = Lat;
              this.Phone=Phone;
              this.Web = Web;

        Android.Views.IWindowManager windowManager =
             context.GetSystemService("window").JavaCast<Android.Views.IWindowManager>();
        Android.Views.Display display = windowManager.DefaultDisplay;
        int width = display.Width;
        int height = display.Height;

        chv = new Android.Widget.CheckBox(context);
        Android.Widget.AbsoluteLayout.LayoutParams lpcv = 
            new Android.Widget.AbsoluteLayout.LayoutParams(480,100, -5,0);
        string msu = " km";
        chv.Text = "";
        chv.Checked = false;
        chv.SetMaxLines(2);
        AddView(chv, lpcv);
        // Set before the CheckedChange handler is attached, so restoring the saved state does not
        // add the point to the maps again.
        chv.Checked = visible;
        chv.CheckedChange += new System.EventHandler<Android.Widget.CompoundButton.CheckedChangeEventArgs>(chv_CheckedChange);
        // Formats with three decimals, right-aligned to at least two characters, using
        // current-culture separators. For example, 1.23456 becomes "1.235", so the label reads
        // "1.235 km Name1 -- Name2".
        String ds = string.Format("{0,2:N3}", Dist);
        Android.Widget.TextView tx = new Android.Widget.TextView(context);
        Android.Widget.AbsoluteLayout.LayoutParams lpx =
            new Android.Widget.AbsoluteLayout.LayoutParams(322,100, (int)(40*mMap.dScaleFactorX) + 5, 5);
        tx.Text= ds+msu+" "+Name1 + " -- " + Name2;
        tx.SetMaxLines(4);
        tx.Typeface  = getTypeface(Context,FONT_NAME_3);
        tx.SetTextColor(Android.Graphics.Color.Black);
        AddView(tx, lpx);

        Android.Widget.TextView tx1 = new Android.Widget.TextView(context);
        // This second label repeats only the distance, in blue, one pixel left and one pixel up
        // from the black label, so it draws over the distance prefix of the full text.
        lpx = new Android.Widget.AbsoluteLayout.LayoutParams(322, 100, (int)(40 *mMap.dScaleFactorX)-1+5, 4);
        tx1.Text = ds + msu;
        tx1.Typeface = getTypeface(Context, FONT_NAME_3);
        tx1.SetTextColor(Android.Graphics.Color.Blue);
        AddView(tx1, lpx);
        Android.Widget.Button tb1 = new Android.Widget.Button(context);
        tb1.Text = "Delete";
        tb1.SetTextSize(Android.Util.ComplexUnitType.Px, 12);
        // With both scale factors at 1, Delete sits at x 292, y 50-6 = 44.
        Android.Widget.AbsoluteLayout.LayoutParams lp1 =
           new Android.Widget.AbsoluteLayout.LayoutParams(70, 40, (int)((272+20) *mMap.dScaleFactorX),
               (int)(50 *mMap.dScaleFactorY)-6);
        AddView(tb1, lp1);
        tb1.Click +=new System.EventHandler(tbd_Click);

        this.SetBackgroundColor(Android.Graphics.Color.WhiteSmoke);
        // Alpha 110 of 255 makes the row semi-transparent. It relies on the background drawable
        // that SetBackgroundColor creates on the line before.
        this.Background.SetAlpha(110);
        // Phone and Web must be non-null; an empty string leaves out the matching button.
        if (Phone.Length > 0)
        {
            Android.Widget.Button tb2 = new Android.Widget.Button(context);
            tb2.Text = "Call";
            Android.Widget.AbsoluteLayout.LayoutParams lp2 =
                new Android.Widget.AbsoluteLayout.LayoutParams(70, 40,
                (int)((209 + 20) * mMap.dScaleFactorX), (int)(50 * mMap.dScaleFactorY) - 6);
            
            tb2.SetTextSize(Android.Util.ComplexUnitType.Px, 12);
            AddView(tb2, lp2);
            tb2.Click += new System.EventHandler(tbp_Click);
        }
        if (Web.Length > 0)
        {
            Android.Widget.Button tb2 = new Android.Widget.Button(context);
            tb2.Text = "Web";
            // Web moves 70+5 pixels further left when a Call button exists. With factor 1 it lands
            // at x 237 without Call, or 167 with it.
            Android.Widget.AbsoluteLayout.LayoutParams lp2 =
                new Android.Widget.AbsoluteLayout.LayoutParams(70, 40,
                (int)((222 + 20) * mMap.dScaleFactorX) - 70 * ((Phone.Length > 0) ? 1 : 0) - 5, (int)(50 * mMap.dScaleFactorY) - 6);
            
            tb2.SetTextSize(Android.Util.ComplexUnitType.Px, 12);
            AddView(tb2, lp2);
            tb2.Click += new System.EventHandler(tbw_Click);
        }

        Android.Widget.Button tb3 = new Android.Widget.Button(context);
            tb3.Text = "Share";
            // Share sits left of whichever buttons exist. With factor 1 and both Phone and Web
            // set, x = 242-70-5-70-5 = 92; with neither it is 232.
            Android.Widget.AbsoluteLayout.LayoutParams lp3 =
                new Android.Widget.AbsoluteLayout.LayoutParams(70, 40,
                (int)((222 + 20) * mMap.dScaleFactorX) - 70 * ((Phone.Length > 0) ? 1 : 0) - 5 - 70 * ((Web.Length > 0) ? 1 : 0) - 5, (int)(50 * mMap.dScaleFactorY) - 6);
            
            tb3.SetTextSize(Android.Util.ComplexUnitType.Px, 12);
            AddView(tb3, lp3);
            tb3.Click += new System.EventHandler(tbs_Click);
    }
     private void tbp_Click(object sender, System.EventArgs e)
    {
        // ActionDial opens the dialer with the number filled in but does not place the call.
        Android.Net.Uri pn = Android.Net.Uri.Parse("tel:" + Phone);
        Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionDial, pn);
        mMap.Context.StartActivity(intent);
    }
     private void tbw_Click(object sender, System.EventArgs e)
     {
         Android.Content.Intent intentw = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(Web));
         mMap.Context.StartActivity(intentw);
     }
     private void tbs_Click(object sender, System.EventArgs e)
     {
         // Produces text like "A -- B Phone: 123 Web: w- Longitude: 1.5, Latitude: 2.5". The phone
         // and web parts appear only when non-empty, and the numbers use current-culture ToString.
         string nph=Name1+" -- "+Name2 ;
         if(Phone.Length >0)
             nph +=" Phone: "+Phone;
         if (Web.Length > 0)
             nph += " Web: " + Web;
         nph += "- Longitude: " + Long.ToString() + ", Latitude: " + Lat.ToString();
         Android.Content.Intent sintent = new Android.Content.Intent();
         sintent.SetAction(Android.Content.Intent.ActionSend);
         sintent.SetType("text/plain");
         sintent.PutExtra(Android.Content.Intent.ExtraText, nph);
         mMap.Context.StartActivity(Android.Content.Intent.CreateChooser(sintent, "Share with"));

     }

    private void tbd_Click(object sender, System.EventArgs e)
    {
        // The point is rebuilt from this row's fields, not looked up. deletePOI and remPoint
        // therefore receive only what POI derives from Long*Lat, the name, the coordinates, Phone
        // and Web.
        POI pointd = new POI((Long * Lat), (Name1),(Long),(Lat),
                    true, "You are near " + Name1.Trim(), "",Phone,Web);
        mMap.poiData.deletePOI(pointd.id);
        ((POIOverlay)mMap.mapView.overlays[0]).remPoint(pointd);
        mMap.mapView.Invalidate();
        ((POIOverlay)mMap.mapViewD.overlays[0]).remPoint(pointd);
        mMap.mapViewD.Invalidate();
        mMap.wcoll.wayPtList.rows.UpdateALL();
    }
    private void chv_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
    {
        ViewOnMap = chv.Checked;
        POI point ;
        if (ViewOnMap)
        {
            // The marker name falls back to Name2 when Name1 is blank after trimming.
            point = new POI(
            (Long * Lat), ((this.Name1.Trim().Length < 1) ? this.Name2 : this.Name1),
                (Long), (Lat),
                    true, "You are near " + Name1.Trim(), "", Phone, Web);
            // Before the point is added, mapView gets GPS status 0,0 and is sent to the point's
            // coordinates through setSeekLocation.
            mMap.mapView.SetGPSStatus(0, 0);
            mMap.mapView.setSeekLocation(point.getLongitude(), point.getLatitude());
            mMap.poiData.setPointVisible(point.id, true);
            ((POIOverlay)mMap.mapView.overlays[0]).addPoint(point);
            mMap.mapView.Invalidate();
            ((POIOverlay)mMap.mapViewD.overlays[0]).addPoint(point);
            mMap.mapViewD.Invalidate();
        }
        else
        {
            // Built the same way but with visibility false. It is removed from both overlays, and
            // mapView is not moved.
            point = new POI(
                (Long * Lat), ((this.Name1.Trim().Length < 1) ? this.Name2 : this.Name1),
                (Long), (Lat),
                    false, "You are near " + Name1.Trim(), "", Phone, Web);
            mMap.poiData.setPointVisible(point.id, false);
            ((POIOverlay)mMap.mapView.overlays[0]).remPoint(point);
            mMap.mapView.Invalidate();
            ((POIOverlay)mMap.mapViewD.overlays[0]).remPoint(point);
            mMap.mapViewD.Invalidate();
        }
        
    }

    public override bool OnTouchEvent(Android.Views.MotionEvent e)
    {
        return base.OnTouchEvent(e);
    }
    }
}
