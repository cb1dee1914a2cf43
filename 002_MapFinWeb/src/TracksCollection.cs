/*
 * Builds two list panels for a map screen: one lists saved trips read from the KML files in the
 * TripEveryDay/Trips folder on external storage, and the other lists waypoints from the POI store.
 * TrackGroup.UpdateALL reads each trip's points and fields out of its file name, applies the
 * filters set on mMap.tcoll, and adds one GeoItemTV row per trip that passes. A GeoItemTV row
 * shows the trip's length, date and end names, can draw the trip on both map views, and can delete
 * its file and then ask the list to rebuild itself. WayPtColl is a panel with a search box around
 * WPTSView, whose WPTGroup rebuilds its POI rows from scratch whenever the search settings change.
 * Every class shares state through the ALTABEX object: its scale factors, its tcoll and wcoll
 * panels, its POI data and its map views.
 */
using System;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Java.Lang;
using Android.Locations;
using Android.Text;
using Java.Util;
using Java.IO;
using Java.Net;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using Android.Graphics.Drawables.Shapes;
using System.Collections.Generic;
using System.Net.Mail;
using Android.Net;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using GoogleMapsApi;
using GoogleMapsApi.Entities.Directions.Request;
using GoogleMapsApi.Entities.Directions.Response;
namespace MapFinWeb
{
    /// <summary>
    /// Vertical list of trip rows; UpdateALL discards every row and builds the list again from the
    /// files on disk.
    /// </summary>
    public class TrackGroup : AbsoluteLayout
    {
        int MyWidth;
        int MyHeight;
        public MapFinWeb.ALTABEX mMap;
        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            base.DispatchDraw(canvas);
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

        }
        public TrackGroup(Context context, MapFinWeb.ALTABEX mMap)
            : base(context)
        {
            this.mMap = mMap;
            var w = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var d = w.DefaultDisplay;
            int width = d.Width;
            int height = d.Height;
        }
        /// <summary>
        /// Rebuilds the trip list; the outer catch means a failure while listing the folder or
        /// reading the POIs leaves only the rows added so far.
        /// </summary>
        public void UpdateALL()
        {
            // Old rows are removed first, so calling this again rebuilds the list rather than
            // appending a second copy.
            this.RemoveAllViews();
            try
            {
                int i;
                var dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Trips/");
                var files = dir.ListFiles();
                // ListFiles gives null when the folder is missing or can't be read; the list then
                // stays empty.
                if (files == null) return;
                List<string> FileNames = new List<string>();
                for (i = 0; i < files.Length; i++)
                {
                    // Only .kml files count, and the stored name has ".kml" removed so it can be
                    // parsed and passed on to the row.
                    if (files[i].Name.ToString().EndsWith(".kml"))
                        FileNames.Add(files[i].Name.Replace(".kml", ""));
                }
                List<MapFinWeb.POI> todos = new List<MapFinWeb.POI>();
                // This POI list is indexed directly by the From and To spinner positions below, so
                // those spinners must list the POIs in this same order.
                todos = this.mMap.poiData.getAllPoints(false);
                // Month names are matched exactly against the name parsed from the file, so a name
                // spelled or cased differently falls back to January.
                List<string> mon = new List<string>();
                mon.Add("January");
                mon.Add("February");
                mon.Add("March");
                mon.Add("April");
                mon.Add("May");
                mon.Add("June");
                mon.Add("July");
                mon.Add("August");
                mon.Add("September");
                mon.Add("October");
                mon.Add("November");
                mon.Add("December");

                MapFinWeb.GeoItemTV pv;
                KMLIO kmlReader = new KMLIO();
                int ItmNo = 0;
                for (i = 0; i < FileNames.Count(); i++)
                {
                    // A track that can't be read or named is skipped, and the rest are still listed.
                    try
                    {
                        List<TrackPoint> listAll = new List<TrackPoint>();
                        // The reader is given the bare file name, not the full path; an empty
                        // result makes listAll[0] throw and the track is skipped.
                        kmlReader.ReadKMLZ(out listAll, FileNames[i].ToString() + ".kml");
                        TrackPoint fp = listAll[0];
                        TrackPoint tp = listAll[listAll.Count - 1];
                        // The dash index minus one drops the space before " - ", so dt is day,
                        // month name and year. The example name used below is a two-digit day, a
                        // space, "March", a space and a four-digit year starting with "20",
                        // followed by " - Trip -3 From Home To Work"; there dt is its first 13
                        // characters.
                        string dt = FileNames[i].Substring(0, FileNames[i].IndexOf("-") - 1);
                        string str = FileNames[i].ToString();
                        // The start is just past "Trip -" and the length runs up to " From". In the
                        // example the start is 22 and the length is 23 + 1 - 23 = 1, which gives "3".
                        // Convert.ToInt16 throws on a non-numeric or out-of-range value, and the catch
                        // below then skips the track.
                        int TripNo = Convert.ToInt16(str.Substring(str.IndexOf("Trip -") + 6, str.IndexOf(" From") + 1 - (str.IndexOf("Trip -") + 6 + 1)));
                        // From keeps the space before "To", so the example gives "Home ". The end
                        // starts at the first " To " after "From", so a "To" inside a word is passed over.
                        string From = str.Substring(str.IndexOf("From") + 5, str.IndexOf(" To ", str.IndexOf("From")) + 1 - (str.IndexOf("From") + 5));
                        string To = str.Substring(str.IndexOf(" To ", str.IndexOf("From")) + 4);
                        // The day is everything before the first space in dt, which is "12"-style
                        // two digits in the example.
                        int dd1 = Convert.ToInt16(dt.Substring(0, dt.IndexOf(" ")));
                        // The month name lies between the first space and the year. In the example the
                        // start is 3 and the length is 9 - 1 - 2 - 1 = 5, which gives "March". This
                        // assumes the year begins with "20"; as below, a day of "20" is skipped.
                        string mon1 = dt.Substring(dt.IndexOf(" ") + 1, dt.Substring(2).IndexOf("20") + 2 - 1 - dt.IndexOf(" ") - 1);
                        int mm1 = 1;
                        int j;
                        bool bDisp = true;
                        // The loop doesn't stop at a match, but month names are distinct, so at
                        // most one sets mm1.
                        for (j = 0; j < 12; j++)
                        {
                            if (mon[j].ToString().CompareTo(mon1) == 0)
                            {
                                mm1 = j + 1;
                            }
                        }
                        // The year is the four characters at the first "20" found after index 2,
                        // the same position used to end the month name.
                        int yy1 = Convert.ToInt16(dt.Substring(dt.Substring(2).IndexOf("20") + 2, 4));
                        // An impossible day for the month makes the DateTime constructor throw,
                        // and the track is skipped.
                        DateTime trackdate = new DateTime(yy1, mm1, dd1);
                        // With no filter checked, every track is shown. Each checked filter below can
                        // only switch display off, so the filters combine by AND. A track must pass
                        // every one of them to be listed.
                        if (!mMap.tcoll.tb.Checked && !mMap.tcoll.tb2.Checked && !mMap.tcoll.tbFrom.Checked && !mMap.tcoll.tbTo.Checked)
                        {
                            bDisp = true;
                        }
                        if (mMap.tcoll.tb.Checked)
                        {
                            // Spinner position 0 maps to year 2014, and the month and day spinners are
                            // zero-based. Any track on or after this date passes. A day that does not
                            // exist in the chosen month makes DateTime throw, and the catch skips
                            // every track.
                            DateTime date = new DateTime(mMap.tcoll.spnWYear.SelectedItemPosition + 2014, mMap.tcoll.spnWMonth.SelectedItemPosition + 1, mMap.tcoll.spnWDate.SelectedItemPosition + 1);
                            TimeSpan TSdays = date - trackdate;
                            if ((TSdays.TotalSeconds) > 0)
                            {
                                bDisp = false;
                            }
                        }
                        if (mMap.tcoll.tb2.Checked)
                        {
                            // Upper-bound filter built the same way as the lower one; a track
                            // dated after this date is hidden.
                            DateTime date = new DateTime(mMap.tcoll.spnWYear2.SelectedItemPosition + 2014, mMap.tcoll.spnWMonth2.SelectedItemPosition + 1, mMap.tcoll.spnWDate2.SelectedItemPosition + 1);
                            TimeSpan TSdays = date - trackdate;
                            if ((TSdays.TotalSeconds) < 0)
                            {
                                bDisp = false;
                            }
                        }
                        // The start filter hides a track whose first point is 0.400 or more away
                        // from the chosen POI, in the units of Distance.distance that the row
                        // labels as km.
                        if (mMap.tcoll.tbFrom.Checked && mMap.tcoll.spnWFrom.SelectedItemPosition >= 0)
                        {
                            if (Distance.distance(todos[mMap.tcoll.spnWFrom.SelectedItemPosition].latitude, todos[mMap.tcoll.spnWFrom.SelectedItemPosition].longitude, fp.getLatitude(), fp.getLongitude()) >= (0.400))
                            {
                                bDisp = false; 
                            }
                        }
                        // Same test against the track's last point and the POI chosen as
                        // destination.
                        if (mMap.tcoll.tbTo.Checked && mMap.tcoll.spnWTo.SelectedItemPosition >= 0)
                        {
                            if (Distance.distance(todos[mMap.tcoll.spnWTo.SelectedItemPosition].latitude, todos[mMap.tcoll.spnWTo.SelectedItemPosition].longitude, tp.getLatitude(), tp.getLongitude()) >= (0.400))
                            {
                                bDisp = false; 
                            }
                        }
                        if (bDisp)
                        {
                            // The file's From text is replaced by the name of a POI within 0.400
                            // of the first point. The loop doesn't break, so when several POIs are
                            // that close the last one in list order wins, not the nearest.
                            string OriN = From;
                            for (j = 0; j < todos.Count(); j++)
                            {
                                if (Distance.distance(todos[j].latitude, todos[j].longitude, fp.getLatitude(), fp.getLongitude()) < (0.400))
                                    OriN = todos[j].getName();
                            }
                            // Same lookup for the destination, using the track's last point.
                            string DestN = To;
                            for (j = 0; j < todos.Count(); j++)
                            {
                                if (Distance.distance(todos[j].latitude, todos[j].longitude, tp.getLatitude(), tp.getLongitude()) < (0.400))
                                    DestN = todos[j].getName();
                            }

                            pv = new MapFinWeb.GeoItemTV(this.Context, 1, OriN, DestN, TripNo, dt, listAll, FileNames[i].ToString(), mMap);
                            // Rows are 362 by 120 in scaled units and stacked by ItmNo, which only
                            // counts shown tracks, so there are no gaps. The +2 sits inside the
                            // cast: with a Y factor of 1.5 each step is 182, so the third row
                            // starts at 364.
                            AbsoluteLayout.LayoutParams lpp = new AbsoluteLayout.LayoutParams((int)(362 * mMap.dScaleFactorX), (int)(120 * mMap.dScaleFactorY), (int)(10 * mMap.dScaleFactorX), (int)(120 * mMap.dScaleFactorY + 2) * ItmNo);
                            // Rows start unchecked, so a rebuilt list shows no track as selected
                            // on the map.
                            pv.chv.Checked = false;
                            this.AddView(pv, lpp);
                            ItmNo += 1;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }
    }
    /// <summary>
    /// One trip row: a checkbox that draws the track on the maps, stacked labels for length, date
    /// and end names, and a Delete button for the trip file.
    /// </summary>
    public class GeoItemTV : AbsoluteLayout
    {
        /// <summary>
        /// Indexes into fonts and fontPath; the value must stay below NUM_OF_CUSTOM_FONTS.
        /// </summary>
        public static int FONT_NAME_1 = 0;
        public static int FONT_NAME_2 = 1;
        public static int FONT_NAME_3 = 2;
        private static int NUM_OF_CUSTOM_FONTS = 3;
        /// <summary>
        /// Static cache shared by every row, so the three fonts are read from assets once per
        /// process.
        /// </summary>
        private static bool fontsLoaded = false;
        private static Typeface[] fonts = new Typeface[NUM_OF_CUSTOM_FONTS];
        private static string[] fontPath = { "ARLRDBD.TTF",
      "BASKVILL.TTF",
      "GEORGIAI.TTF"
                                           };
        Context cnt;
        int ItemNo;
        public string Name1;
        public string Name2;
        public int TripNo;
        public string fname;
        public bool ViewOnMap;
        private MapFinWeb.ALTABEX mMap;
        public List<TrackPoint> pts;
        public CheckBox chv;

        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            base.DispatchDraw(canvas);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }
        /// <summary>
        /// Loads all fonts on first use and then returns the cached Typeface for the index.
        /// </summary>
        public static Typeface getTypeface(Context context, int fontIdentifier)
        {
            if (!fontsLoaded)
            {
                loadFonts(context);
            }

            return fonts[fontIdentifier];
        }
        /// <summary>
        /// The flag is set only after every font loads, so if CreateFromAsset throws, the next call
        /// tries the whole load again.
        /// </summary>
        private static void loadFonts(Context context)
        {
            for (int i = 0; i < NUM_OF_CUSTOM_FONTS; i++)
            {
                fonts[i] = Typeface.CreateFromAsset(context.Assets, fontPath[i]);
            }
            fontsLoaded = true;
        }

        /// <summary>
        /// Sums the track length, builds the child views in order, and wires the checkbox and
        /// Delete button.
        /// </summary>
        public GeoItemTV(Context context, int no, string Name1, string Name2, int TripNo, string dtStr, List<TrackPoint> pts, string fname, MapFinWeb.ALTABEX mMap)
            : base(context)
        {
            this.mMap = mMap;
            this.cnt = context;
            this.ItemNo = no;
            this.Name1 = Name1;
            this.Name2 = Name2;
            this.TripNo = TripNo;
            this.pts = pts;
            this.fname = fname;
            var w = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var d = w.DefaultDisplay;
            int width = d.Width;
            int height = d.Height;
            chv = new CheckBox(context);

            // The checkbox size and position are fixed pixels, not scaled, and start 5 px left of
            // the row.
            AbsoluteLayout.LayoutParams lpcb = new AbsoluteLayout.LayoutParams(480, 100, -5, 0);

            string unit;
            double distance = 0;
            // Length is the sum of the distances between each pair of neighbouring points; a track
            // with zero or one point gives 0.
            for (int i = 0; i < pts.Count - 1; i++)
            {
                distance += Distance.distance(pts[i].getLatitude(), pts[i].getLongitude(),
                pts[i + 1].getLatitude(), pts[i + 1].getLongitude());
            }
            unit = " km";
            string val = "";
            // N3 gives three decimals with group separators in the current culture; the width of 2
            // only pads very short results. For 1234.5 the text is "1,234.500" in an English
            // culture.
            val = string.Format("{0,2:N3}", distance);


            chv.Text = "";
            chv.Checked = false;
            chv.SetMaxLines(2);
            this.AddView(chv, lpcb);

            chv.CheckedChange += chv_CheckedChange;
            Paint p = new Paint();
            p.SetTypeface(GeoItemTV.getTypeface(this.Context, GeoItemTV.FONT_NAME_3));
            float w1 = p.MeasureText(val + unit);

            // The full black label goes in first; the two labels after it are drawn on top because
            // AbsoluteLayout draws children in the order they were added.
            var tv1 = new TextView(context);
            AbsoluteLayout.LayoutParams lp1 = new AbsoluteLayout.LayoutParams((int)(322 * mMap.dScaleFactorX),(int)(100 * mMap.dScaleFactorY), (int)(40 * mMap.dScaleFactorX) + 5, (int)(5 * mMap.dScaleFactorY));
            tv1.Text = val + unit + " " + dtStr + " Trip No. " + TripNo.ToString()
                    + "\n" + "From " + Name1 + "\n" + "To " + Name2;
            tv1.SetMaxLines(4);
            tv1.Typeface = GeoItemTV.getTypeface(this.Context, GeoItemTV.FONT_NAME_3);
            tv1.SetTextColor(Color.Black);
            this.AddView(tv1, lp1);

            // This overlay sits 1 px up and left of tv1 and repeats only the length and date, so
            // that part of the first line shows in CadetBlue over the black text.
            var tv = new TextView(context);
            AbsoluteLayout.LayoutParams lp = new AbsoluteLayout.LayoutParams((int)(322 * mMap.dScaleFactorX), (int)(100 * mMap.dScaleFactorY), (int)(40 * mMap.dScaleFactorX) - 1 + 5, (int)(5 * mMap.dScaleFactorY) - 1);
            tv.Text = val + unit + " " + dtStr;
            tv.Typeface = GeoItemTV.getTypeface(this.Context, GeoItemTV.FONT_NAME_3);
            tv.SetTextColor(Color.CadetBlue);
            this.AddView(tv, lp);

            // Repeats only the length at the same offset, so the length itself ends up Blue on top
            // of both labels below it.
            var tv2 = new TextView(context);
            lp = new AbsoluteLayout.LayoutParams((int)(322 * mMap.dScaleFactorX), (int)(100 * mMap.dScaleFactorY), (int)(40 * mMap.dScaleFactorX) - 1 + 5, (int)(5 * mMap.dScaleFactorY) - 1);
            tv2.Text = val + unit;
            tv2.Typeface = GeoItemTV.getTypeface(this.Context, GeoItemTV.FONT_NAME_3);
            tv2.SetTextColor(Color.Blue);
            this.AddView(tv2, lp);


            Button b = new Button(context);
            b.Text = "Delete";
            // Placed near the bottom right of the 362 by 120 row, in scaled units.
            AbsoluteLayout.LayoutParams bp = new AbsoluteLayout.LayoutParams((int)(70 * mMap.dScaleFactorX), (int)(40 * mMap.dScaleFactorY), (int)(292 * mMap.dScaleFactorX), (int)(90 * mMap.dScaleFactorY) - 6);
            this.AddView(b, bp);
            b.Click += tbd_Click;
            b.SetTextSize(Android.Util.ComplexUnitType.Px, 12);
            this.SetBackgroundColor(Color.WhiteSmoke);
            // The alpha is applied to the background drawable created by the colour set just
            // above, so the row is partly transparent over the map.
            this.Background.SetAlpha(110);
        }

        /// <summary>
        /// Deletes the file whose name exactly matches this row's name plus ".kml", then rebuilds
        /// the whole trip list, which removes this row too.
        /// </summary>
        private void tbd_Click(object sender, EventArgs e)
        {
            var dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Trips/");
            var files = dir.ListFiles();
            if (files == null) return;
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Name.ToString().CompareTo(fname + ".kml") == 0)
                    files[i].Delete();
            }
            // The rebuild goes through mMap.tcoll, so the row updates whichever list that panel
            // holds.
            mMap.tcoll.tripList.rows.UpdateALL();
        }



        /// <summary>
        /// Checking copies the points into a new Track, adds it to the track overlay at index 1 of
        /// both map views, makes it active, and moves the main map to the first point.
        /// </summary>
        void chv_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ViewOnMap = this.chv.Checked;
            if (ViewOnMap)
            {
                // The checked path reads pts[0] for the seek, so it needs at least one point.
                int ptl = pts.Count();
                Track t = new Track(1, "Track 1");
                // A single Location is reused for every point; each TrackPoint is built from it
                // after its latitude and longitude are set.
                Android.Locations.Location l = new Android.Locations.Location("");
                for (int i = 0; i < ptl; i++)
                {
                    l.Latitude = pts[i].getLatitude();
                    l.Longitude = pts[i].getLongitude();
                    TrackPoint p = new TrackPoint(l);
                    t.add(p);
                }
                t.setVisible(true);
                ((MapFinWeb.TracksOverlay)mMap.mapView.overlays[1]).addTrack(t);
                ((MapFinWeb.TracksOverlay)mMap.mapView.overlays[1]).setActiveTrack(t);
                ((MapFinWeb.TracksOverlay)mMap.mapViewD.overlays[1]).addTrack(t);
                ((MapFinWeb.TracksOverlay)mMap.mapViewD.overlays[1]).setActiveTrack(t);
                // setSeekLocation takes longitude first, then latitude.
                mMap.mapView.setSeekLocation(pts[0].getLongitude(), pts[0].getLatitude());
                mMap.mapView.Invalidate();
                mMap.mapViewD.Invalidate();
            }
            else
            {
                // Unchecking adds an empty track and makes it active in both views, so the active
                // track no longer has this trip's points.
                Track t = new Track(1, "Track 1");
                t.setVisible(true);
                ((MapFinWeb.TracksOverlay)mMap.mapView.overlays[1]).addTrack(t);
                ((MapFinWeb.TracksOverlay)mMap.mapView.overlays[1]).setActiveTrack(t);
                ((MapFinWeb.TracksOverlay)mMap.mapViewD.overlays[1]).addTrack(t);
                ((MapFinWeb.TracksOverlay)mMap.mapViewD.overlays[1]).setActiveTrack(t);
                mMap.mapView.Invalidate();
                mMap.mapViewD.Invalidate();
            }
        }
        public override bool OnTouchEvent(MotionEvent e)
        {
            return base.OnTouchEvent(e);
        }
    }
    /// <summary>
    /// Waypoint panel laid out in fixed design pixels; drawing and touch are scaled so the whole
    /// panel fits the screen's scale factors.
    /// </summary>
    public class WayPtColl : AbsoluteLayout
    {

        int MyWidth;
        int MyHeight;
        public MapFinWeb.ALTABEX mMap;
        public MapFinWeb.WPTSView wayPtList;
        public EditText te;
        public CheckBox tb;

        /// <summary>
        /// The canvas is shrunk by the scale factors, so children placed in design pixels come out
        /// at screen size. With a factor of 2, a child at x = 100 draws at 50.
        /// </summary>
        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            canvas.Save(Android.Graphics.SaveFlags.Matrix);
            canvas.Scale(1.0f/mMap.dScaleFactorX, 1.0f/mMap.dScaleFactorY);
            base.DispatchDraw(canvas);
            canvas.Restore();
        }
        /// <summary>
        /// Touch points are scaled by the inverse of the drawing, so a tap at 50 reaches the child
        /// at 100 and hits the view drawn there.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            e.SetLocation((e.GetX() * mMap.dScaleFactorX), (e.GetY() * mMap.dScaleFactorY));
            return base.DispatchTouchEvent(e);
        }
        /// <summary>
        /// Resizes text on every child except the scroll list before the normal layout pass.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int n = ChildCount;
            for (int i = 0; i < n; i++)
            {
                View c = GetChildAt(i);
                // The exact type is compared, so a subclass of WPTSView would not be passed over.
                if (!c.GetType().Equals(typeof(MapFinWeb.WPTSView)))
                {
                    AbsoluteLayout.LayoutParams lp = (AbsoluteLayout.LayoutParams)c.LayoutParameters;
                    c.LayoutParameters = lp;
                    try
                    {
                        // The title keeps its 20 px size. Every other text child gets 12 px times
                        // the smaller scale factor. The size is set afresh each time, so repeated
                        // layout passes do not keep shrinking the text. Children that are not
                        // TextViews throw on the cast, and the catch skips them.
                        if (((TextView)c).Text.CompareTo("WayPoint Collection") != 0)
                        {
                            ((TextView)c).SetTextSize(Android.Util.ComplexUnitType.Px, 12f * System.Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
                        }
                    }
                    catch
                    {
                    }

                }
            }
            base.OnLayout(changed, l, t, r, b);
            
        }
        /// <summary>
        /// Children use fixed design pixels rather than the scale factors, because DispatchDraw
        /// already scales the whole panel.
        /// </summary>
        public WayPtColl(Context context, MapFinWeb.ALTABEX mMap)
            : base(context)
        {

            this.mMap = mMap;
            var w = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var d = w.DefaultDisplay;
            int width = d.Width;
            int height = d.Height;


            
            // The asset stream is closed once the bitmap is decoded, since the bitmap no longer
            // needs it.
            System.IO.Stream stream = context.Assets.Open("PanelS.png");
            Android.Graphics.Bitmap imageBitmap = BitmapFactory.DecodeStream(stream);
            stream.Close();
            // The scaled bitmap goes into an ImageView that is never added, so only the unscaled
            // bitmap, as the panel background, is shown.
            Bitmap nimageBitmap = Bitmap.CreateScaledBitmap(imageBitmap, 450,580, false);
            BitmapDrawable nimageBmpDrawable = new BitmapDrawable(imageBitmap);

            ImageView i = new ImageView(context);
            i.SetImageBitmap(nimageBitmap);
            AbsoluteLayout.LayoutParams im = new AbsoluteLayout.LayoutParams(450, 580, 0, 0);
            this.SetBackgroundDrawable(nimageBmpDrawable);

            TextView tv = new TextView(context);
            tv.Text = "WayPoint Collection";
            tv.SetTextSize(Android.Util.ComplexUnitType.Px, 20f);
            tv.SetTextColor(Color.Blue);
            // The title text is matched by OnLayout to keep its 20 px size, so changing it here
            // means changing it there too.
            AbsoluteLayout.LayoutParams lp = new AbsoluteLayout.LayoutParams(450, 40, 35, 25);
            this.AddView(tv, lp);

            tb = new CheckBox(context);
            tb.Text = "Search";
            tb.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams lpb = new AbsoluteLayout.LayoutParams(100, 40, 35, 65);
            this.AddView(tb, lpb);

            te = new EditText(context);
            te.Text = "";
            te.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams lpe = new AbsoluteLayout.LayoutParams(250, 40, 35 + 115, 65);
            this.AddView(te, lpe);
            // The list sits under the search row and fills the rest of the panel.
            wayPtList = new MapFinWeb.WPTSView(context, mMap);
            AbsoluteLayout.LayoutParams lpc = new AbsoluteLayout.LayoutParams(370, 575, 30, 105);
            this.AddView(wayPtList, lpc);

            MapFinWeb.MyButton ok = new MapFinWeb.MyButton(context, mMap);
            ok.Text = "Close";
            ok.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams lpok = new AbsoluteLayout.LayoutParams(70, 35, 340, 25);
            this.AddView(ok, lpok);

            tb.CheckedChange += tb_CheckedChange;
            te.TextChanged += te_TextChanged;
            // Closing restores the saved 3D view state, hides the panel and clears the background
            // on mMap.wp.
            ok.Click += (sender, e) => { mMap.Restore3DViewState(); this.Visibility = ViewStates.Invisible; mMap.wp.SetBackgroundColor(Android.Graphics.Color.Transparent); };
        }

        /// <summary>
        /// Every edit rebuilds the list, even when Search is unchecked and the text has no effect.
        /// </summary>
        void te_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            mMap.wcoll.wayPtList.rows.UpdateALL();
        }
        /// <summary>
        /// Toggling Search rebuilds the list so the filter is applied or removed at once.
        /// </summary>
        void tb_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            mMap.wcoll.wayPtList.rows.UpdateALL();
        }
    }
    /// <summary>
    /// Scroll container holding the single WPTGroup of waypoint rows.
    /// </summary>
    public class WPTSView : ScrollView
    {
        public MapFinWeb.WPTGroup rows;
        public MapFinWeb.ALTABEX mMap;
        /// <summary>
        /// ScrollView takes one child, so all rows live inside rows and are rebuilt there.
        /// </summary>
        public WPTSView(Context context, MapFinWeb.ALTABEX mMap)
            : base(context)
        {
            this.mMap = mMap;
            var w = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var d = w.DefaultDisplay;
            int width = d.Width;
            int height = d.Height;


            rows = new MapFinWeb.WPTGroup(this.Context, mMap);
            // The inner group is 1280 wide and as high as its rows, so the scroll view reaches
            // the last row however many are added.
            AbsoluteLayout.LayoutParams lpc = new AbsoluteLayout.LayoutParams(1280, ViewGroup.LayoutParams.WrapContent, 0, 0);
            this.AddView(rows, lpc);
        }
    }
    /// <summary>
    /// List of waypoint rows; UpdateALL rebuilds it from the POI store and the search settings on
    /// mMap.wcoll.
    /// </summary>
    public class WPTGroup : AbsoluteLayout
    {
        int MyWidth;
        int MyHeight;
        public MapFinWeb.ALTABEX mMap;
        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            base.DispatchDraw(canvas);
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

        }
        public WPTGroup(Context context, MapFinWeb.ALTABEX mMap)
            : base(context)
        {
            this.mMap = mMap;
            var w = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var d = w.DefaultDisplay;
            int width = d.Width;
            int height = d.Height;
        }
        /// <summary>
        /// Discards all rows and adds one GeoItemPV per POI that passes the search, in the order
        /// the POI store returns them.
        /// </summary>
        public void UpdateALL()
        {
            this.RemoveAllViews();
            int i;
            List<MapFinWeb.POI> todos = new List<MapFinWeb.POI>();
            todos = this.mMap.poiData.getAllPoints(false);
            MapFinWeb.GeoItemPV pv;
            int ItemNo = 0;
            for (i = 0; i < todos.Count(); i++)
            {
                // With Search on, the match is a case-insensitive substring test on the trimmed
                // text; empty text matches every name.
                if (mMap.wcoll.tb.Checked)
                {
                    if (todos[i].getName().ToUpper().Contains(mMap.wcoll.te.Text.Trim().ToUpper()))
                    {
                        // Distance from the current GPS fix is shown when there is one; without a
                        // fix the row gets 0.
                        if (mMap.mapView.gpsLocation != null)
                        {
                            pv = new MapFinWeb.GeoItemPV(this.Context, 1, todos[i].visible, todos[i].getName(), "", todos[i].getLatitude(), todos[i].getLongitude(), Distance.distance(mMap.mapView.gpsLocation.Latitude, mMap.mapView.gpsLocation.Longitude, todos[i].getLatitude(), todos[i].getLongitude()), todos[i].Phone, todos[i].Web, mMap);
                        }
                        else
                        {
                            pv = new MapFinWeb.GeoItemPV(this.Context, 1, todos[i].visible, todos[i].getName(), "", todos[i].getLatitude(), todos[i].getLongitude(), 0, todos[i].Phone, todos[i].Web, mMap);
                        }
                        // Here the cast comes before the +2: with a Y factor of 1.5 each step is
                        // 122, so the third row starts at 244. The x offset of 10 is not scaled.
                        AbsoluteLayout.LayoutParams lp = new AbsoluteLayout.LayoutParams((int)(362 * mMap.dScaleFactorX), (int)(80 * mMap.dScaleFactorY), 10, ((int)(80 * mMap.dScaleFactorY) + 2) * ItemNo);
                        // The checkbox mirrors the POI's stored visible flag, so the list matches
                        // what the map shows.
                        pv.chv.Checked = todos[i].visible;
                        this.AddView(pv, lp);
                        ItemNo += 1;
                    }
                }
                else
                {
                    // Without Search every POI is listed; the row setup matches the filtered case.
                    if (mMap.mapView.gpsLocation != null)
                    {
                        pv = new MapFinWeb.GeoItemPV(this.Context, 1, todos[i].visible, todos[i].getName(), "", todos[i].getLatitude(), todos[i].getLongitude(), Distance.distance(mMap.mapView.gpsLocation.Latitude, mMap.mapView.gpsLocation.Longitude, todos[i].getLatitude(), todos[i].getLongitude()), todos[i].Phone, todos[i].Web, mMap);
                    }
                    else
                    {
                        pv = new MapFinWeb.GeoItemPV(this.Context, 1, todos[i].visible, todos[i].getName(), "", todos[i].getLatitude(), todos[i].getLongitude(), 0, todos[i].Phone, todos[i].Web, mMap);
                    }
                    AbsoluteLayout.LayoutParams lp = new AbsoluteLayout.LayoutParams((int)(362 * mMap.dScaleFactorX), (int)(80 * mMap.dScaleFactorY), 10, ((int)(80 * mMap.dScaleFactorY) + 2) * ItemNo);
                    pv.chv.Checked = todos[i].visible;
                    this.AddView(pv, lp);
                    ItemNo += 1;
                }
            }
        }
    }

}
