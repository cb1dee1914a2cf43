/*
 * Opens the map-provider panel when pressed, after highlighting itself and saving the map's 3D
 * view state.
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
    public class MPICView : ImageView, View.IOnTouchListener
    {
        private ALTABEX mMap;
        public MPICView(Android.Content.Context context, ALTABEX mMap)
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
                // While the category spinner is on its first entry, the provider spinner is moved
                // to the index held in mMap.mapProvider, so it opens on the current provider.
                if (mMap.mpanel.spCAT.SelectedItemPosition == 0)
                {

                    mMap.mpanel.spCATW.SetSelection(mMap.mapProvider);
                }
                SetBackgroundColor(Color.Violet);
                Background.SetAlpha(100);
                mMap.Save3DViewState();
                
                mMap.mpanel.SetSelHand();
                mMap.mpanel.Visibility = Android.Views.ViewStates.Visible;

            }

            // Returning false leaves the event to the view's own handling.
            return false;
        }

        }

}
