/*
 * Toggles whether the MapView shows its map each time this view is pressed, then asks the map view
 * to redraw.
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
   internal class D3View : ImageView, View.IOnTouchListener
    {
        private MapView mv;
        public D3View(Context context, MapView mv)
            : base(context)
        {
            this.mv = mv;
            SetOnTouchListener(this);
        }
        public bool OnTouch(View v, MotionEvent e)
        {
            MotionEventActions action = e.Action;
            if (action == MotionEventActions.Down)
            {
                if (mv.ShowMap)
                {
                    mv.ShowMap = false;
                }
                else {
                    mv.ShowMap = true;
                    
                }
                // Invalidate makes the flipped ShowMap flag appear, since nothing else here
                // triggers a redraw.
                mv.Invalidate();
            }
            // Returning false leaves the event to the view's own handling.
            return false;
        }
        }

}
