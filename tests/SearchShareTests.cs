using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using MapFinWeb;
using ParcelableDemo;
using Xunit;

namespace Tests
{
    /// <summary>The search panel of the binocular icon, driven at its places on the screen.</summary>
    public abstract class SearchPanelTest : AppTest
    {
        protected const string ProOnly = "Related Waypoint will be Created and Displayed in Pro version Only!";

        /// <summary>Opens the panel (binocular icon), sets the criteria and taps Search; null leaves a box as it is.</summary>
        protected void Search(string name = null, bool? radius = null, string radiusText = null, string type = null, string around = null)
        {
            Host.Tap(1130, 24);
            if (name != null) { Host.Tap(860, 143); Host.Type(1090, 143, name); }
            if (radius == false) Host.Tap(860, 183);
            if (radiusText != null) Host.Type(1090, 183, radiusText);
            if (type != null) { Host.Tap(860, 223); Assert.True(Host.Choose(1090, 215, type)); }
            if (around != null) Assert.True(Host.Choose(1090, 265, around));
            Host.Tap(945, 308);
        }

        /// <summary>The result rows shown, top to bottom.</summary>
        protected GeoItemP[] Rows()
        {
            return Host.Shown().Where(v => v.View is GeoItemP).OrderBy(v => v.Top).Select(v => (GeoItemP)v.View).ToArray();
        }

        protected void TapShown(string text)
        {
            var v = Host.Shown().First(s => s.Text == text);
            Host.Tap(v.CenterX, v.CenterY);
        }

        protected void TapRow(int i)
        {
            var v = Host.Shown().Where(s => s.View is GeoItemP).OrderBy(s => s.Top).ElementAt(i);
            Host.Tap(v.Left + 10, v.Top + 10);
        }
    }

    // J13: searching places by name, radius and type around me or a waypoint.
    public class SearchTests : SearchPanelTest
    {
        static readonly string[] HighwayPlaces = { "Rajwadi Kathiyawadi Dhaba", "Om Petroleum", "Hotel Sahyog", "Sanand Super Mart", "Sanand Motors" };

        [Fact] // J13: a name search around me lists results nearest first with Call/Web; the free version adds no waypoint
        public void NameSearchAroundMeListsNearestFirstWithCallAndWeb()
        {
            Launch();
            Fix(23.02, 72.37);
            Search("Highway Sanand");

            Assert.Equal(ViewStates.Invisible, App.bpanel.Visibility);
            Assert.Contains("Please Wait - Searching For your Query...", Host.Recorded("toast"));
            GeoItemP[] rows = Rows();
            Assert.Equal(HighwayPlaces, rows.Select(r => r.Name1));
            Assert.Equal("+91 2717 224 363", rows[0].Phone);
            TapShown("Call");
            TapShown("Web");
            Assert.Equal(new[] { "android.intent.action.DIAL data=tel:+91 2717 224 363", "android.intent.action.VIEW data=http://www.rajwadidhaba.example" },
                Host.Recorded("intent"));

            TapRow(0);
            Assert.True(Rows()[0].chv.Checked);
            Assert.Equal(ProOnly, Host.Recorded("toast").Last());
            Assert.Empty(App.poiData.getAllPoints(false));
            TapShown("Close");
            Assert.Empty(Rows());
        }

        [Fact] // J13 (Pro): checking a result adds it as a shown waypoint and centres the map on it; unchecking hides it
        public void CheckingAResultAddsAWaypointInPro()
        {
            Launch();
            App.ProVersion = true;
            Fix(23.02, 72.37);
            Search("Highway Sanand");

            TapRow(1);
            POI p = App.poiData.getAllPoints(false).Single();
            Assert.Equal("Om Petroleum", p.getName());
            Assert.Equal(23.01227, p.getLatitude(), 5);
            Assert.Equal(72.37288, p.getLongitude(), 5);
            Assert.True(p.isVisible());
            Assert.Equal(72.37288, App.mapView.seekLocation.x, 5);
            Assert.DoesNotContain(ProOnly, Host.Recorded("toast"));

            TapRow(1);
            Assert.False(App.poiData.getAllPoints(false).Single().isVisible());
        }

        [Fact] // J13: a type search around a waypoint works without GPS and measures from the waypoint
        public void TypeSearchAroundAWaypointWithoutGps()
        {
            Launch();
            App.poiData.addPOI(1, "Lake", 72.3600, 23.0300, true, "", "", "", "");
            Search(type: "Gas Station", around: "Lake");

            GeoItemP[] rows = Rows();
            Assert.Equal(new[] { "Nalsarovar Fuel Centre", "Om Petroleum" }, rows.Select(r => r.Name1));
            Assert.Equal(0.277, App.bpanel.Dist[0], 3);
        }

        [Theory] // J13: the answers when there is nothing to search, no name, no GPS fix or nothing found
        [InlineData(null, false, true, "Nothing to search")]
        [InlineData("", true, true, "Enter Something in Place")]
        [InlineData(null, true, false, "Current Location Unavailable (GPS Inactive)")]
        [InlineData("Zanzibar", true, true, "Nothing Found")]
        public void SearchAnswersWhatItCannotDo(string name, bool radius, bool gps, string answer)
        {
            Launch();
            if (gps)
                Fix(23.02, 72.37);
            Search(name, radius);
            Assert.Equal(answer, Host.Recorded("toast").Last());
            Assert.Equal(ViewStates.Invisible, App.bpanel.Visibility);
            Assert.Empty(Rows());
        }
    }

    // The place search's rules: the merge of its three sources and the order by distance.
    public class SearchRuleTests : SearchPanelTest
    {
        [Fact] // every source adds each match to all seven lists; the list holds each result once, nearest first
        public void MergeTakesThreeSourcesAndOrdersByDistance()
        {
            Launch();
            Fix(23.02, 72.37);
            Search("Sanand");

            BinoPanel b = App.bpanel;
            // geocoder: the 41 places holding "Sanand"; nearby: the 18 named so within 5 km; text: the 20 nearest
            Assert.Equal(41 + 18 + 20, b.zName1.Count);
            foreach (int n in new[] { b.zName2.Count, b.zLat.Count, b.zLong.Count, b.zDist.Count, b.zPhone.Count, b.zWeb.Count })
                Assert.Equal(b.zName1.Count, n);
            Assert.Equal(20, b.zPhone.Count(s => s.Length > 0));

            // a place found by several sources lies at one distance: those ties keep their order, with their phone and web
            int[] order = Enumerable.Range(0, b.zDist.Count).OrderBy(i => b.zDist[i]).ToArray();
            Assert.Equal(41, b.Name1.Distinct().Count());
            Assert.Equal(order.Select(i => b.zName1[i] + b.zPhone[i] + b.zWeb[i]), b.Name1.Select((n, i) => n + b.Phone[i] + b.Web[i]));
            Assert.Equal("Kailash Hotel and Restaurant", b.Name1[0]);
            Assert.Equal(0.254, b.Dist[0], 3);
        }

        [Theory] // a radius limits the nearby search; without one it ranks every match by distance
        [InlineData("1000", 1)]
        [InlineData(null, 2)]
        public void RadiusLimitsTheNearbySearch(string radius, int found)
        {
            Launch();
            Fix(23.0300, 72.3600);
            Search(type: "Gas Station", radius: radius != null, radiusText: radius);
            Assert.Equal(found, Rows().Length);
            Assert.Equal("Nalsarovar Fuel Centre", Rows()[0].Name1);
        }
    }

    /// <summary>The share panel of the share icon, driven at its places on the screen.</summary>
    public abstract class SharePanelTest : AppTest
    {
        protected const string Registered = "You're now registered! Please Press Log In.";

        protected void Register(string user, string password)
        {
            Host.Type(1040, 158, user);
            Host.Type(1040, 198, password);
            Host.Tap(900, 238);
        }

        protected string Mailbox(string user) { return Path.Combine(Storage + ".mail", user); }
    }

    // J14: registering a sharing account, logging in and out, tracking.
    public class ShareTests : SharePanelTest
    {
        [Fact] // J14: Register stores the account (once), Log In/Log Out and Track/Stop switch the sharing states; Track takes the name to track
        public void RegisterLogInAndTrack()
        {
            Launch();
            Host.Tap(898, 24);
            Assert.Equal(ViewStates.Visible, App.spanel.Visibility);

            Register("alice", "secret1");
            Assert.Equal(Registered, Host.Recorded("toast").Last());
            string pass, ip;
            Assert.True(new MailLib.Mail().ReadUser("alice", out pass, out ip));
            Assert.Equal("secret1", pass);
            Register("alice", "secret1");
            Assert.Equal("Sorry - Username already exists!", Host.Recorded("toast").Last());

            TapLogIn("Log In");
            Assert.True(App.Sharing);
            Assert.Equal("alice", App.SharingName);
            Assert.Equal("secret1", App.SharingPass);
            TapLogIn("Log Out");
            Assert.False(App.Sharing);

            Host.Type(1040, 328, "bob");
            Host.Tap(900, 368);
            Assert.True(App.Tracking);
            Assert.Equal("bob", App.TrackingName);
            Assert.Equal("alice", App.SharingName);
            Assert.Equal("Stop", Host.Shown().Single(v => v.Left == 860 && v.Top == 348).Text);
            Host.Tap(900, 368);
            Assert.False(App.Tracking);
        }

        void TapLogIn(string caption)
        {
            var v = Host.Shown().Single(s => s.Left == 960 && s.Top == 218);
            Assert.Equal(caption, v.Text);
            Host.Tap(v.CenterX, v.CenterY);
        }
    }

    // The share panel's rules for usernames and passwords.
    public class ShareRuleTests : SharePanelTest
    {
        [Theory] // a username must be non-empty without : < > . , / \ |, and a password at least 6 characters
        [InlineData("a:b", "secret1", "Error in Username!")]
        [InlineData("bob", "12345", "Password should be atleast 6 characters!")]
        [InlineData("bob", "123456", Registered)]
        public void RegisterChecksUsernameAndPassword(string user, string password, string answer)
        {
            Launch();
            Host.Tap(898, 24);
            Register(user, password);
            Assert.Equal(answer, Host.Recorded("toast").Single());
            Assert.Equal(answer == Registered, Directory.Exists(Mailbox(user)));
        }
    }

    // J17: the Bino screen lists its two sample places.
    public class BinoTests : AppTest
    {
        [Fact] // J17: launched by the host, Bino shows both sample places with their details
        public void BinoListsItsTwoSamplePlaces()
        {
            Host = Host.Launch<Bino>();
            var texts = Host.Shown().Where(v => v.Text != null).Select(v => v.Text).ToList();
            foreach (string t in new[] { "Koba", "Gandhinagar,Koba", "Kzoba", "Gzaznzdhinagar,Koba" })
                Assert.Contains(t, texts);
            Assert.Equal(2, Host.Shown().Count(v => v.View is GeoItemZ));
            Assert.Equal(2, texts.Count(t => t == "View On Map"));
        }
    }

    // J18: a SelectListItem goes through a Parcel and comes back through its CREATOR.
    public class ParcelTests
    {
        [Fact] // J18: WriteToParcel and the CREATOR give back the same Id and Name
        public void SelectListItemComesBackThroughItsCreator()
        {
            Parcel parcel = Parcel.Obtain();
            new SelectListItem(42, "Koba").WriteToParcel(parcel, 0);
            parcel.SetDataPosition(0);
            var back = (SelectListItem)SelectListItem.GetCreator().CreateFromParcel(parcel);
            Assert.Equal(42, back.Id);
            Assert.Equal("Koba", back.Name);
            Assert.IsType<SelectListItem[]>(SelectListItem.GetCreator().NewArray(2));
        }
    }
}
