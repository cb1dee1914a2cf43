/*
 * Text box for the search query. BTView reads its Text as the address to geocode; it keeps the
 * MapView passed in but uses it nowhere in this class.
 */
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
        public class ETView : EditText
        {
            private MapView mv;
            public ETView(Context context, MapView mv)
                : base(context)
            {
                this.mv = mv;

            }

        }

}
