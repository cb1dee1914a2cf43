/*
 * List of geocoding matches, backed by three public parallel lists that a caller fills and then
 * turns into rows by calling ValSet. Index i of Address, Lat and Long describes the same match, so
 * Lat and Long must hold at least as many entries as Address.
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
using System.Net.Mail;
using System.Net.Security;




namespace MapFinWeb
{
    public class LTView : ListView
    {
        private MapView mv;
        public List<string> Address;
        public List<double> Long;
        public List<double> Lat;
        public LTView(Context context, MapView mv)
            : base(context)
        {
            this.mv = mv;
                Address = new List<string>();
                Long = new List<double>();
                Lat= new List<double>();

        }
 
        /// <summary>
        /// Replaces the adapter on each call. A match ("Main St", 40.5, -3.7) becomes the row "Main
        /// St, Lat: 40.5, Long:-3.7", and an empty Address list gives the single row "Nothing
        /// Found".
        /// </summary>
        public void ValSet()
        {
                if (Address.Count > 0)
                {
                    ArrayAdapter ad = new ArrayAdapter<string>(this.Context, Android.Resource.Layout.SimpleSpinnerItem);
                    for (int i = 0; i < Address.Count; i++)
                    {
                        Java.Lang.Object ob = Address[i].ToString() + ", Lat: "+ Lat[i].ToString() +", Long:"+Long[i].ToString();
                        ad.Add(ob);
                    }
                    this.Adapter = ad;
                    this.SetBackgroundColor(Color.Black);
                }
                else {
                    ArrayAdapter ad = new ArrayAdapter<string>(this.Context, Android.Resource.Layout.SimpleSpinnerItem);
                    Java.Lang.Object ob = "Nothing Found";
                    ad.Add(ob);
                    this.Adapter = ad;
                    this.SetBackgroundColor(Color.Black);
                }
            }

         /// <summary>
         /// Returning false reports every key press as unhandled by this list.
         /// </summary>
         public override bool OnKeyDown(Keycode keyCode, Android.Views.KeyEvent e)
         {
             return false;
             }
        }

    }
