/*
 * Opens the search panel when tapped. The view highlights itself, rebuilds the panel's place
 * spinner from scratch and shows the panel. The spinner lists "Me" first and then every stored
 * point of interest by name. Its size and position come from the map's scale factors, and the
 * map's 3D view state is saved as the panel opens.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Hardware;
using Android.OS;
using Android.Locations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Lucuma;
using Lucuma.Libs;
using System.Linq;
using System.Net.Mail;
using System.Net.Security;





namespace MapFinWeb
{
    public class BinocularView : ImageView, View.IOnTouchListener
    {
        private MapView mv;
        public Handler mh;
        private Context cnt;
        private ALTABEX mMap;
        public BinocularView(Context context, MapView mv, Handler mh,ALTABEX mMap)
            : base(context)
        {
            this.mv = mv;
            cnt = context;
            this.mh = mh;
            this.mMap = mMap;
            SetOnTouchListener(this);


        }
        public bool OnTouch(View v, MotionEvent e)
        {
            MotionEventActions action = e.Action;
            if (action == MotionEventActions.Down)
            {
                SetBackgroundColor(Color.Violet);
                Background.SetAlpha(100);
                // The old spinner is removed before a new one replaces it, so repeated taps leave
                // a single spinner on the panel.
                mMap.bpanel.RemoveView(mMap.bpanel.spWCAT);
                mMap.bpanel.spWCAT = new Spinner(mMap.bpanel.Context);
                mMap.bpanel.spnWW = new ArrayAdapter<string>(this.Context, Android.Resource.Layout.SimpleSpinnerItem);
                mMap.bpanel.spnWW.Add("Me");
                List<POI> POIList = new List<POI>();
                 mMap.bpanel.spWCAT.Adapter = mMap.bpanel.spnWW;
                POIList = mMap.poiData.getAllPoints(false);
                for (int i = 0; i < POIList.Count(); i++)
                {
                    mMap.bpanel.spnWW.Add(POIList[i].getName());

                }
                // The base box is 240 wide at (160, 170), and its height grows with the X factor
                // before scaling. With dScaleFactorX 1.5 and dScaleFactorY 1.2 the height is 47,
                // then 56, x becomes 240, y 204 and width 360.
                AbsoluteLayout.LayoutParams lp = new AbsoluteLayout.LayoutParams(240, (int)( 45 + 5d* (mMap.dScaleFactorX / 3)), 160, 130 + 40);
                lp.X = (int)(lp.X * mMap.dScaleFactorX);
                lp.Y = (int)(lp.Y * mMap.dScaleFactorY);
                lp.Width = (int)(lp.Width * mMap.dScaleFactorX);
                lp.Height = (int)(lp.Height * mMap.dScaleFactorY);
                // Each selection resizes the shown item's text to 12 px times the smaller scale
                // factor, and any failure in the cast chain is ignored.
                mMap.bpanel.spWCAT.ItemSelected += delegate(object sender, AdapterView.ItemSelectedEventArgs se)
                {
                    try
                    {
                        ((TextView)((ViewGroup)se.Parent).GetChildAt(0)).SetTextSize(
                                                  Android.Util.ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
                    }
                    catch { }
                };
                mMap.bpanel.spWCAT.SetSelection(1);
                // The selection ends on entry 0, "Me".
                mMap.bpanel.spWCAT.SetSelection(0);
                mMap.bpanel.AddView(mMap.bpanel.spWCAT, lp);
                mMap.bpanel.bSrch.SetText("Search", TextView.BufferType.Normal);
                  mMap.bpanel.Visibility = Android.Views.ViewStates.Visible;
                mMap.Save3DViewState();
            }
            // Returning false leaves the event to the view's own handling.
            return false;
        }

        }

}
