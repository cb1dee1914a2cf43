/*
 * Opens the trip panel when pressed. The view highlights itself, saves the map's 3D view state and
 * rebuilds the panel's From and To spinners, each listing every stored point of interest by name.
 * The two spinners are placed one above the other and sized by the map's scale factors. The panel
 * is then shown, its trip rows are updated and its events are set up.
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
    public class RouteView : ImageView, View.IOnTouchListener
    {
        private ALTABEX mMap;
        public RouteView(Context context, ALTABEX mMap)
            : base(context)
        {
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
                mMap.Save3DViewState();
                // Removing both previous spinners first keeps repeated presses from stacking extra
                // pairs on the panel.
                mMap.tcoll.RemoveView(mMap.tcoll.spnWFrom);
                mMap.tcoll.RemoveView(mMap.tcoll.spnWTo);
                mMap.tcoll.spnWFrom = new Spinner(mMap.tcoll.Context);
                mMap.tcoll.spnWWFrom = new ArrayAdapter<string>(mMap.tcoll.Context, Android.Resource.Layout.SimpleSpinnerItem);
                List<POI> POIList = new List<POI>();

                POIList = mMap.poiData.getAllPoints(false);
                for (int i = 0; i < POIList.Count(); i++)
                {
                    mMap.tcoll.spnWWFrom.Add(POIList[i].getName());

                }

                mMap.tcoll.spnWFrom.Adapter = mMap.tcoll.spnWWFrom;

                // From sits at (150, 145) and To sits 40 units lower at (150, 185), both 260 wide.
                // With dScaleFactorX 2 and dScaleFactorY 1.5, the height is 48, then 72, x becomes
                // 300, y 217 and width 520.
                AbsoluteLayout.LayoutParams lp = new AbsoluteLayout.LayoutParams(260, (int)( 45 + 5d * (mMap.dScaleFactorX / 3)), 150, 145);
                lp.X = (int)(lp.X * mMap.dScaleFactorX);
                lp.Y = (int)(lp.Y * mMap.dScaleFactorY);
                lp.Width = (int)(lp.Width * mMap.dScaleFactorX);
                lp.Height = (int)(lp.Height * mMap.dScaleFactorY);
                mMap.tcoll.AddView(mMap.tcoll.spnWFrom, lp);
                mMap.tcoll.spnWFrom.SetSelection(0);
                // The handler resizes the shown item's text to 12 px times the smaller scale
                // factor, and a failed cast or missing child is ignored.
                mMap.tcoll.spnWFrom.ItemSelected += delegate(object sender, AdapterView.ItemSelectedEventArgs se)
                {
                    try
                    {
                        ((TextView)((ViewGroup)se.Parent).GetChildAt(0)).SetTextSize(
                                                  Android.Util.ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
                    }
                    catch { }
                };
                mMap.tcoll.spnWTo = new Spinner(mMap.tcoll.Context);
                mMap.tcoll.spnWWTo = new ArrayAdapter<string>(mMap.tcoll.Context, Android.Resource.Layout.SimpleSpinnerItem);
                POIList = new List<POI>();

                // The points are fetched again so the To list gets its own adapter holding the
                // same names.
                POIList = mMap.poiData.getAllPoints(false);
                for (int i = 0; i < POIList.Count(); i++)
                {
                    mMap.tcoll.spnWWTo.Add(POIList[i].getName());

                }

                mMap.tcoll.spnWTo.Adapter = mMap.tcoll.spnWWTo;
                lp = new AbsoluteLayout.LayoutParams(260, (int)( 45 + 5d * (mMap.dScaleFactorX / 3)), 150, 185);
                lp.X = (int)(lp.X * mMap.dScaleFactorX);
                lp.Y = (int)(lp.Y * mMap.dScaleFactorY);
                lp.Width = (int)(lp.Width * mMap.dScaleFactorX);
                lp.Height = (int)(lp.Height * mMap.dScaleFactorY);
                mMap.tcoll.AddView(mMap.tcoll.spnWTo, lp);
                mMap.tcoll.spnWTo.SetSelection(0);
                mMap.tcoll.spnWTo.ItemSelected += delegate(object sender, AdapterView.ItemSelectedEventArgs se)
                {
                    try
                    {
                        ((TextView)((ViewGroup)se.Parent).GetChildAt(0)).SetTextSize(
                                                  Android.Util.ComplexUnitType.Px, 12 * Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY));
                    }
                    catch { }
                };
                mMap.tcoll.Visibility = Android.Views.ViewStates.Visible;
                mMap.tcoll.RefreshDrawableState();
                mMap.tcoll.Invalidate();
                 mMap.tcoll.tripList.rows.UpdateALL();
                // SetEvents is the last step, after both new spinners are on the panel.
                mMap.tcoll.SetEvents();
            }

            // Returning false leaves the event to the view's own handling.
            return false;
        }

        }

}
