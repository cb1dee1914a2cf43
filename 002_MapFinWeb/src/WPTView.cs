/*
 * Opens the way point panel when pressed, after refreshing its rows and saving the map's 3D view
 * state.
 */
using System;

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
using System.Net.Mail;
using System.Net.Security;





namespace MapFinWeb
{
    public class WPTView : ImageView, View.IOnTouchListener
    {
        private ALTABEX mMap;
        public WPTView(Android.Content.Context context, ALTABEX mMap)
            : base(context)
        {
            this.mMap = mMap;
            SetOnTouchListener(this);


        }
        public bool OnTouch(View v, MotionEvent e)
        {
            // The highlight is set for every touch event, including moves and releases, not only
            // the first press.
            SetBackgroundColor(Color.Violet);
            Background.SetAlpha(100);
            MotionEventActions action = e.Action;
            if (action == MotionEventActions.Down)
            {
                mMap.wcoll.wayPtList.rows.UpdateALL();
                mMap.Save3DViewState();
                mMap.wcoll.Visibility = Android.Views.ViewStates.Visible;
            }
            // Returning false leaves the event to the view's own handling.
            return false;
        }
    }

}
