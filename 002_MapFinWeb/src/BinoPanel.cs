/*
 * Shows a floating place-search panel drawn inside mMap, and turns its inputs into place lists
 * sorted by distance. The constructor places every control at fixed pixel positions and pairs the
 * type spinner with a list of place type keys, position by position. The "Around" spinner offers
 * "Me" followed by each point from mMap.poiData. On Search the click handler checks the inputs and
 * picks a centre from GPS or a chosen point. It then runs a nearby query, and, when a name is
 * given, also a text search, a geocoder lookup and a details query for each text result, merging
 * everything into the z-prefixed lists, sorting them into the plain lists and adding a new BinoRes
 * to mMap. DispatchDraw, DispatchTouchEvent, OnLayout and the two ItemSelected handlers all read
 * mMap's scale factors, so drawing, touch and text size stay consistent.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using GoogleMapsApi;
using GoogleMapsApi.Entities.Common;
using GoogleMapsApi.Entities.Places.Request;
using GoogleMapsApi.Entities.Places.Response;
using GoogleMapsApi.Entities.PlacesDetails.Request;
using GoogleMapsApi.Entities.PlacesDetails.Response;
using GoogleMapsApi.Entities.PlacesText.Request;
using GoogleMapsApi.Entities.PlacesText.Response;
using Location = GoogleMapsApi.Entities.Common.Location;

namespace MapFinWeb
{
    /// <summary>
    /// Only the Search click handler fills the public lists. A maintainer must keep the seven plain
    /// lists the same length, because entry i of each describes the same place.
    /// </summary>
    public class BinoPanel : AbsoluteLayout
    {
        /// <summary>
        /// Host view; its dScaleFactorX/Y drive drawing, touch and text size here, while
        /// mScaleFactorX/Y place the result view. Its bpanel, bres, bv, poiData and mapView members
        /// are used by the search handler.
        /// </summary>
        public ALTABEX mMap;
        /// <summary>
        /// Sorted results: Name1 holds the name and Name2 the vicinity or address, while Long and
        /// Lat hold coordinates. Dist is the Distance.distance value to the search centre, and
        /// Phone and Web hold an empty string when unknown. Dist ascends from first to last entry.
        /// </summary>
        public List<string> Name1;
        public List<string> Name2;
        public List<double> Long;
        public List<double> Lat;
        public List<double> Dist;
        public List<string> Phone;
        public List<string> Web;

        /// <summary>
        /// Unsorted merge buffer with the same meaning per index as the plain lists. Geocoder hits
        /// come first, then nearby results, then text-search results; the sort copies them into the
        /// plain lists.
        /// </summary>
        public List<string> zName1;
        public List<string> zName2;
        public List<double> zLong;
        public List<double> zLat;
        public List<double> zDist;
        public List<string> zPhone;
        public List<string> zWeb;
        /// <summary>
        /// "Around" selector, where position 0 is "Me" and position k &gt; 0 is point k-1 of
        /// poiData.getAllPoints(false). Search re-reads that list and indexes it by the same
        /// position, so the points must keep their order between construction and search.
        /// </summary>
        public Spinner spWCAT;
        /// <summary>
        /// Adapter behind spWCAT, filled at construction with "Me" and the point names in list
        /// order.
        /// </summary>
        public ArrayAdapter<string> spnWW;
        /// <summary>
        /// Places spWCAT 240 by 45 at (160, 170) in panel coordinates.
        /// </summary>
        public LayoutParams spWCATB;
        /// <summary>
        /// Kept as a field so the click handler can reset its text and redraw it.
        /// </summary>
        public  Button bSrch;

        /// <summary>
        /// Scales the canvas by the inverse of mMap's factors, so children placed in panel
        /// coordinates appear smaller on screen. For example, with dScaleFactorX = 2 a child at x =
        /// 160 is drawn at 80. Save and Restore keep that scale from reaching anything drawn after
        /// the children.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            canvas.Save(SaveFlags.Matrix);
            canvas.Scale(1f / mMap.dScaleFactorX, 1f / mMap.dScaleFactorY);
            base.DispatchDraw(canvas);
            canvas.Restore();
        }

        /// <summary>
        /// Applies the reverse of DispatchDraw's mapping so touches land on the child drawn there.
        /// A touch at screen x = 80 with dScaleFactorX = 2 becomes 160, which is where that child
        /// sits in panel coordinates. The event is changed in place before it is passed on, and the
        /// two methods must stay paired.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            e.SetLocation(e.GetX() * mMap.dScaleFactorX, e.GetY() * mMap.dScaleFactorY);
            return base.DispatchTouchEvent(e);
        }

        /// <summary>
        /// Leaves positions to the base class and only resizes text on each layout pass. Every
        /// TextView-derived child except the heading, and the shown view of every Spinner, gets 12
        /// px times the smaller of the two dScale factors. For example, factors 1.5 and 2 give 18
        /// px.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0, z = ChildCount; i < z; i++)
            {
                View v = GetChildAt(i);
                // This cast sits outside the try, so every child must carry
                // AbsoluteLayout.LayoutParams; each AddView call in the constructor supplies them.
                AbsoluteLayout.LayoutParams ip = (LayoutParams)v.LayoutParameters;
                 v.LayoutParameters = ip;

               
                // Views that are not TextViews or Spinners throw on the casts below, and the empty
                // catch skips them so the remaining children still get their sizes.
                try
                {
                    // CheckBox, EditText and Button all derive from TextView, so they take this
                    // branch too. The heading is found by its text and keeps its 20 px size, which
                    // means changing that text also makes the heading fall under the 12 px rule.
                    // Multiplying TextSize by 0 makes the old size irrelevant, so the base is
                    // always 12.
                    if (v is TextView && !((TextView)v).Text.Equals("Search for Places"))
                    ((TextView)v).SetTextSize(Android.Util.ComplexUnitType.Px, (((TextView)v).TextSize * 0f + 12f) * (Java.Lang.Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY)));

                    // Only a view whose runtime type is exactly Spinner passes this check.
                    if (v.GetType().Equals(typeof(Android.Widget.Spinner)))
                        ((TextView)((Spinner)v).SelectedView).SetTextSize(Android.Util.ComplexUnitType.Px, 12 * (Java.Lang.Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY)));
                }
                catch { }
            }
            // The bounds go to the base class unchanged.
            base.OnLayout(changed, l, t, r, b);
        }

        /// <summary>
        /// Posts a status-bar notification showing txt and the map icon; tapping it opens an
        /// activity of the same type as mMap.act1.
        /// </summary>
        public void ShowNotification(string txt)
        {
            Notification notification = new Notification(Android.Resource.Drawable.IcDialogMap, txt, System.Environment.TickCount);
            // Request code 0 and flags 0 are used for every notification, so all of them share one
            // pending intent shape.
            PendingIntent pi = PendingIntent.GetActivity(mMap.Context, 0, new Intent(Context, mMap.act1.GetType()), 0);
            notification.SetLatestEventInfo(mMap.Context, "TripEveryday Waypoint", txt, pi);

            NotificationManager nm = (NotificationManager)Context.GetSystemService(Context.NotificationService);

            // The tag is the text and the id is 0, so posting the same text again replaces the
            // earlier notification, while different text adds another one.
            nm.Notify(txt, 0, notification);
        }

        /// <summary>
        /// Builds every control in the panel's own coordinate space, where DispatchDraw scales it
        /// down and DispatchTouchEvent maps touches back. Handlers read checkbox and field values
        /// only when clicked, so nothing is captured beyond the controls themselves.
        /// </summary>
        public BinoPanel(Context context, ALTABEX mMap)
          : base(context)
        {

            IWindowManager manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = manager.DefaultDisplay;
            this.mMap = mMap;

            int width = display.Width;
            int height = display.Height;
            TextView tvHeading = new TextView(context);
            // AbsoluteLayout.LayoutParams takes width, height, x, y. Rows sit at y 20, 50, 90,
            // 130, 170 and 220, with labels at x 40 and inputs at x 160.
            LayoutParams lpHeading = new LayoutParams(1280, 50, 40, 20);
            tvHeading.Text = ("Search for Places");
            tvHeading.SetTextSize(ComplexUnitType.Px, 20);
            tvHeading.SetTextColor(Color.Blue);
            AddView(tvHeading, lpHeading);


            // When checked, the name filter is applied; it also enables the text search and
            // geocoder lookup in the Search handler.
            CheckBox chPlace = new CheckBox(context);
            LayoutParams lpPlace = new LayoutParams(1280, 50, 40, 50);
            chPlace.Text = ("Name");
            chPlace.SetTextColor(Color.Black);
            AddView(chPlace, lpPlace);

            EditText edPlace = new EditText(context);
            LayoutParams lpedPlace = new LayoutParams(240, 50, 160, 50);
            AddView(edPlace, lpedPlace);


            CheckBox chARM = new CheckBox(context);
            LayoutParams lpARM = new LayoutParams(1280, 50, 40, 90);
            chARM.Text = ("Radius (m)");
            // Checked by default together with a 5000 m value, so an untouched panel searches
            // within 5000 m of the centre.
            chARM.Checked = true;
            chARM.SetTextColor(Color.Black);
            AddView(chARM, lpARM);


            EditText edRad = new EditText(context);
            LayoutParams lpedRad = new LayoutParams(240, 50, 160, 90);
            edRad.Text = ("5000");
            AddView(edRad, lpedRad);


            // When checked, the key at the spinner's position in spnl is sent as the place type.
            CheckBox chCAT = new CheckBox(context);
            LayoutParams lpCAT = new LayoutParams(1280, 50, 40, 130);
            chCAT.Text = ("Type");
            chCAT.SetTextColor(Color.Black);
            AddView(chCAT, lpCAT);


            // spnl must keep the same order and count as the adapter's labels, since Search uses
            // spCAT.SelectedItemPosition to index spnl. For example, "Bus Station" is position 13
            // and maps to spnl[13], "bus_station".
            List<string> spnl = new List<string>(); //spinner name list
            Spinner spCAT = new Spinner(context);

            ArrayAdapter<string> spn = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            spn.Add("Accounting");
            spn.Add("Airport");
            spn.Add("Amusement Park");
            spn.Add("Aquarium");
            spn.Add("Art Gallary");
            spn.Add("ATM");
            spn.Add("Bakery");
            spn.Add("Bank");
            spn.Add("Bar");
            spn.Add("Beauty Salon");
            spn.Add("Bicycle Store");
            spn.Add("Book Store");
            spn.Add("Bowling Alley");
            spn.Add("Bus Station");
            spn.Add("Cafe");
            spn.Add("Campground");
            spn.Add("Car Dealer");
            spn.Add("Car Rental");
            spn.Add("Car Repair");
            spn.Add("Car Wash");
            spn.Add("Casino");
            spn.Add("Cementery");
            spn.Add("Church");
            spn.Add("City Hall");
            spn.Add("Clothing Store");
            spn.Add("Convenience Store");
            spn.Add("Courthouse");
            spn.Add("Dentist");
            spn.Add("Department Store");
            spn.Add("Doctor");
            spn.Add("Electrician");
            spn.Add("Electronics Store");
            spn.Add("Embassy");
            spn.Add("Establishment");
            spn.Add("Finance");
            spn.Add("Fire Station");
            spn.Add("Florist");
            spn.Add("Food");
            spn.Add("Funeral Home");
            spn.Add("Furniture Store");
            spn.Add("Gas Station");
            spn.Add("General Contractor");
            spn.Add("Grocery or Supermarket");
            spn.Add("Gym");
            spn.Add("Hair Care");
            spn.Add("Hardware Store");
            spn.Add("Health");
            spn.Add("Hindu Temple");
            spn.Add("Home Goods Store");
            spn.Add("Hospital");
            spn.Add("Insurance Agency");
            spn.Add("Jewelry Store");
            spn.Add("Laundry");
            spn.Add("Lawyer");
            spn.Add("Library");
            spn.Add("Liquor Store");
            spn.Add("Local Government Office");
            spn.Add("Locksmith");
            spn.Add("Lodging");
            spn.Add("Meal Delivery");
            spn.Add("Meal Takeaway");
            spn.Add("Mosque");
            spn.Add("Movie Rental");
            spn.Add("Movie Theater");
            spn.Add("Moving Company");
            spn.Add("Museum");
            spn.Add("Night Club");
            spn.Add("Painter");
            spn.Add("Park");
            spn.Add("Parking");
            spn.Add("Pet Store");
            spn.Add("Pharmacy");
            spn.Add("Physiotherapist");
            spn.Add("Place of Worship");
            spn.Add("Plumber");
            spn.Add("Police");
            spn.Add("Post Office");
            spn.Add("Real Estate Agency");
            spn.Add("Restaurant");
            spn.Add("Roofing Contractor");
            spn.Add("RV Park");
            spn.Add("School");
            spn.Add("Shoe Store");
            spn.Add("Shopping Mall");
            spn.Add("Spa");
            spn.Add("Stadium");
            spn.Add("Storage");
            spn.Add("Store");
            spn.Add("Subway Station");
            spn.Add("Synagogue");
            spn.Add("Taxi Stand");
            spn.Add("Train Station");
            spn.Add("Travel Agency");
            spn.Add("University");
            spn.Add("Veterinary Care");
            spn.Add("Zoo");

            // Keys sent as the request Types value, one per display label above, in the same
            // order.
            spnl.Add("accounting");
            spnl.Add("airport");
            spnl.Add("amusement_park");
            spnl.Add("aquarium");
            spnl.Add("art_gallery");
            spnl.Add("atm");
            spnl.Add("bakery");
            spnl.Add("bank");
            spnl.Add("bar");
            spnl.Add("beauty_salon");
            spnl.Add("bicycle_store");
            spnl.Add("book_store");
            spnl.Add("bowling_alley");
            spnl.Add("bus_station");
            spnl.Add("cafe");
            spnl.Add("campground");
            spnl.Add("car_dealer");
            spnl.Add("car_rental");
            spnl.Add("car_repair");
            spnl.Add("car_wash");
            spnl.Add("casino");
            spnl.Add("cemetery");
            spnl.Add("church");
            spnl.Add("city_hall");
            spnl.Add("clothing_store");
            spnl.Add("convenience_store");
            spnl.Add("courthouse");
            spnl.Add("dentist");
            spnl.Add("department_store");
            spnl.Add("doctor");
            spnl.Add("electrician");
            spnl.Add("electronics_store");
            spnl.Add("embassy");
            spnl.Add("establishment");
            spnl.Add("finance");
            spnl.Add("fire_station");
            spnl.Add("florist");
            spnl.Add("food");
            spnl.Add("funeral_home");
            spnl.Add("furniture_store");
            spnl.Add("gas_station");
            spnl.Add("general_contractor");
            spnl.Add("grocery_or_supermarket");
            spnl.Add("gym");
            spnl.Add("hair_care");
            spnl.Add("hardware_store");
            spnl.Add("health");
            spnl.Add("hindu_temple");
            spnl.Add("home_goods_store");
            spnl.Add("hospital");
            spnl.Add("insurance_agency");
            spnl.Add("jewelry_store");
            spnl.Add("laundry");
            spnl.Add("lawyer");
            spnl.Add("library");
            spnl.Add("liquor_store");
            spnl.Add("local_government_office");
            spnl.Add("locksmith");
            spnl.Add("lodging");
            spnl.Add("meal_delivery");
            spnl.Add("meal_takeaway");
            spnl.Add("mosque");
            spnl.Add("movie_rental");
            spnl.Add("movie_theater");
            spnl.Add("moving_company");
            spnl.Add("museum");
            spnl.Add("night_club");
            spnl.Add("painter");
            spnl.Add("park");
            spnl.Add("parking");
            spnl.Add("pet_store");
            spnl.Add("pharmacy");
            spnl.Add("physiotherapist");
            spnl.Add("place_of_worship");
            spnl.Add("plumber");
            spnl.Add("police");
            spnl.Add("post_office");
            spnl.Add("real_estate_agency");
            spnl.Add("restaurant");
            spnl.Add("roofing_contractor");
            spnl.Add("rv_park");
            spnl.Add("school");
            spnl.Add("shoe_store");
            spnl.Add("shopping_mall");
            spnl.Add("spa");
            spnl.Add("stadium");
            spnl.Add("storage");
            spnl.Add("store");
            spnl.Add("subway_station");
            spnl.Add("synagogue");
            spnl.Add("taxi_stand");
            spnl.Add("train_station");
            spnl.Add("travel_agency");
            spnl.Add("university");
            spnl.Add("veterinary_care");
            spnl.Add("zoo");

            spCAT.Adapter = spn;
            // Height grows with dScaleFactorX; the cast truncates. At 3 the height is 45 + 5 = 50,
            // and at 1.5 it is 45 + (int)2.5 = 47.
            LayoutParams lpspCAT = new LayoutParams(240, 45 + (int)(5 * (mMap.dScaleFactorX / 3)), 160, 130);
            AddView(spCAT, lpspCAT);


            TextView tvAround = new TextView(context);
            LayoutParams lpAround = new LayoutParams(1280, 50, 79, 183);
            tvAround.Text = ("Around");
            tvAround.SetTextSize(ComplexUnitType.Px, 17);
            tvAround.SetTextColor(Color.Black);
            AddView(tvAround, lpAround);


           spWCAT = new Spinner(context);

           spnWW = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem);
            spnWW.Add("Me");
            // Points are read once here; a point added later does not appear in this spinner.
            List<POI> POIs = mMap.poiData.getAllPoints(false);
            for (int i = 0; i < POIs.Count(); i++)
                spnWW.Add(POIs[i].getName());



            spWCAT.Adapter = spnWW;
            spWCATB = new LayoutParams(240, 45, 160, 170);
            AddView(spWCAT, spWCATB);
            // Both handlers rescale the spinner's shown item whenever a selection is made,
            // matching the size OnLayout gives.
            spCAT.ItemSelected += spCAT_ItemSelected;
            spWCAT.ItemSelected += spWCAT_ItemSelected;
            spWCAT.SetSelection(0);

            // Captured by the Search click handler and overwritten on each search, either with the
            // GPS fix or with a point's coordinates.
            Android.Locations.Location curLOC = new Android.Locations.Location("");

            bSrch = new Button(context);
            LayoutParams lpSrch = new LayoutParams(140, 40, 65, 220);
            bSrch.Text = ("Search");
            AddView(bSrch, lpSrch);

            Button bClose = new Button(context);
            LayoutParams lpv = new LayoutParams(140, 40, 225, 220);
            bClose.Text = ("Close");
            AddView(bClose, lpv);

            // Decodes the panel background from the app assets and closes the stream once the
            // bitmap has been read.
            var iStream = base.Context.Assets.Open("PanelS.png");
            Bitmap  bmp = BitmapFactory.DecodeStream(iStream);
            iStream.Close();

            // Scaled to 450 by 370, which is the panel's drawn size in its own coordinates.
            Bitmap bm1 = Bitmap.CreateScaledBitmap(bmp, 450, 370, true);
            BitmapDrawable bd1 = new BitmapDrawable(bm1);
            // The background colour is set first, but SetBackgroundDrawable then replaces that
            // background with the bitmap, which carries the alpha.
            this.SetBackgroundColor(Android.Graphics.Color.BlueViolet);
            // 110 out of 255 gives roughly 43% opacity, so the map remains visible through the
            // panel.
            bd1.SetAlpha(110);
            this.SetBackgroundDrawable(bd1);

            // Close runs the same three steps as every early exit of Search: hide the panel, call
            // mMap.Restore3DViewState, and set bv's background to transparent.
            bClose.Click += delegate {
                                        Visibility = Android.Views.ViewStates.Invisible;
                                        mMap.Restore3DViewState();
                                       mMap.bv.SetBackgroundColor(Color.Transparent);
                                    };
            // The whole search runs in one try block. Any exception, including a radius text that
            // does not parse, ends with the error toast and skips the steps that follow.
            bSrch.Click += delegate
                               {
                                   try
                                   {
                                       // Resets the button label and forces it to redraw before
                                       // the search work starts.
                                       bSrch.SetText(("Search"), TextView.BufferType.Normal);
                                       bSrch.Invalidate();
                                       bSrch.RefreshDrawableState();

                                       // With all three filters off there is nothing to query, so
                                       // the panel closes with a toast.
                                       if (!chPlace.Checked && !chARM.Checked && !chCAT.Checked)
                                       {
                                           Visibility = Android.Views.ViewStates.Invisible;
                                           mMap.Restore3DViewState();
                                           Toast.MakeText(context, "Nothing to search", ToastLength.Long).Show();
                                           mMap.bv.SetBackgroundColor(Color.Transparent);
                                           return;
                                       }
                                       // From here the panel is hidden, so the name and radius
                                       // checks below return with only a toast.
                                       Visibility = Android.Views.ViewStates.Invisible;
                                       mMap.Restore3DViewState();
                                       Toast.MakeText(mMap.Context, "Please Wait - Searching For your Query...", ToastLength.Short).Show();
                                       // The same key value goes into the nearby, text and details
                                       // requests.
                                       string apiKey = "YOUR_GOOGLE_API_KEY";

                                       var plr = new PlacesRequest();
                                       plr.ApiKey = apiKey;
                                     
                                       if (chPlace.Checked)
                                       {
                                           // The name is assigned before the empty check, and an
                                           // empty name returns before any query is sent.
                                           plr.Name = edPlace.Text;
                                           if (edPlace.Text.Length < 1)
                                           {
                                               Toast.MakeText(mMap.Context, "Enter Something in Place", ToastLength.Long).Show();
                                               return;
                                           }
                                       }
                                       if (chARM.Checked)
                                       {
                                           plr.Radius = edRad.Text.Length < 1 ? 0 : System.Convert.ToDouble(edRad.Text);
                                           if (edRad.Text.Length < 1 || plr.Radius == 0)
                                           {
                                               Toast.MakeText(context, "Enter Something in Radius", ToastLength.Long).Show();
                                               return;
                                           }
                                       }

                                       mMap.mapView.getGpsLocation();

                                       // A GPS fix is required only when "Me" is selected; a point
                                       // supplies its own coordinates.
                                       if (mMap.mapView.getGpsLocation() == null && spWCAT.SelectedItemPosition == 0)
                                       {

                                           Visibility = Android.Views.ViewStates.Invisible;
                                           mMap.Restore3DViewState();
                                           Toast.MakeText(context, "Current Location Unavailable (GPS Inactive)", ToastLength.Long).Show();
                                           mMap.bv.SetBackgroundColor(Color.Transparent);
                                           return;
                                       }

                                       // May be null at this step when a point is selected and GPS
                                       // has no fix; the branch below replaces it.
                                       curLOC = mMap.mapView.getGpsLocation();

                                       // Position k selects point k-1, because position 0 is "Me".
                                       // For example, position 2 uses POIs[1], and its coordinates
                                       // replace any GPS values.
                                       if (spWCAT.SelectedItemPosition > 0)
                                       {
                                           if (curLOC == null)
                                               curLOC = new Android.Locations.Location("");
                                           POIs = mMap.poiData.getAllPoints(false);
                                           curLOC.Latitude = POIs[spWCAT.SelectedItemPosition-1].getLatitude();
                                           curLOC.Longitude = POIs[spWCAT.SelectedItemPosition-1].getLongitude();
                                       }

                                       // loca is the query centre and also the origin for every
                                       // distance stored in zDist.
                                       Location loca = new Location(curLOC.Latitude, curLOC.Longitude);
                                       plr.Location = loca;
                                      
                                       // Without a radius the nearby query asks for results ranked
                                       // by distance instead.
                                       if (!chARM.Checked) plr.RankBy = RankBy.Distance;
                                       if (chCAT.Checked)
                                       {
                                           // Uses the same spinner position to look up the key in
                                           // spnl.
                                           plr.Types = spnl[spCAT.SelectedItemPosition];
                                       }
                                       // The nearby query runs on every search that gets this far,
                                       // and its results are merged with any text-search and
                                       // geocoder results.
                                       PlacesResponse resPlace = GoogleMaps.Places.Query(plr);
                                       // Every list is replaced by a new empty one, so results
                                       // from an earlier search never mix with this one.
                                       Name1 = new List<string>();
                                       Name2 = new List<string>();
                                       Long = new List<double>();
                                       Lat = new List<double>();
                                       Dist = new List<double>();
                                       Phone = new List<string>();
                                       Web = new List<string>();
                                       zName1 = new List<string>();
                                       zName2 = new List<string>();
                                       zLong = new List<double>();
                                       zLat = new List<double>();
                                       zDist = new List<double>();
                                       zPhone = new List<string>();
                                       zWeb = new List<string>();
                                       // Starts as a fresh response so that resPlaceText.Results
                                       // can be tested below even when the text search is skipped.
                                       PlacesTextResponse resPlaceText = new PlacesTextResponse();
                                       PlacesDetailsRequest pldr = new PlacesDetailsRequest();
                                       PlacesDetailsResponse resPlaceDetails = new PlacesDetailsResponse();
                                       // Stays null unless the geocoder runs, and null counts as
                                       // "no geocoder results" in the checks below.
                                       Lucuma.IGeoCodeResult result = null;
                                       // Runs only when the name box is checked and holds more
                                       // than blanks. A name of only spaces passes the earlier
                                       // length check but skips this block, so only the nearby
                                       // query runs.
                                       if (edPlace.Text.Trim().Length > 0 && chPlace.Checked == true)
                                       {
                                           PlacesTextRequest plt = new PlacesTextRequest();
                                           plt.ApiKey = apiKey;

                                           if (chPlace.Checked) plt.Query = edPlace.Text;
                                           // The radius is parsed again from the field; it already
                                           // passed the checks above.
                                           if (chARM.Checked) plt.Radius = System.Convert.ToDouble(edRad.Text);
                                            // Like the nearby search, a text search needs a live
                                            // GPS fix only around "Me"; a waypoint supplies the
                                            // position.
                                            if( mMap.mapView.getGpsLocation() == null && spWCAT.SelectedItemPosition == 0)
                                                return;
                                       
                                           // Same centre as the nearby query, so distances from
                                           // both sources are comparable.
                                           loca = new Location(curLOC.Latitude, curLOC.Longitude);
                                           plt.Location = loca;

                                           if (chCAT.Checked)
                                           {
                                               // The text search gets the key from spnl, as the
                                               // nearby search does.
                                               plt.Types = spnl[spCAT.SelectedItemPosition];
                                           }




                                           // The text search result replaces the empty response
                                           // created above.
                                           resPlaceText = GoogleMaps.PlacesText.Query(plt);

                                         
                                               result = null;
                                               if (chPlace.Checked)
                                               {
                                                   var geoCoder = new Lucuma.GeoCoder();
                                                   // Use the service providers of your choice
                                                   geoCoder.AddProvider(new Lucuma.Libs.GoogleGmap());
                                                   geoCoder.AddProvider(new Lucuma.Libs.BingMap());
                                                   geoCoder.AddProvider(new Lucuma.Libs.CloudMade());
                                                   geoCoder.AddProvider(new Lucuma.Libs.YahooPlaceFinder());
                                                   geoCoder.AddProvider(new Lucuma.Libs.MapQuestMap());
                                                   geoCoder.AddProvider(new Lucuma.Libs.OpenStreetMap());
                                                   // Geocodes the raw name text. The result may be
                                                   // null, or non-null with HasValue false, and both
                                                   // count as no geocoder result below.
                                                   result = geoCoder.GetCoordinates(edPlace.Text);
                                               }


                                           }
                                       
                                       // Continues unless all three sources returned null; empty
                                       // results are caught by the flags inside.
                                       if (!(resPlace.Results == null && resPlaceText.Results == null && result == null ))
                                       {
                                           // Each flag becomes true when that source returned
                                           // null or an empty list, so "Nothing Found" is shown,
                                           // and no result view added, when no source found any.
                                           bool sc1 = resPlace.Results == null, sc2 = resPlaceText.Results == null, sc3 = result == null;
                                            if (resPlace.Results != null)
                                                if (resPlace.Results.Count() < 1) sc1 = true;
                                            if (resPlaceText.Results != null)
                                                if (resPlaceText.Results.Count()<1) sc2 = true;
                                            if (result != null)
                                                if (!result.HasValue) sc3 = true;
                                            // Reached only when all three flags are true, that is,
                                            // every source returned null or nothing.
                                            if (sc1 == true)
                                               if (sc2 == true)
                                                   if (sc3 == true)
                                                   {
                                                       mMap.bpanel.Visibility = Android.Views.ViewStates.Invisible;
                                                       mMap.Restore3DViewState();
                                                       mMap.bv.SetBackgroundColor(Color.Transparent);
                                                       Android.Widget.Toast.MakeText(context, "Nothing Found", ToastLength.Long).Show();
                                                       return;
                                                   }

                                          


                                           // The panel is hidden again here, since the result view
                                           // takes its place.
                                           mMap.bpanel.Visibility = Android.Views.ViewStates.Invisible;
                                           mMap.Restore3DViewState();
                                           // Geocoder hits go first in the buffer; they carry no
                                           // phone or website, so empty strings keep the lists
                                           // aligned.
                                           if (result != null) 
                                               if ( result.HasValue)
                                                { 
                                               for (int i = 0; i < result.Locations.Count; i++)
                                                   {
                                                       zName1.Add(result.Locations[i].Name);
                                                       zName2.Add(result.Locations[i].Address);
                                                       zLong.Add(result.Locations[i].Longitude);
                                                       zLat.Add(result.Locations[i].Latitude);
                                                       zDist.Add(Distance.distance(result.Locations[i].Latitude, result.Locations[i].Longitude, loca.Latitude, loca.Longitude));
                                                       zPhone.Add("");
                                                       zWeb.Add("");
                                                   }
                                               }
                                           // Nearby results follow, with Vicinity as the second
                                           // name and no details lookup.
                                           if (resPlace.Results != null)
                                               for (int i = 0; i < resPlace.Results.Count(); i++)
                                               {
                                                   zName1.Add(resPlace.Results.ElementAt(i).Name);
                                                   zName2.Add(resPlace.Results.ElementAt(i).Vicinity);
                                                   zLong.Add(resPlace.Results.ElementAt(i).Geometry.Location.Longitude);
                                                   zLat.Add(resPlace.Results.ElementAt(i).Geometry.Location.Latitude);
                                                   zDist.Add(Distance.distance(resPlace.Results.ElementAt(i).Geometry.Location.Latitude, resPlace.Results.ElementAt(i).Geometry.Location.Longitude, loca.Latitude, loca.Longitude));
                                                   zPhone.Add("");
                                                   zWeb.Add("");
                                               }
                                           // Text results come last. Each one with a non-empty
                                           // Reference triggers its own details query, so n text
                                           // results can send up to n extra requests. Every branch
                                           // adds exactly one phone and one web entry, keeping the
                                           // z lists equal in length.
                                           if (resPlaceText.Results != null)
                                               for (int i = 0; i < resPlaceText.Results.Count(); i++)
                                               {
                                                   zName1.Add(resPlaceText.Results.ElementAt(i).Name);
                                                   zName2.Add(resPlaceText.Results.ElementAt(i).FormattedAddress);
                                                   zLong.Add(resPlaceText.Results.ElementAt(i).Geometry.Location.Longitude);
                                                   zLat.Add(resPlaceText.Results.ElementAt(i).Geometry.Location.Latitude);
                                                   zDist.Add(Distance.distance(resPlaceText.Results.ElementAt(i).Geometry.Location.Latitude, resPlaceText.Results.ElementAt(i).Geometry.Location.Longitude, loca.Latitude, loca.Longitude));
                                                   // One details request object is reused for all
                                                   // results; only Reference changes between queries.
                                                   pldr.ApiKey = apiKey;
                                                   if (resPlaceText.Results.ElementAt(i).Reference.Length > 0)
                                                   {
                                                       pldr.Reference = resPlaceText.Results.ElementAt(i).Reference;
                                                       resPlaceDetails = GoogleMaps.PlacesDetails.Query(pldr);
                                                       if (resPlaceDetails.Result != null)
                                                       {
                                                           if (resPlaceDetails.Result.FormattedPhoneNumber != null) zPhone.Add(resPlaceDetails.Result.FormattedPhoneNumber); else zPhone.Add("");
                                                           if (resPlaceDetails.Result.Website != null) zWeb.Add(resPlaceDetails.Result.Website); else zWeb.Add("");
                                                       }
                                                       else { zPhone.Add(""); zWeb.Add(""); }
                                                   }
                                                   else { zPhone.Add(""); zWeb.Add(""); }
                                               }
                                           // This is a selection sort into the output lists. Each
                                           // pass picks the smallest distance after the one picked
                                           // in the previous pass (index lastPicked); equal distances follow
                                           // in list order. The first pass takes the overall
                                           // minimum. For example, distances 300, 100, 200 are
                                           // output as 100, 200, 300.
                                           int lastPicked = 0;
                                           // Carried across passes. When a pass finds no
                                           // candidate, nearest keeps its previous value and that
                                           // entry is appended again.
                                           int nearest = 0;
                                           // One pass per buffered entry, so the plain lists end
                                           // with the same count as zDist. With equal distances
                                           // 100 and 100, pass 0 picks index 0 (strict less-than),
                                           // and pass 1 picks index 1 because it ties with index 0
                                           // and comes later.
                                           for (int j = 0; j < zDist.Count; j++)
                                           {
                                               // Each pass starts from 2012522, so a candidate must
                                               // be below this value to be picked.
                                               double nearestDist = 2012522;
                                               for (int i = 0; i < zDist.Count; i++)
                                               {
                                                   if (j == 0)
                                                   {
                                                       if (zDist[i] < nearestDist)
                                                       {
                                                           nearest = i;
                                                           nearestDist = zDist[i];
                                                       }
                                                   }
                                                   else
                                                       if (zDist[i] < nearestDist && (zDist[i] > zDist[lastPicked] || (zDist[i] == zDist[lastPicked] && i > lastPicked)))
                                                       {
                                                           nearest = i;
                                                           nearestDist = zDist[i];
                                                       }
                                               }
                                               // The next pass looks only at entries after this one
                                               // in distance order.
                                               lastPicked = nearest;
                                               Name1.Add(zName1[nearest]);
                                               Name2.Add(zName2[nearest]);
                                               Long.Add(zLong[nearest]);
                                               Lat.Add(zLat[nearest]);
                                               Dist.Add(zDist[nearest]);
                                               Phone.Add(zPhone[nearest]);
                                               Web.Add(zWeb[nearest]);
                                           }



                                           // A new BinoRes is created and added to mMap on each
                                           // successful search, after the sorted lists have been
                                           // filled.
                                           mMap.bres = new BinoRes(mMap.Context, mMap);
                                           int x = 810;
                                           int w = 450;
                                           // The result view has a fixed width w = 450, and its
                                           // right edge sits at (x + w) scaled. At mScaleFactorX =
                                           // 1 the left edge is 1260 - 450 = 810.
                                           LayoutParams lpBinoResW = new LayoutParams(w, (int)(712 * mMap.mScaleFactorY), (int)((x + w) * mMap.mScaleFactorX - w), (int)(68 * mMap.mScaleFactorY));
                                           mMap.bres.Visibility = Android.Views.ViewStates.Visible;
                                           mMap.AddView(mMap.bres, lpBinoResW);// for 3D AbsoluteLayout
                                           mMap.bres.Visibility = Android.Views.ViewStates.Visible;
                                       }
                                       else
                                       {
                                           // Reached when the nearby, text and geocoder results
                                           // are all null.
                                           mMap.bpanel.Visibility = Android.Views.ViewStates.Invisible;
                                           mMap.Restore3DViewState();
                                           mMap.bv.SetBackgroundColor(Color.Transparent);
                                           Android.Widget.Toast.MakeText(context, "Nothing Found", ToastLength.Long).Show();
                                       }
                                       
                                       // Runs after both the result branch and the "Nothing Found"
                                       // branch, but not after an early return.
                                       mMap.bv.SetBackgroundColor(Color.Transparent);
                                   }
                                    catch
                                   {
                                       // Any failure in parsing, querying or building the result
                                       // view ends here with a toast only. The panel may already
                                       // be hidden at that point.
                                       Android.Widget.Toast.MakeText(mMap.Context, "Error occurred while Searching.", ToastLength.Long).Show();
                                   }
                               };
        }


        /// <summary>
        /// Resizes the item view the spinner shows, taken as child 0 of the event's parent, to 12
        /// px times the smaller dScale factor, the same size OnLayout gives the other controls. The
        /// empty catch ignores a parent or child that does not fit the casts.
        /// </summary>
        public void spWCAT_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                 ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(Android.Util.ComplexUnitType.Px, 12 * (Java.Lang.Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY)));
            }
            catch { }
        }
        /// <summary>
        /// Same resize as spWCAT_ItemSelected, applied to the place-type spinner each time its
        /// selection changes.
        /// </summary>
        public void spCAT_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                ((TextView)((ViewGroup)e.Parent).GetChildAt(0)).SetTextSize(Android.Util.ComplexUnitType.Px, 12 * (Java.Lang.Math.Min(mMap.dScaleFactorX, mMap.dScaleFactorY)));
            }
            catch { }
        }
    }
}
