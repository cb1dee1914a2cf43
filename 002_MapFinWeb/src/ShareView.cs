/*
 * Opens the share panel when pressed: the view turns a translucent violet, the map saves its 3D
 * view state, and the share panel is made visible.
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
    public class ShareView : ImageView, View.IOnTouchListener
    {
        private ALTABEX mMap;
        public ShareView(Context context, ALTABEX mMap)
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
                mMap.spanel.Visibility = Android.Views.ViewStates.Visible;

            }

            // Returning false leaves the event to the view's own handling.
            return false;
        }

        }

}
