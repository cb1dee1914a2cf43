/*
 * Button that switches the map view's GPS status and shows one of three images: on, off, or
 * unavailable when the map reports no location source.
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
    public class GPSView:ImageView,View.IOnTouchListener
    {
        /// <summary>
        /// Status holds the state requested by the last press, which is not necessarily the one the
        /// map accepted.
        /// </summary>
        private int Status;
        public MapView mv;
        public Bitmap on;
        public Bitmap off;
        public Bitmap dis;
        public GPSView(Context context, MapView mv, Bitmap on, Bitmap off, Bitmap dis):base(context)
        {
        this.mv=mv;
        this.on = on;
        this.off = off;
        this.dis = dis;
        SetOnTouchListener(this);

        }
        public bool OnTouch(View v, MotionEvent e)
        {
            MotionEventActions action = e.Action;
            if (action == MotionEventActions.Down)
            {
                // A press asks for the opposite of the map's state, so a press while the location
                // source is unavailable changes nothing.
                Status = (mv.Status == 0) ? 1 : 0;
                if (mv.LocStatus == 0)
                {
                    SetImageBitmap(dis);
                }
                else
                {
                    mv.SetGPSStatus(Status,1);
                    // The icon follows mv.Status as read after the call, so it shows what the map
                    // ended up with rather than what was asked for.
                    if (mv.Status == 0)
                    {
                        SetImageBitmap(off);
                    }
                    else {
                        SetImageBitmap(on);
                    }
                }
            }
            // Returning false leaves the event to the view's own handling.
            return false;
        }
    }
}
