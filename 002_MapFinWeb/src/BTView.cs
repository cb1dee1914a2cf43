/*
 * Turns a press on the search button into a place lookup. The text in the ETView is geocoded
 * through a list of map providers, and the matches are copied into the LTView's three parallel
 * lists. The LTView then rebuilds its rows and redraws. The button only holds references to the
 * views it links and keeps no state of its own between presses.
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
    public class BTView : Button, View.IOnTouchListener
    {
        private MapView mv;
        private ETView et;
        private LTView lt;
        public BTView(Context context, MapView mv, ETView et, LTView lt)
            : base(context)
        {
            this.mv = mv;
            this.et = et;
            this.lt = lt;
            SetOnTouchListener(this);

        }
        public bool OnTouch(View v, MotionEvent e)
        {

            MotionEventActions action = e.Action;
            if (action == MotionEventActions.Down)
            {
                // A new GeoCoder with all its providers is built on every press, and the order of
                // the AddProvider calls is the order of preference handed to it.
                GeoCoder geoCoder = new GeoCoder();
                //Add Preferred Provider
                geoCoder.AddProvider(new GoogleGmap());
                geoCoder.AddProvider(new BingMap());
                geoCoder.AddProvider(new CloudMade());
                geoCoder.AddProvider(new YahooPlaceFinder());
                geoCoder.AddProvider(new MapQuestMap());
                geoCoder.AddProvider(new OpenStreetMap());
                //Get the Coordinates
                IGeoCodeResult geoResult = geoCoder.GetCoordinates(et.Text);

             

                //Return Result
                if (geoResult.HasValue)
                {
                    // The three lists are cleared together and filled in the same loop, so index i
                    // in each describes the same location, which ValSet relies on.
                    lt.Address.Clear();
                    lt.Long.Clear();
                    lt.Lat.Clear();
                    for (int i = 0; i < geoResult.Locations.Count; i++)
                    {
                        lt.Address.Add(geoResult.Locations[i].Address);
                        lt.Long.Add(geoResult.Locations[i].Longitude);
                        lt.Lat.Add(geoResult.Locations[i].Latitude);
                    }
                    // When the lookup has no value, this block is skipped and the list keeps
                    // showing the previous results.
                    lt.ValSet();
                    lt.Invalidate();
                }
            }
            // Returning true consumes every touch event, not only the press that starts the
            // lookup.
            return true;
        }

        }

}
