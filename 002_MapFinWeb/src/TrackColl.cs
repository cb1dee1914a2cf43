/*
 * Builds and runs a floating panel for filtering trips: a title, a "From" date row, a "To" date
 * row, "Beginning" and "Ending" place pickers, a scrolling trip list and two buttons, all placed
 * at fixed coordinates. The panel shares the ALTABEX instance's scale factors: its children are
 * laid out in scaled pixels, and DispatchDraw and DispatchTouchEvent convert between that space
 * and the screen. Any checkbox toggle or spinner selection ends in the same call, UpdateALL on the
 * list's TrackGroup, reached through mMap.tcoll. Spinner handlers are attached only when the owner
 * calls SetEvents, after construction. The Hide Track button resets the track overlay on both map
 * views, and Close hides the panel.
 */
using System;
using System.Net.Mail;
using System.IO;
using System.IO.Compression;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using System.Collections.Generic;
using System.Linq;




using Android.Locations;

using GMap.NET;
using GMap.NET.MapProviders;
using Android.Util;
using SharpKml.Base;
using SharpKml.Dom;




namespace MapFinWeb
{
	/// <summary>
	/// Panel of filter controls above a TrackSView list. Child positions and sizes are in layout
	/// units that DispatchDraw shrinks by the ALTABEX scale factors.
	/// </summary>
	public class TrackColl : AbsoluteLayout
    {
        /// <summary>
        /// Shared owner: supplies the scale factors, the point data for the place spinners, both
        /// map views and the tcoll route the handlers use.
        /// </summary>
        public ALTABEX mMap;
        public TrackSView tripList;
        public EditText te;
        private int MyWidth;
        private int MyHeight;

        /// <summary>
        /// tb and tb2 enable the "From" and "To" date rows; tbFrom and tbTo enable the "Beginning"
        /// and "Ending" place rows. Toggling any of them calls UpdateALL.
        /// </summary>
        public CheckBox tb;
        public CheckBox tb2;
        public CheckBox tbFrom;
        public CheckBox tbTo;

        /// <summary>
        /// Day, month and year spinners for the "From" row. Each spinner is paired with the adapter
        /// that holds its string entries.
        /// </summary>
        public Spinner spnWDate;
        public ArrayAdapter<string> spnWWDate;
        public Spinner spnWMonth;
        public ArrayAdapter<string> spnWWMonth;
        public Spinner spnWYear;
        public ArrayAdapter<string> spnWWYear;

        public MyButton tbr;

        public Spinner spnWDate2;
        public ArrayAdapter<string> spnWWDate2;
        public Spinner spnWMonth2;
        public ArrayAdapter<string> spnWWMonth2;
        public Spinner spnWYear2;
        public ArrayAdapter<string> spnWWYear2;

        /// <summary>
        /// Place spinners listing POI names in the order getAllPoints(false) returns them, so a
        /// selected index lines up with that list.
        /// </summary>
        public Spinner spnWFrom;
        public ArrayAdapter<string> spnWWFrom;
        public Spinner spnWTo;
        public ArrayAdapter<string> spnWWTo;










        /// <summary>
        /// Draws every child under a 1/scale matrix, so a child laid out 100 wide with
        /// dScaleFactorX = 2 appears 50 pixels wide. Save and Restore keep the scale from leaking
        /// into later drawing on the same canvas.
        /// </summary>
        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            canvas.Save(SaveFlags.Matrix);
            canvas.Scale(1f/ mMap.dScaleFactorX, 1f / mMap.dScaleFactorY);
            base.DispatchDraw(canvas);
            canvas.Restore();
        }
        /// <summary>
        /// Inverse of DispatchDraw: multiplies the touch point by the scale factors, so a tap at
        /// screen x = 50 with factor 2 reaches children as x = 100, matching where they were laid
        /// out.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            e.SetLocation(e.GetX() * mMap.dScaleFactorX, e.GetY() * mMap.dScaleFactorY);
            return base.DispatchTouchEvent(e);
        }
        /// <summary>
        /// Before the normal layout pass, resizes the text of each child except the list view. The
        /// size is 12 times the smaller scale factor; after DispatchDraw's 1/scale matrix it shows
        /// near 12 screen pixels when both factors are equal.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0, e = this.ChildCount; i < e; i++)    //put-update-scaling for the newly created views
            {
                View vChildView = this.GetChildAt(i);
                // Compares the exact runtime type, so only a TrackSView itself is skipped.
                if (!vChildView.GetType().Equals(typeof(TrackSView)))
                {
                    AbsoluteLayout.LayoutParams ChildLayoutParams = (AbsoluteLayout.LayoutParams)vChildView.LayoutParameters;
                    vChildView.LayoutParameters = ChildLayoutParams;
                    try
                    {
                        // Spinners are not TextViews, so the cast throws and the empty catch skips
                        // them. The title is matched by its text and keeps the 20 px size set in
                        // the constructor.
                        if (!((TextView)vChildView).Text.Equals("Trips Collection"))
                        {
                            ((TextView)vChildView).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
                        }
                    }
                    catch { }
                }
            }
            base.OnLayout(changed, l, t, r, b);
        }

        /// <summary>
        /// Builds every child once, in fixed order and positions. The constructor needs mMap's
        /// scale factors and poiData. Spinner selection handlers are not attached here; SetEvents
        /// does that.
        /// </summary>
        public TrackColl(Context context,ALTABEX mMap) : base(context)
        {

            this.mMap = mMap;

            IWindowManager wm = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = wm.DefaultDisplay;
            int width = display.Width;
            int height = display.Height;



            
            Stream SRead=null;
            Bitmap panelBitmap=null;
            Bitmap myBitmap=null;
            BitmapDrawable bD =null;

            

 
            // Assets.Open throws if the asset is missing, so construction fails without a panel.
            SRead = context.Assets.Open("PanelS.png");
            panelBitmap = BitmapFactory.DecodeStream(SRead);
            SRead.Close();
            myBitmap = Bitmap.CreateScaledBitmap(panelBitmap, 450, 580, false);
            bD = new BitmapDrawable(panelBitmap);

            ImageView img = new ImageView(context);
            img.SetImageBitmap(myBitmap);
            AbsoluteLayout.LayoutParams ALLImga = new AbsoluteLayout.LayoutParams(450, 580, 0, 0);
            // The background uses the unscaled asset bitmap. As a background drawable it is
            // stretched to the panel's bounds.
            SetBackgroundDrawable(bD);

            TextView textview = new TextView(context);
            textview.Text = "Trips Collection";
            textview.SetTextSize(ComplexUnitType.Px, 20);
            textview.SetTextColor(Color.Blue);
            // Layout params take width, height, x and y in that order. The rows below step down by
            // 40 units: 65, 105, 145, 185.
            AbsoluteLayout.LayoutParams ALLTV = new AbsoluteLayout.LayoutParams(450, 40, 35, 25);
            this.AddView(textview, ALLTV);

            tb = new CheckBox(context);
            tb.Text = "From";
            tb.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams ALLTb = new AbsoluteLayout.LayoutParams(100, 40, 35, 65);
            this.AddView(tb, ALLTb);

            spnWDate = new Spinner(context);
            spnWWDate = new ArrayAdapter<string>(context,  Android.Resource.Layout.SimpleSpinnerItem);
            for (int z = 0; z < 31; z++)
            {
                spnWWDate.Add((z + 1).ToString());
            }
            spnWDate.Adapter = spnWWDate;
            // Spinner height grows with the horizontal scale: dScaleFactorX = 3 gives 45 + 5 = 50,
            // and 1.5 gives 45 + (int)2.5 = 47.
            AbsoluteLayout.LayoutParams ALLspnWD = new AbsoluteLayout.LayoutParams(80, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 150, 65);
            this.AddView(spnWDate, ALLspnWD);

            spnWMonth = new Spinner(context);
            spnWWMonth = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            string[] str_months = {"Jan" , "Feb" , "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
            spnWWMonth.Add(str_months[0]);
            spnWWMonth.Add(str_months[1]);
            spnWWMonth.Add(str_months[2]);
            spnWWMonth.Add(str_months[3]);
            spnWWMonth.Add(str_months[4]);
            spnWWMonth.Add(str_months[5]);
            spnWWMonth.Add(str_months[6]);
            spnWWMonth.Add(str_months[7]);
            spnWWMonth.Add(str_months[8]);
            spnWWMonth.Add(str_months[9]);
            spnWWMonth.Add(str_months[10]);
            spnWWMonth.Add(str_months[11]);

            spnWMonth.Adapter = spnWWMonth;
            AbsoluteLayout.LayoutParams ALLspnWM = new AbsoluteLayout.LayoutParams(90, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 230, 65);
            this.AddView(spnWMonth, ALLspnWM);

            spnWYear = new Spinner(context);
            spnWWYear = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            // Adds z + 1, so entries run from 2014 up to the later of 2020 and the current year.
            // In a year past 2020 the list ends at the current year.
            for (int z = 2013; z < Math.Max(2020, DateTime.Now.Year); z++)
            {
                spnWWYear.Add((z + 1).ToString());
            }
            spnWYear.Adapter = spnWWYear;
            AbsoluteLayout.LayoutParams ALLspnWY = new AbsoluteLayout.LayoutParams(90, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 320, 65);
            this.AddView(spnWYear, ALLspnWY);







            // The "To" row repeats the "From" row 40 units lower, with its own adapters and the
            // same month names.
            tb2 = new CheckBox(context);
            tb2.Text = "To";
            tb2.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams ALLTb2 = new AbsoluteLayout.LayoutParams(100, 40, 35, 105);
            this.AddView(tb2, ALLTb2);

            spnWDate2 = new Spinner(context);
            spnWWDate2 = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            for (int z = 0; z < 31; z++)
            {
                spnWWDate2.Add((z + 1).ToString());
            }
            spnWDate2.Adapter = spnWWDate2;
            AbsoluteLayout.LayoutParams ALLspnWD2 = new AbsoluteLayout.LayoutParams(80, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 150, 105);
            this.AddView(spnWDate2, ALLspnWD2);

            spnWMonth2 = new Spinner(context);
            spnWWMonth2 = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            spnWWMonth2.Add(str_months[0]);
            spnWWMonth2.Add(str_months[1]);
            spnWWMonth2.Add(str_months[2]);
            spnWWMonth2.Add(str_months[3]);
            spnWWMonth2.Add(str_months[4]);
            spnWWMonth2.Add(str_months[5]);
            spnWWMonth2.Add(str_months[6]);
            spnWWMonth2.Add(str_months[7]);
            spnWWMonth2.Add(str_months[8]);
            spnWWMonth2.Add(str_months[9]);
            spnWWMonth2.Add(str_months[10]);
            spnWWMonth2.Add(str_months[11]);

            spnWMonth2.Adapter = spnWWMonth2;
            AbsoluteLayout.LayoutParams ALLspnWM2 = new AbsoluteLayout.LayoutParams(90, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 230, 105);
            this.AddView(spnWMonth2, ALLspnWM2);

            spnWYear2 = new Spinner(context);
            spnWWYear2 = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            for (int z = 2013; z < Math.Max(2020, DateTime.Now.Year); z++)
            {
                spnWWYear2.Add((z + 1).ToString());
            }
            spnWYear2.Adapter = spnWWYear2;
            AbsoluteLayout.LayoutParams ALLspnWY2 = new AbsoluteLayout.LayoutParams(90, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 320, 105);
            this.AddView(spnWYear2, ALLspnWY2);


            





            tbFrom = new CheckBox(context);
            tbFrom.Text = "Beginning";
            tbFrom.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams ALLTbFrom = new AbsoluteLayout.LayoutParams(140, 40, 35, 145);
            this.AddView(tbFrom, ALLTbFrom);

            // The place list is fetched once here and again for the "Ending" spinner. The two
            // spinners fill from separate calls, so each holds the names present at construction
            // time.
            spnWFrom = new Spinner(context);
            spnWWFrom = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            var data = new List<POI>();
            data = mMap.poiData.getAllPoints(false);
            for (int z = 0; z < data.Count(); z++)
            {
                spnWWFrom.Add(data[z].getName());
            }
            spnWFrom.Adapter = spnWWFrom;
            AbsoluteLayout.LayoutParams ALLspnWFr = new AbsoluteLayout.LayoutParams(260, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 150, 145);
            this.AddView(spnWFrom, ALLspnWFr);



            tbTo = new CheckBox(context);
            tbTo.Text = "Ending";
            tbTo.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams ALLTbTo = new AbsoluteLayout.LayoutParams(140, 40, 35, 185);
            this.AddView(tbTo, ALLTbTo);

            spnWTo = new Spinner(context);
            spnWWTo = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            data = new List<POI>();
            data = mMap.poiData.getAllPoints(false);
            for (int z = 0; z < data.Count(); z++)
            {
                spnWWTo.Add(data[z].getName());
            }
            spnWTo.Adapter = spnWWTo;
            AbsoluteLayout.LayoutParams ALLspnWTo2 = new AbsoluteLayout.LayoutParams(260, 45 + (int)(5.0 * (mMap.dScaleFactorX / 3.0)), 150, 185);
            this.AddView(spnWTo, ALLspnWTo2);



            

			tripList = new TrackSView (context,mMap);
            // Unlike the other children, the list's size is multiplied by the scale factors. With
            // factor 2 it is laid out 740 by 890 and drawn at 370 by 445 after DispatchDraw's
            // scale.
            AbsoluteLayout.LayoutParams ALLtripList = new AbsoluteLayout.LayoutParams((int)(370f * mMap.dScaleFactorX), (int)(445f * mMap.dScaleFactorY), 30, 230);
            this.AddView (tripList, ALLtripList);





            // MyButton takes mMap as well as the context; both buttons sit on the title row at y =
            // 25.
            tbr = new MyButton(context,mMap);
			tbr.Text = "Hide Track";
			tbr.SetTextColor (Color.Black);
            AbsoluteLayout.LayoutParams ALLtbr = new AbsoluteLayout.LayoutParams(140, 35, 190, 25);
            this.AddView(tbr, ALLtbr);

            MyButton tbz = new MyButton(context, mMap);
            tbz.Text = "Close";
            tbz.SetTextColor(Color.Black);
            AbsoluteLayout.LayoutParams ALLtbz = new AbsoluteLayout.LayoutParams(60, 35, 350, 25);
            this.AddView(tbz, ALLtbz);

            // The checkbox handlers are attached before the selections below, so the spinner
            // selections set next fire no handler of this class.
            tb.CheckedChange += tb_CheckedChange;
            tb2.CheckedChange += tb2_CheckedChange;

            // Defaults: the "From" row shows the first day, month and year entries; the "To" row
            // is set to today.
            spnWDate.SetSelection(0);
            spnWMonth.SetSelection(0);
            spnWYear.SetSelection(0);
            spnWDate2.SetSelection(DateTime.Now.Day-1);
            spnWMonth2.SetSelection(DateTime.Now.Month-1);
            // The year index is the year minus 2014, because the year list starts at 2014.
            spnWYear2.SetSelection(DateTime.Now.Year-2014);
            spnWFrom.SetSelection(0);
            spnWTo.SetSelection(0);

            tbFrom.CheckedChange += tbFrom_CheckedChange;
            tbTo.CheckedChange += tbTo_CheckedChange;

            // Close restores the 3D view state on mMap, hides the panel without removing it, and
            // makes mMap.rv's background transparent.
            tbz.Click += delegate
            {
                mMap.Restore3DViewState();
                Visibility = ViewStates.Invisible;
                mMap.rv.SetBackgroundColor(Color.Transparent);
            };


            // Hide Track clears the active track on both map views. Each view's overlay at index 1
            // must be a TracksOverlay; otherwise `as` yields null and the next call throws.
            tbr.Click += delegate
            {
                // Clears the overlay and resets its track, steps, sub-step and step index.
                // setActiveTrack then receives the just-nulled myTrack.
                var overlay = mMap.mapView.overlays[1];
                (overlay as TracksOverlay).clear();
                (overlay as TracksOverlay).myTrack=null;
                (overlay as TracksOverlay).Steps = null;
                (overlay as TracksOverlay).SubStep = null;
                (overlay as TracksOverlay).activeStep = 0;
                (overlay as TracksOverlay).setActiveTrack((overlay as TracksOverlay).myTrack);
                // Same reset on the second map view, so both maps stop showing the track.
                var overlayD = mMap.mapViewD.overlays[1];
                (overlayD as TracksOverlay).clear();
                (overlayD as TracksOverlay).myTrack = null;
                (overlayD as TracksOverlay).Steps = null;
                (overlayD as TracksOverlay).SubStep = null;
                (overlayD as TracksOverlay).activeStep = 0;
                (overlayD as TracksOverlay).setActiveTrack((overlayD as TracksOverlay).myTrack);
                // Drops mMap.drs as well, then invalidates both map views so they redraw without
                // the track.
                mMap.drs = null;

                mMap.mapView.Invalidate();
                mMap.mapViewD.Invalidate();
            };





        }

        /// <summary>
        /// Like every other handler here, reaches the list through mMap.tcoll rather than this, so
        /// that field must be set before any control changes.
        /// </summary>
        private void tbTo_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            mMap.tcoll.tripList.rows.UpdateALL();
        }
        private void tbFrom_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        /// <summary>
        /// Attaches the eight spinner handlers. It is not called by the constructor, so it must run
        /// once afterwards for spinner changes to refresh the list. Calling it twice attaches each
        /// handler twice, and every selection then runs UpdateALL twice.
        /// </summary>
        public void SetEvents()
        {
            spnWDate.ItemSelected += spnWDate_ItemSelected;
            spnWMonth.ItemSelected += spnWMonth_ItemSelected;
            spnWYear.ItemSelected += spnWYear_ItemSelected;

            spnWDate2.ItemSelected += spnWDate2_ItemSelected;
            spnWMonth2.ItemSelected += spnWMonth2_ItemSelected;
            spnWYear2.ItemSelected += spnWYear2_ItemSelected;

            spnWFrom.ItemSelected += spnWFrom_ItemSelected ;
            spnWTo.ItemSelected += spnWTo_ItemSelected;

        }

        /// <summary>
        /// All eight spinner handlers share one pattern: resize the shown item's text, then call
        /// UpdateALL.
        /// </summary>
        private void spnWTo_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The spinner's first child is the view showing the current selection. Resizing it
            // matches OnLayout's 12 × smaller-scale rule. Any failure, such as a missing or
            // non-TextView child, is swallowed, so the refresh below still runs.
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            // Called on every selection, including ones that repeat the current value.
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        private void spnWFrom_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        private void spnWYear2_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        private void spnWMonth2_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            mMap.tcoll.tripList.rows.UpdateALL();
        }


        private void spnWDate2_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        private void spnWYear_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        private void spnWMonth_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        private void spnWDate_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(ComplexUnitType.Px, 12f * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
            }
            catch { }
            mMap.tcoll.tripList.rows.UpdateALL();
        }

        /// <summary>
        /// tb2 and tb share this same refresh.
        /// </summary>
        private void tb2_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            mMap.tcoll.tripList.rows.UpdateALL();
        }
        private void tb_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            mMap.tcoll.tripList.rows.UpdateALL();
        }

    }






    /// <summary>
    /// Scrollable holder for the trip list. TrackColl sets its size and position; this class owns
    /// the TrackGroup stored in rows.
    /// </summary>
    public class TrackSView : ScrollView 
    {
        /// <summary>
        /// The list content. TrackColl's handlers call UpdateALL on it through
        /// mMap.tcoll.tripList.rows.
        /// </summary>
        public TrackGroup rows;

        public ALTABEX mMap;



        /// <summary>
        /// Creates the TrackGroup with the same mMap and adds it as the scroll view's only child.
        /// </summary>
        public TrackSView(Context context,ALTABEX mMap) : base(context)
        {
            this.mMap = mMap;
            IWindowManager wm = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = wm.DefaultDisplay;
            int width = display.Width;
            int height = display.Height;

            // The list content is laid out 1280 wide and as high as its rows. Scrolling covers
            // whatever exceeds the view size set by TrackColl.
            rows = new TrackGroup(base.Context,mMap);
            AbsoluteLayout.LayoutParams ALLa = new AbsoluteLayout.LayoutParams(1280, ViewGroup.LayoutParams.WrapContent, 0, 0);
            this.AddView(rows, ALLa);

        }

    }




}
