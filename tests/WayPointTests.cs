using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Canvas = Android.Graphics.Canvas;
using Color = Android.Graphics.Color;
using Android.Views;
using MapFinWeb;
using Xunit;

namespace Tests
{
    /// <summary>What the waypoint tests share: a launch at a fix beside a place of stubs/places.csv, and the user's taps.</summary>
    public abstract class WayPointTest : AppTest
    {
        protected const double Lat0 = 23.0185, Lon0 = 72.3664;   // beside Rajwadi Kathiyawadi Dhaba
        protected const string DhabaAddress = "Sanand-Viramgam Highway, Sanand, Gujarat 382110";

        /// <summary>Launches; the first fix centres the map (at 640,470) on Lat0, Lon0; the zoom slider is set to level 16.</summary>
        protected void LaunchAtFix()
        {
            Launch();
            Fix(Lat0, Lon0);
            Host.Tap(1262, 335);
        }

        /// <summary>Drives above the start speed for four trip checks, so a trip starts; unless point is false, one more fix puts a point in its track.</summary>
        protected void StartTrip(bool point = true)
        {
            for (int i = 0; i < 4; i++)
            {
                Fix(Lat0, Lon0, 50);
                App.MyTripTimerTask.Do(App);
            }
            Assert.True(App.TripActive);
            if (point)
                Fix(Lat0, Lon0, 50);
        }

        /// <summary>Double taps the map about 440 m north and 440 m east of the fix and taps Navigate To in the waypoint panel.</summary>
        protected void NavigateNorthEast()
        {
            Host.DoubleTap(840, 270);
            TapOn("Navigate To");
        }

        /// <summary>Whether a 48x48 marker (position or waypoint) is drawn at the map's centre.</summary>
        protected bool MarkerAtCentre()
        {
            return Host.Frame().Calls.Any(c => c.Name == "DrawBitmap" && c.Values[2] - c.Values[0] == 48 && c.Values[3] - c.Values[1] == 48
                && Math.Abs(c.Values[0] + 24 - 640) < 2 && Math.Abs(c.Values[1] + 24 - 470) < 2);
        }

        /// <summary>Taps the shown view with the text (the last one drawn, or the one inside the view given).</summary>
        protected void TapOn(string text, View inside = null)
        {
            var shown = Host.Shown();
            var box = inside == null ? null : shown.Single(v => v.View == inside);
            var t = shown.Last(s => s.Text == text && (box == null ||
                (s.CenterX > box.Left && s.CenterX < box.Left + box.Width && s.CenterY > box.Top && s.CenterY < box.Top + box.Height)));
            Host.Tap(t.CenterX, t.CenterY);
        }

        /// <summary>Taps the show-on-map check box of a waypoint list row.</summary>
        protected void TapCheck(GeoItemPV row)
        {
            var box = Host.Shown().Single(v => v.View == row.chv);
            Host.Tap(box.Left + 20, box.Top + 20);
        }

        /// <summary>The rows shown in the waypoint list.</summary>
        protected List<GeoItemPV> Rows()
        {
            return Host.Shown().Select(v => v.View).OfType<GeoItemPV>().ToList();
        }

        protected string WayPointsDat { get { return Path.Combine(Storage, "TripEveryDay", "WayPoints.dat"); } }

        /// <summary>"name visible" of each waypoint in WayPoints.dat, read back with the app's reader of that file.</summary>
        protected List<string> Exported()
        {
            POIProviderB read = new POIProviderB(App.Context);
            read.importPoints(WayPointsDat, App.Context);
            return read.getAllPoints(false).Select(p => p.name + " " + p.visible).ToList();
        }

        protected POI Stored(string name)
        {
            return App.poiData.getAllPoints(false).Single(p => p.name == name);
        }

        protected void AddHotel(bool visible = true)
        {
            App.poiData.addPOI(72.38495 * 23.00462, "Hotel Sahyog", 72.38495, 23.00462, visible, "You are near Hotel Sahyog", "", "+91 2717 224 259", "http://www.hotelsahyog.example");
        }
    }

    public class WayPointJobTests : WayPointTest
    {
        // J7: fixes move the marker and, while following, the map; the GPS icon toggles following, and a press while the provider is disabled is not counted; a disabled provider is reported.
        [Fact]
        public void GpsFixesMoveMarkerAndFollowedMap()
        {
            LaunchAtFix();
            Assert.True(MarkerAtCentre());

            Fix(Lat0 + 0.001, Lon0 + 0.001);
            Assert.False(MarkerAtCentre());
            Assert.Contains(Host.Frame().Calls, c => c.Name == "DrawBitmap" && c.Values[2] - c.Values[0] == 48 && c.Values[0] > 650 && c.Values[1] > 48 && c.Values[1] < 420);
            Assert.Equal(Lon0, App.mapView.getSeekLocation().x, 6);

            Host.Tap(1198, 24);
            Assert.Equal("GPS Tracking ON", Host.Recorded("toast").Last());
            Fix(Lat0 + 0.002, Lon0 + 0.002);
            Assert.Equal(Lon0 + 0.002, App.mapView.getSeekLocation().x, 6);
            Assert.Equal(Lat0 + 0.002, App.mapView.getSeekLocation().y, 6);
            Assert.True(MarkerAtCentre());

            Host.Tap(1198, 24);
            Assert.Equal("GPS Tracking OFF", Host.Recorded("toast").Last());
            Fix(Lat0 + 0.003, Lon0 + 0.003);
            Assert.Equal(Lon0 + 0.002, App.mapView.getSeekLocation().x, 6);

            Host.GpsEnabled(false);
            Assert.Equal("GPS Signal Unavailable", Host.Recorded("toast").Last());
            Assert.Equal(0, App.mapView.LocStatus);
            Host.Tap(1198, 24);
            Host.GpsEnabled(true);
            Host.Tap(1198, 24);
            Assert.Equal("GPS Tracking ON", Host.Recorded("toast").Last());
        }

        // J8: a double tap opens the waypoint panel with the address looked up; Save refuses an empty name and stores a name; a double tap on the waypoint edits it, refusing an empty coordinate and storing new ones.
        [Fact]
        public void DoubleTapCreatesWayPointAndSaveStoresIt()
        {
            LaunchAtFix();
            Host.DoubleTap(640, 470);
            Assert.Equal(ViewStates.Visible, App.wpanel.Visibility);
            Assert.Equal("New WayPoint", App.wpanel.txInfo.Text);
            Assert.Equal(DhabaAddress, App.wpanel.edPlace.Text);

            Host.Type(App.wpanel.edPlace, "  ");
            TapOn("Save");
            Assert.Equal("Please Enter a Valid WayPoint Name.", Host.Recorded("toast").Last());
            Assert.Equal(ViewStates.Visible, App.wpanel.Visibility);
            Assert.Equal(DhabaAddress, App.poiData.getAllPoints(false).Single().name);

            Host.Type(App.wpanel.edPlace, "Dhaba");
            TapOn("Save");
            Assert.Equal("WayPoint Information Saved.", Host.Recorded("toast").Last());
            Assert.Equal(ViewStates.Invisible, App.wpanel.Visibility);
            POI p = App.poiData.getAllPoints(false).Single();
            Assert.Equal("Dhaba", p.name);
            Assert.Equal(Lat0, p.latitude, 4);
            Assert.Equal(Lon0, p.longitude, 4);

            Host.DoubleTap(645, 465);
            Assert.Equal("Edit WayPoint", App.wpanel.txInfo.Text);
            Assert.Equal("Dhaba", App.wpanel.edPlace.Text);
            Assert.Single(App.poiData.getAllPoints(false));

            Host.Type(App.wpanel.txLongV, "");
            TapOn("Save");
            Assert.Equal("Please Enter Valid WayPoint Coordinates.", Host.Recorded("toast").Last());
            Host.Type(App.wpanel.txLongV, "72.37");
            Host.Type(App.wpanel.txLatV, "23.02");
            TapOn("Save");
            p = App.poiData.getAllPoints(false).Single();
            Assert.Equal((72.37, 23.02, 72.37 * 23.02), (p.longitude, p.latitude, p.id));
        }

        // J9: the waypoint list filters by name, starts Call/Web/Share, shows and hides a waypoint on the maps and deletes it.
        [Fact]
        public void WayPointListFiltersCallsShowsHidesAndDeletes()
        {
            LaunchAtFix();
            AddHotel();
            App.poiData.addPOI(72.37288 * 23.01227, "Om Petroleum", 72.37288, 23.01227, true, "", "", "", "");
            Host.Tap(1072, 24);
            Assert.Equal(ViewStates.Visible, App.wcoll.Visibility);
            Assert.Equal(2, Rows().Count);

            TapOn("Search");
            Host.Type(App.wcoll.te, " hotel");
            GeoItemPV row = Rows().Single();
            Assert.Equal("Hotel Sahyog", row.Name1);

            TapOn("Call", row);
            TapOn("Web", row);
            TapOn("Share", row);
            List<string> intents = Host.Recorded("intent");
            Assert.Equal("android.intent.action.DIAL data=tel:+91 2717 224 259", intents[0]);
            Assert.Equal("android.intent.action.VIEW data=http://www.hotelsahyog.example", intents[1]);
            Assert.Contains("SEND type=text/plain android.intent.extra.TEXT=Hotel Sahyog -- ", intents[2]);
            Assert.Contains("Longitude: 72.38495, Latitude: 23.00462", intents[2]);

            TapCheck(row);
            Assert.False(Stored("Hotel Sahyog").visible);
            TapCheck(row);
            Assert.True(Stored("Hotel Sahyog").visible);
            Assert.Equal(72.38495, App.mapView.getSeekLocation().x, 6);
            Assert.True(MarkerAtCentre());
            TapCheck(row);
            Assert.False(MarkerAtCentre());

            TapOn("Delete", row);
            Assert.Empty(Rows());
            Assert.Equal("Om Petroleum", App.poiData.getAllPoints(false).Single().name);
        }

        // J10: Navigate To draws the route; fixes update the progress texts step by step until the destination is reached, and not while far off the route; the free version speaks and draws no instruction.
        [Fact]
        public void NavigateToWayPointFollowsRouteToArrival()
        {
            LaunchAtFix();
            NavigateNorthEast();
            Assert.NotNull(App.drs);
            Assert.Equal(ViewStates.Invisible, App.wpanel.Visibility);
            float[] path = Host.Frame().Calls.First(c => c.Name == "DrawPath").Values;
            Assert.Equal(640, path[0], 2f);
            Assert.Equal(470, path[1], 2f);
            Assert.Equal(840, path[path.Length - 2], 2f);
            Assert.Equal(270, path[path.Length - 1], 2f);
            double corner = App.DestLat - 0.0004;

            Fix(23.05, 72.40);
            Fix(23.05, 72.40);
            Assert.NotNull(App.drs);
            Assert.NotEqual("Destination Reached!", App.TInfoStr);

            Fix(Lat0 - 0.0135, Lon0);
            Assert.Equal("1.5 km of 400 m", App.TrackStr2);
            Assert.Equal("Turn right and head east", App.TrackStr2b);
            Assert.Equal(79, App.TrackStepP, 1.0);
            Assert.DoesNotContain(Host.Recorded("speech"), s => s.StartsWith("after "));
            Assert.DoesNotContain(Host.Frame().Calls, c => c.Text == App.TrackStr2b);

            Fix((Lat0 + corner) / 2, Lon0);
            Assert.Equal("0.0 km of 400 m", App.TrackStr2);
            Assert.Equal("Head north", App.TrackStr2b);
            Assert.Equal(0, App.TrackStepP);

            Fix(corner, Lon0);
            Fix(corner, (Lon0 + App.DestLong) / 2);
            Assert.Equal("Turn right and head east", App.TrackStr2b);
            Assert.NotNull(App.drs);

            Fix(corner, App.DestLong);
            Assert.Equal("Destination Reached!", App.TInfoStr);
            Assert.Equal("Destination Reached!", App.TrackStr2b);
            Assert.Null(App.drs);
        }

        // J9: the waypoint list scrolls down to its last row.
        [Fact]
        public void WayPointListScrollsToItsLastRow()
        {
            LaunchAtFix();
            for (int n = 1; n <= 12; n++)
                App.poiData.addPOI(n, "Point " + n, Lon0, Lat0 + n * 0.001, true, "", "", "", "");
            Host.Tap(1072, 24);
            Host.Drag(1000, 700, 1000, 250);
            Host.Drag(1000, 700, 1000, 250);
            Assert.Contains(Rows(), r => r.Name1 == App.poiData.getAllPoints(false).Last().name);
        }

        // J10: Navigate To without a GPS fix says so and asks for no route.
        [Fact]
        public void NavigateWithoutFixSaysSo()
        {
            Launch();
            Host.DoubleTap(640, 470);
            Assert.Equal("GPS Inactive", App.wpanel.txDistV.Text);
            TapOn("Navigate To");
            Assert.Equal("Current Location Unavailable (GPS Inactive)", Host.Recorded("toast").Last());
            Assert.Equal(ViewStates.Invisible, App.wpanel.Visibility);
            Assert.Null(App.drs);
        }

        // J10 (Pro): a fix near the route keeps it; a fix far behind speaks the next instruction, draws the route panel and bars and, during a trip, recalculates the route.
        [Fact]
        public void NavigateProSpeaksDrawsBarsAndRecalculatesOffRoute()
        {
            LaunchAtFix();
            App.ProVersion = true;
            StartTrip();
            NavigateNorthEast();
            var route = App.drs;
            Assert.NotNull(route);

            Fix(Lat0, Lon0 - 0.002, 50);
            Assert.Same(route, App.drs);

            Fix(Lat0 - 0.0135, Lon0, 50);
            List<string> said = Host.Recorded("speech");
            Assert.Contains(said, s => s.StartsWith("after ") && s.EndsWith(" meters Turn right and head east"));
            Assert.Contains("Recalculaing Route ...", said);
            Assert.StartsWith("Route Recalculated - ", App.TInfoStr);
            Assert.NotSame(route, App.drs);
            Assert.Equal((int)Math.Round((Lat0 - 0.0135) * 1e6), App.drs.Routes.First().OverviewPath.Points.First().Latitude);

            var calls = Host.Frame().Calls;
            Assert.Contains(calls, c => c.Name == "DrawText" && c.Text == "Turn right and head east");
            Canvas.Call bar = calls.First(c => c.Name == "DrawLine" && c.Paint.Color == Color.AliceBlue);
            Assert.Equal((int)(352 * App.TrackStepP / 100) * 1.1041666, bar.Values[2] - bar.Values[0], 1.0);
        }

        // J16: waypoints stay in the app's database and on the maps across launches, and WayPoints.dat is rewritten after each change.
        [Fact]
        public void WayPointsKeptInDatabaseAndExportedAfterEveryChange()
        {
            LaunchAtFix();
            Host.DoubleTap(640, 470);
            Assert.Equal(new[] { DhabaAddress + " True" }, Exported());
            Host.Type(App.wpanel.edPlace, "Dhaba");
            TapOn("Save");
            Assert.Equal(new[] { "Dhaba True" }, Exported());

            LaunchAtFix();
            Host.DoubleTap(645, 465);
            Assert.Equal("Edit WayPoint", App.wpanel.txInfo.Text);
            TapOn("Save");
            Host.Tap(1072, 24);
            GeoItemPV row = Rows().Single();
            Assert.Equal("Dhaba", row.Name1);
            TapCheck(row);
            Assert.Equal(new[] { "Dhaba False" }, Exported());
            TapOn("Delete", row);
            Assert.Empty(Exported());
            Assert.Empty(App.poiData.getAllPoints(false));
        }
    }

    public class WayPointRuleTests : WayPointTest
    {
        // Route progress during a trip (free): the leg bar follows the driven track, the arrival time the rest of the leg at the average speed; leaving the route keeps it without Pro.
        [Fact]
        public void TripTrackFillsLegShareAndArrivalTimeAndOffRouteKeepsRouteWhenFree()
        {
            LaunchAtFix();
            StartTrip();
            NavigateNorthEast();
            var route = App.drs;
            Fix(Lat0, Lon0, 16);
            for (int i = 0; i < 7; i++)
                App.MyTripTimerTask.Do(App);
            Fix(Lat0 + 0.002, Lon0, 50);
            double leg = route.Routes.First().Legs.First().Distance.Value / 1000.0;
            Assert.Equal(Distance.distance(Lat0, Lon0, Lat0 + 0.002, Lon0) / leg * 100, App.TrackDistP, 6);
            TimeSpan left = TimeSpan.FromHours((leg - Distance.distance(Lat0, Lon0, Lat0 + 0.002, Lon0)) / 16);
            Assert.EndsWith("\n\r" + left.Hours + ":" + left.Minutes, App.TrackStr1b);

            Fix(Lat0 - 0.0135, Lon0, 50);
            Assert.Same(route, App.drs);
            Assert.DoesNotContain("Recalculaing Route ...", Host.Recorded("speech"));
        }

        // Navigate To on a device whose decimal mark is a comma still asks for the route with dotted coordinates.
        [Fact]
        public void NavigateUnderCommaDecimalLocaleGetsTheRoute()
        {
            LaunchAtFix();
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { NavigateNorthEast(); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal(GoogleMapsApi.Entities.Directions.Response.DirectionsStatusCodes.OK, App.drs.Status);
            Assert.Contains(Host.Frame().Calls, c => c.Name == "DrawPath");
        }

        // Navigate To just after a trip starts, before its track has a point, draws the route and writes no trip.
        [Fact]
        public void NavigateBeforeTheTripTrackHasAPointDrawsTheRoute()
        {
            LaunchAtFix();
            StartTrip(false);
            NavigateNorthEast();
            Assert.NotNull(App.drs);
            Assert.Equal(ViewStates.Invisible, App.wpanel.Visibility);
            Assert.True(App.TripActive);
            Assert.Empty(Directory.GetFiles(Path.Combine(Storage, "TripEveryDay", "Trips")));
        }

        // Save matches the stored waypoint with the panel's coordinates and renames it in place, keeping its id, alert, phone and web.
        [Fact]
        public void SaveRenamesTheMatchingStoredWayPointInPlace()
        {
            LaunchAtFix();
            AddHotel();
            App.poiData.addPOI(2.5, "Om Petroleum", 72.37288, 23.01227, true, "", "", "", "");
            Host.Tap(1072, 24);
            TapCheck(Rows().First());
            TapCheck(Rows().First());
            TapOn("Close");
            Host.DoubleTap(640, 470);
            Assert.Equal("Hotel Sahyog", App.wpanel.edPlace.Text);

            Host.Type(App.wpanel.edPlace, "Hotel");
            TapOn("Save");
            Assert.Equal(new[] { "Hotel", "Om Petroleum" }, App.poiData.getAllPoints(false).Select(p => p.name));
            POI h = Stored("Hotel");
            Assert.Equal(new object[] { 72.38495 * 23.00462, "You are near Hotel Sahyog", "+91 2717 224 259", "http://www.hotelsahyog.example" },
                new object[] { h.id, h.alin, h.Phone, h.Web });
        }

        // Save of a new waypoint no longer stored: bad coordinates are refused, and a stored waypoint holding its id (longitude times latitude) is kept.
        [Fact]
        public void SaveOfAnUnstoredWayPointRefusesBadCoordinatesAndKeepsAnotherWithItsId()
        {
            LaunchAtFix();
            Host.DoubleTap(640, 470);
            double id = App.wpanel.Long * App.wpanel.Lat;
            App.poiData.deletePOI(id);
            Host.Type(App.wpanel.txLatV, "north");
            TapOn("Save");
            Assert.Equal("Please Enter Valid WayPoint Coordinates.", Host.Recorded("toast").Last());
            Assert.Empty(App.poiData.getAllPoints(false));

            App.poiData.addPOI(id, "Hotel Sahyog", 72.38495, 23.00462, true, "", "", "", "");
            Host.Type(App.wpanel.txLatV, App.wpanel.Lat.ToString());
            TapOn("Save");
            Assert.Equal("Another WayPoint has the same ID.", Host.Recorded("toast").Last());
            Assert.Equal("Hotel Sahyog", App.poiData.getAllPoints(false).Single().name);
        }

        // The waypoint list gives 0 km to a waypoint at the fix.
        [Fact]
        public void ListGivesZeroKmToAWayPointAtTheFix()
        {
            Launch();
            Fix(23.01853, 72.36641);   // Rajwadi Kathiyawadi Dhaba
            App.poiData.addPOI(72.36641 * 23.01853, "Rajwadi Kathiyawadi Dhaba", 72.36641, 23.01853, true, "", "", "", "");
            Host.Tap(1072, 24);
            Assert.Contains(Host.Shown(), s => s.Text == "0.000 km");
        }

        // PoiDB's visible flag: hidden points are left out of the visible list and shown again when the flag is set back.
        [Fact]
        public void VisibleFlagSelectsPoints()
        {
            Launch();
            AddHotel(false);
            App.poiData.addPOI(2.5, "Om Petroleum", 72.37288, 23.01227, true, "", "", "", "");
            Assert.Equal(new[] { "Om Petroleum" }, App.poiData.getAllPoints(true).Select(p => p.name));
            Assert.Equal(new[] { false, true }, App.poiData.getAllPoints(false).Select(p => p.visible));
            App.poiData.setPointVisible(72.38495 * 23.00462, true);
            App.poiData.setPointVisible(2.5, false);
            Assert.Equal(new[] { "Hotel Sahyog" }, App.poiData.getAllPoints(true).Select(p => p.name));
            Assert.Equal(new[] { true, false }, new[] { App.poiData.getPOI(72.38495 * 23.00462).visible, App.poiData.getPOI(2.5).visible });
        }

        // WayPoints.dat imports back into the database with every field; a file cut short keeps the records before the cut.
        [Fact]
        public void ExportedWayPointsImportBack()
        {
            Launch();
            AddHotel(false);
            App.poiData.addPOI(2.5, "Om Petroleum", 72.37288, 23.01227, true, "", "", "", "");
            byte[] dat = File.ReadAllBytes(WayPointsDat);
            string whole = Path.Combine(Storage, "whole.dat"), cut = Path.Combine(Storage, "cut.dat");
            File.WriteAllBytes(whole, dat);
            File.WriteAllBytes(cut, dat.Take(dat.Length - 4).ToArray());
            Func<List<string>> all = () => App.poiData.getAllPoints(false).Select(p => string.Join("|", p.id, p.name, p.longitude, p.latitude, p.visible, p.alin, p.alout, p.Phone, p.Web)).ToList();
            List<string> before = all();

            App.poiData.deletePOI(2.5);
            App.poiData.deletePOI(72.38495 * 23.00462);
            Assert.Equal(2, App.poiData.importPoints(whole, App.Context));
            Assert.Equal(before, all());

            App.poiData.deletePOI(2.5);
            App.poiData.deletePOI(72.38495 * 23.00462);
            Assert.Equal(1, App.poiData.importPoints(cut, App.Context));
            Assert.Equal(before.Take(1), all());
        }
    }
}
