/*
 * Exercises trip recording, the trip list and the dashboard through the test host, running the
 * trip timer task by hand so each trip check is counted exactly. Fixes given at 40 count as fast
 * and at 2 as slow, so a test steers a trip's start and end by its fixes and its number of ticks.
 * Trip files are written with KMLIO into TripsDir and read back by KMLIO or by the list the route
 * icon opens. Dashboard tests inspect the drawing calls recorded on the frame's canvas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Locations;
using Android.Views;
using Android.Widget;
using MapFinWeb;
using Xunit;
using Canvas = Android.Graphics.Canvas;
using Color = Android.Graphics.Color;
using Path = System.IO.Path;

namespace Tests
{
    /// <summary>
    /// Shared by the trip tests: the two reference places, and helpers that tap or choose on a view
    /// wherever it is drawn, read the trip list's rows and build track points.
    /// </summary>
    public abstract class TripTest : AppTest
    {
        // Sanand Railway Station and Hotel Sahyog in stubs/places.csv, 1.39 km apart.
        protected const double StationLat = 22.992150, StationLon = 72.386920, HotelLat = 23.004620, HotelLon = 72.384950;
        protected const string StationAddress = "Station Road, Sanand, Gujarat 382110";
        protected const string HotelAddress = "Sanand-Ahmedabad Highway, Sanand, Gujarat 382110";
        /// <summary>Degrees of latitude in 100 m.</summary>
        protected const double Lat100m = 0.0008993;

        protected void Ticks(int n)
        {
            // Each call is one trip check, the unit TripStartTh and TripEndTh count in; the frame
            // afterwards lets the drawn output follow the new state.
            for (int i = 0; i < n; i++)
                App.MyTripTimerTask.Do(App);
            Host.Frame();
        }

        protected void TapOn(View v)
        {
            // Last throws if the view is not shown at all.
            var s = Host.Shown().Last(x => x.View == v);
            Host.Tap(s.CenterX, s.CenterY);
        }

        protected void ChooseOn(View v, string item)
        {
            var s = Host.Shown().Last(x => x.View == v);
            Assert.True(Host.Choose(s.CenterX, s.CenterY, item));
        }

        protected List<GeoItemTV> Rows()
        {
            // A frame is rendered first so the rows reflect the latest tap or filter choice; each
            // child is cast to GeoItemTV, so any other child type would throw.
            Host.Frame();
            var g = App.tcoll.tripList.rows;
            return Enumerable.Range(0, g.ChildCount).Select(i => (GeoItemTV)g.GetChildAt(i)).ToList();
        }

        protected int[] TripNos()
        {
            return Rows().Select(r => r.TripNo).OrderBy(n => n).ToArray();
        }

        protected static List<TrackPoint> Points(params double[] latLon)
        {
            var pts = new List<TrackPoint>();
            // Reads lat, lon pairs; an odd count of values throws at latLon[i + 1] for the last
            // one.
            for (int i = 0; i < latLon.Length; i += 2)
                pts.Add(new TrackPoint(new Location("") { Latitude = latLon[i], Longitude = latLon[i + 1] }));
            return pts;
        }

        protected void StartTrip()
        {
            // One tick more than TripStartTh, since a trip starts only after more than that many
            // fast checks.
            Fix(StationLat, StationLon, 40);
            Ticks(App.TripStartTh + 1);
            Assert.True(App.TripActive);
        }
    }

    // J11: fast checks start a trip (waypoint, speech), slow checks end it and save it as KML.
    public class TripJobTests : TripTest
    {
        [Fact]
        public void DrivingStartsAndStoppingEndsAndSavesATrip()
        {
            Launch();
            Fix(StationLat, StationLon, 40);
            // Three fast checks leave the trip inactive and the fourth starts it.
            Ticks(3);
            Assert.False(App.TripActive);
            Ticks(1);
            Assert.True(App.TripActive);
            Assert.Contains("Trip Number 1 Started from " + StationAddress, Host.Recorded("speech"));
            // No waypoint existed, so the start makes the only one, named by the station's
            // address.
            POI start = App.poiData.getAllPoints(false).Single();
            Assert.Equal(StationAddress, start.getName());
            Assert.Equal(StationLat, start.getLatitude(), 6);

            // Quarter steps from station to hotel, i = 4 landing on the hotel itself; the saved
            // track has five points, its fifth at the hotel.
            for (int i = 1; i <= 4; i++)
                Fix(StationLat + (HotelLat - StationLat) * i / 4, StationLon + (HotelLon - StationLon) * i / 4, 40);
            Fix(HotelLat, HotelLon, 2);
            // Six slow checks keep the trip and the seventh ends it, one check more than the end
            // threshold.
            Ticks(6);
            Assert.True(App.TripActive);
            Ticks(1);
            Assert.False(App.TripActive);
            Assert.Contains("Trip Number 1 Just Ended at " + HotelAddress, Host.Recorded("speech"));
            Assert.Equal(2, App.poiData.getAllPoints(false).Count);

            string file = Path.GetFileName(Directory.GetFiles(TripsDir, "*.kml").Single());
            Assert.EndsWith(" Trip - 1 From " + StationAddress + " To " + HotelAddress + ".kml", file);
            List<TrackPoint> pts;
            // Only the file name is passed; the file lies in TripsDir, where Directory.GetFiles
            // found it.
            new KMLIO().ReadKMLZ(out pts, file);
            Assert.Equal(5, pts.Count);
            Assert.Equal(HotelLat, pts[4].getLatitude(), 6);
        }
    }

    // J12: the route icon lists the trips; date and waypoint filters, show on the maps, hide, delete.
    public class TripListTests : TripTest
    {
        [Fact]
        public void RouteIconListsFiltersShowsHidesAndDeletesTrips()
        {
            Launch();
            // The rows show these waypoint names for the trip ends, not the names A to D given to
            // WriteKML.
            App.poiData.addPOI(1, "Station", StationLon, StationLat, true, "", "", "", "");
            App.poiData.addPOI(2, "Hotel", HotelLon, HotelLat, true, "", "", "", "");
            var kml = new KMLIO();
            kml.WriteKML(Points(StationLat, StationLon, 23.0, 72.385, HotelLat, HotelLon), "A", "B", new DateTime(2015, 3, 12, 9, 30, 0), 1);
            kml.WriteKML(Points(HotelLat, HotelLon, StationLat, StationLon), "C", "D", new DateTime(2016, 6, 5, 18, 0, 0), 2);

            TapOn(App.rv);
            Assert.Equal(ViewStates.Visible, App.tcoll.Visibility);
            Assert.Equal(new[] { 1, 2 }, TripNos());
            GeoItemTV first = Rows().Single(r => r.TripNo == 1);
            Assert.Equal("Station", first.Name1);
            Assert.Equal("Hotel", first.Name2);

            // tb switches on the year filter, and 2016 keeps only trip 2; tapping tb again
            // switches it off, so the start-waypoint filter alone leaves trip 1, the one starting
            // at the station.
            TapOn(App.tcoll.tb);
            ChooseOn(App.tcoll.spnWYear, "2016");
            Assert.Equal(new[] { 2 }, TripNos());
            TapOn(App.tcoll.tb);
            TapOn(App.tcoll.tbFrom);
            ChooseOn(App.tcoll.spnWFrom, "Station");
            Assert.Equal(new[] { 1 }, TripNos());

            first = Rows().Single();
            // Checking the row shows the trip: the map seeks to its start and the frame gains the
            // six-value DrawPath the next step looks for.
            TapOn(first.chv);
            Assert.Equal(StationLon, App.mapView.seekLocation.x, 6);
            Assert.Equal(StationLat, App.mapView.seekLocation.y, 6);
            Assert.Contains(Host.Frame().Calls, c => c.Name == "DrawPath" && c.Values.Length == 6);

            // tbr hides the shown trips, so that path is no longer drawn.
            TapOn(App.tcoll.tbr);
            Assert.DoesNotContain(Host.Frame().Calls, c => c.Name == "DrawPath" && c.Values.Length == 6);

            TapOn(Enumerable.Range(0, first.ChildCount).Select(i => first.GetChildAt(i)).OfType<Button>().Single(b => b.Text == "Delete"));
            Assert.Empty(Rows());
            Assert.Single(Directory.GetFiles(TripsDir, "*.kml"));
        }

        // The trip list scrolls down to its last row.
        [Fact]
        public void TripListScrollsToItsLastRow()
        {
            Launch();
            // Eight trips, one per day from 11 to 18 March 2015, numbered 1 to 8.
            for (int n = 1; n <= 8; n++)
                new KMLIO().WriteKML(Points(StationLat, StationLon, HotelLat, HotelLon), "A", "B", new DateTime(2015, 3, 10 + n), n);
            TapOn(App.rv);
            Host.Drag(1000, 700, 1000, 320);
            Host.Drag(1000, 700, 1000, 320);
            Assert.Contains(Host.Shown(), v => v.View is GeoItemTV row && row.TripNo == 8);
        }
    }

    // J15: the dashboard drawn over the flat map.
    public class TripDashboardTests : TripTest
    {
        /// <summary>The bitmap drawn centred on cx, cy: its device bounds' width and height.</summary>
        static float[] Needle(Canvas c, float cx, float cy)
        {
            // Values 0 to 3 are taken as left, top, right and bottom; the bitmap centred within 1
            // px of cx, cy is chosen, and Single fails if none or several are.
            var k = c.Calls.Single(d => d.Name == "DrawBitmap" && Math.Abs((d.Values[0] + d.Values[2]) / 2 - cx) < 1 && Math.Abs((d.Values[1] + d.Values[3]) / 2 - cy) < 1);
            return new[] { k.Values[2] - k.Values[0], k.Values[3] - k.Values[1] };
        }

        /// <summary>Zoom 17, a waypoint about 440 m north of the station by double tap, Navigate To;
        /// then a fix 100 m south of the station, past the start of the route's first step.</summary>
        void NavigateNorthAndFixSouth()
        {
            Host.Tap(1262, 340);
            Fix(StationLat, StationLon, 40);
            Host.DoubleTap(640, 270);
            TapOn(Enumerable.Range(0, App.wpanel.ChildCount).Select(i => App.wpanel.GetChildAt(i)).OfType<Button>().Single(b => b.Text == "Navigate To"));
            Assert.NotNull(App.drs);
            Fix(StationLat - Lat100m, StationLon, 40);
        }

        [Fact]
        public void NeedlesAddressAndTripBannerAreDrawnAndFreeVersionHidesRoutePanel()
        {
            Launch();
            Host.Orientation(90);
            NavigateNorthAndFixSouth();
            // One address look-up and one trip check: the check appears as tick 1 of 3 in the
            // banner, and the address is spoken and drawn at 20, 32.
            App.MyGeoTimerTask.Do(App);
            Ticks(1);
            Fix(StationLat - Lat100m, StationLon, 40);
            Canvas frame = Host.Frame();

            float[] heading = Needle(frame, 118, 711);
            Assert.InRange(heading[0], 149.5f, 150.5f);
            Assert.InRange(heading[1], 17.5f, 18.5f);
            Assert.InRange(Needle(frame, 1162, 715)[0], 150, 151);
            // N1 formats 40.0 as "40.0" where the decimal mark is a point, then a trailing space;
            // the width of 2 adds no padding to four characters.
            Assert.Contains(frame.Calls, c => c.Text == string.Format("{0,2:N1} ", 40.0));
            Assert.Contains(StationAddress, Host.Recorded("speech"));
            Assert.Contains(frame.Calls, c => c.Text == StationAddress && c.Values[0] == 20 && c.Values[1] == 32);
            Assert.Contains(frame.Calls, c => c.Text == "Trip No. 1 Starting Tick: 1 of 3" && c.Values[1] == 90);
            Assert.NotEmpty(App.TrackStr2);
            // The route texts exist, yet the free version draws neither.
            Assert.DoesNotContain(frame.Calls, c => c.Text == App.TrackStr2 || c.Text == App.TrackStr2b);
        }

        [Fact]
        public void ProVersionDrawsRouteTextsAndBars()
        {
            Launch();
            App.ProVersion = true;
            NavigateNorthAndFixSouth();
            Canvas frame = Host.Frame();

            Assert.Contains(frame.Calls, c => c.Text == App.TrackStr2);
            Assert.Contains(frame.Calls, c => c.Text == App.TrackStr2b);
            Assert.InRange(App.TrackStepP, 10, 90);
            // The progress bar: a horizontal BlueViolet background line and an AliceBlue line from
            // the same start point.
            var bg = frame.Calls.Single(c => c.Name == "DrawLine" && c.Paint.Color == Color.BlueViolet && c.Values[1] == c.Values[3]);
            var fg = frame.Calls.Single(c => c.Name == "DrawLine" && c.Paint.Color == Color.AliceBlue && c.Values[0] == bg.Values[0] && c.Values[1] == bg.Values[1]);
            float full = bg.Values[2] - bg.Values[0], done = fg.Values[2] - fg.Values[0];
            // The filled part is the percent of 352 units cut to a whole number: at 50 % it is
            // 176/352 = 0.5, at 33.3 % (int)117.2 = 117, giving 0.332.
            Assert.Equal((int)(352 * App.TrackStepP / 100) / 352.0, done / full, 3);
        }

        // J15 rule: a failed look-up keeps the last address; without GPS the address is hidden.
        [Fact]
        public void AddressStaysOnFailedLookupAndHidesWithoutGps()
        {
            Launch();
            Fix(StationLat, StationLon);
            App.MyGeoTimerTask.Do(App);
            // The look-up at 22.5, 72.0 fails, so the station's address stays drawn and is spoken
            // only once.
            Fix(22.5, 72.0);
            App.MyGeoTimerTask.Do(App);
            Fix(22.5, 72.0, 1);
            Assert.Contains(Host.Frame().Calls, c => c.Text == StationAddress);
            Assert.Single(Host.Recorded("speech"), StationAddress);

            Host.GpsEnabled(false);
            // With GPS off, a look-up, a map timer tick and an orientation change run before the
            // frame, after which the address is not drawn.
            App.MyGeoTimerTask.Do(App);
            App.mapView.MysTimerTask.Do(App);
            Host.Orientation(0);
            Assert.DoesNotContain(Host.Frame().Calls, c => c.Text == StationAddress);
        }
    }

    // Rules of the trip check (J11).
    public class TripRuleTests : TripTest
    {
        // A trip starts only after more than TripStartTh checks in a row above TripStartSp.
        [Fact]
        public void StartNeedsMoreThanThresholdChecksInARowAboveStartSpeed()
        {
            Launch();
            Fix(StationLat, StationLon, 40);
            // TripStartTh fast checks, one short of a start, then a slow check breaks the run.
            Ticks(App.TripStartTh);
            Fix(StationLat, StationLon, 2);
            Ticks(1);
            Assert.Contains("Trip Number 1 was not Started", Host.Recorded("speech"));
            // A speed equal to TripStartSp is not above it: had these ticks counted, the trip
            // would already be active, and the later fast run needs its full TripStartTh + 1
            // checks.
            App.LOCSPEED = App.TripStartSp;
            Ticks(App.TripStartTh + 1);
            Fix(StationLat, StationLon, 40);
            Ticks(App.TripStartTh);
            Assert.False(App.TripActive);
            Ticks(1);
            Assert.True(App.TripActive);
        }

        // A trip ends only after more than TripEndTh checks in a row below TripEndSp; a round trip
        // ends at its own start waypoint, and the next trip is numbered on.
        [Fact]
        public void EndNeedsMoreThanThresholdChecksInARowBelowEndSpeed()
        {
            Launch();
            StartTrip();
            Fix(HotelLat, HotelLon, 40);
            // Slow 200 m north of the station, within 0.4 km of the start waypoint, so the trip
            // ends at that waypoint.
            Fix(StationLat + 2 * Lat100m, StationLon, 2);
            Ticks(App.TripEndTh);
            Fix(StationLat + 2 * Lat100m, StationLon, 40);
            Ticks(1);
            Assert.Contains("Trip Just Continued", Host.Recorded("speech"));
            // A speed equal to TripEndSp is not below it and does not count towards the end.
            App.LOCSPEED = App.TripEndSp;
            Ticks(App.TripEndTh + 1);
            Fix(StationLat + 2 * Lat100m, StationLon, 2);
            Ticks(App.TripEndTh);
            Assert.True(App.TripActive);
            Ticks(1);
            Assert.False(App.TripActive);
            Assert.Contains("Trip Number 1 Just Ended at " + StationAddress, Host.Recorded("speech"));
            // The end reuses the start waypoint, so no second waypoint appears and the file runs
            // From and To the station's address.
            Assert.Single(App.poiData.getAllPoints(false));
            Assert.EndsWith(" Trip - 1 From " + StationAddress + " To " + StationAddress + ".kml", Directory.GetFiles(TripsDir).Single());

            StartTrip();
            Assert.Contains("Trip Number 2 Started from " + StationAddress, Host.Recorded("speech"));
        }

        // The trip's start waypoint is one within 0.4 km if there is one, else a new one named by its address.
        [Theory]
        [InlineData(3, "Home", 1)]
        [InlineData(5, StationAddress, 2)]
        public void StartReusesAWaypointWithinPoint4Km(int hundredsOfMetres, string startName, int waypoints)
        {
            Launch();
            // Home at 300 m lies within 0.4 km and names the start; at 500 m it is too far, so a
            // second waypoint named by the address is made.
            App.poiData.addPOI(1, "Home", StationLon, StationLat + hundredsOfMetres * Lat100m, true, "", "", "", "");
            StartTrip();
            Assert.Equal(startName, App.TripStartADD);
            Assert.Contains("Trip Number 1 Started from " + startName, Host.Recorded("speech"));
            Assert.Equal(waypoints, App.poiData.getAllPoints(false).Count);
        }
    }

    // KMLIO and the trip list's reading of trip files (J11, J12).
    public class TripFileTests : TripTest
    {
        // WriteKML names the file by date, time, number, start and end, creating Trips; ReadKMLZ and ReadKML give the route back.
        [Fact]
        public void WriteKmlNamesTheFileAndReadKmlzGivesThePointsBack()
        {
            Launch();
            Directory.Delete(TripsDir, true);
            var when = new DateTime(2015, 3, 12, 9, 30, 0);
            var pts = Points(StationLat, StationLon, 23.0, 72.385, HotelLat, HotelLon);
            string file = new KMLIO().WriteKML(pts, "Home", "Work", when, 3);
            // Day, full month name and year, then the short time with colons as spaces: where the
            // short time reads 09:30, this gives "12 March 2015 - 09 30 Trip - 3 From Home To
            // Work.kml".
            Assert.Equal("12 March 2015 - " + when.ToShortTimeString().Replace(":", " ") + " Trip - 3 From Home To Work.kml", file);
            Assert.True(File.Exists(Path.Combine(TripsDir, file)));

            List<TrackPoint> back;
            new KMLIO().ReadKMLZ(out back, file);
            // Both readers must give back the same three points in order, compared as latitude and
            // longitude pairs.
            Assert.Equal(pts.Select(p => (p.getLatitude(), p.getLongitude())), back.Select(p => (p.getLatitude(), p.getLongitude())));
            new KMLIO().ReadKML(out back, file);
            Assert.Equal(pts.Select(p => (p.getLatitude(), p.getLongitude())), back.Select(p => (p.getLatitude(), p.getLongitude())));
        }

        // The list reads date, number, start and end from the file name; a "To" date bound is inclusive.
        [Theory]
        [InlineData(20, 3, 2015)]
        [InlineData(2, 5, 2020)]
        public void ListParsesTheTripFileName(int day, int month, int year)
        {
            Launch();
            var date = new DateTime(year, month, day, 9, 30, 0);
            new KMLIO().WriteKML(Points(StationLat, StationLon, HotelLat, HotelLon), "Home", "Work", date, 7);
            TapOn(App.rv);
            GeoItemTV row = Rows().Single();
            Assert.Equal(7, row.TripNo);
            Assert.Equal("Home", row.Name1.Trim());
            Assert.Equal("Work", row.Name2);

            TapOn(App.tcoll.tb2);
            ChooseOn(App.tcoll.spnWYear2, year.ToString());
            ChooseOn(App.tcoll.spnWMonth2, date.ToString("MMM", CultureInfo.InvariantCulture));
            ChooseOn(App.tcoll.spnWDate2, day.ToString());
            Assert.Single(Rows());
            // The To date on the trip's own day keeps it, so the bound is inclusive; one day
            // earlier drops it: 20 then 19, or 2 then 1.
            ChooseOn(App.tcoll.spnWDate2, (day - 1).ToString());
            Assert.Empty(Rows());
        }

        // The filters combine by AND, so both date bounds give a range; the end-waypoint filter takes trips ending within 0.4 km of it.
        [Fact]
        public void FiltersCombineByAndEndWaypointMatchesWithinPoint4Km()
        {
            Launch();
            App.poiData.addPOI(1, "Hotel", HotelLon, HotelLat, true, "", "", "", "");
            var kml = new KMLIO();
            // Trip 1 ends 300 m and trip 2 500 m north of the Hotel waypoint; trip 3 starts at the
            // hotel but ends at the station.
            kml.WriteKML(Points(StationLat, StationLon, HotelLat + 3 * Lat100m, HotelLon), "A", "B", new DateTime(2015, 3, 12), 1);
            kml.WriteKML(Points(StationLat, StationLon, HotelLat + 5 * Lat100m, HotelLon), "A", "C", new DateTime(2016, 6, 5), 2);
            kml.WriteKML(Points(HotelLat, HotelLon, StationLat, StationLon), "C", "A", new DateTime(2017, 1, 1), 3);
            TapOn(App.rv);

            TapOn(App.tcoll.tbTo);
            Assert.Equal(new[] { 1 }, TripNos());
            TapOn(App.tcoll.tb);
            ChooseOn(App.tcoll.spnWYear, "2017");
            // Trip 3 is from 2017 but does not end at the hotel, so with both filters on nothing
            // is left.
            Assert.Empty(Rows());
            TapOn(App.tcoll.tbTo);
            ChooseOn(App.tcoll.spnWYear, "2016");
            Assert.Equal(new[] { 2, 3 }, TripNos());
            TapOn(App.tcoll.tb2);
            ChooseOn(App.tcoll.spnWYear2, "2016");
            ChooseOn(App.tcoll.spnWMonth2, "Dec");
            ChooseOn(App.tcoll.spnWDate2, "31");
            // A To date of 31 Dec 2016 with the From year 2016 leaves only trip 2.
            Assert.Equal(new[] { 2 }, TripNos());
        }

        // A trip file that can't be read is skipped, and the trips after it are still listed.
        [Fact]
        public void UnreadableTripFileIsSkipped()
        {
            Launch();
            new KMLIO().WriteKML(Points(StationLat, StationLon, HotelLat, HotelLon), "Home", "Work", new DateTime(2015, 3, 12, 9, 30, 0), 7);
            // An empty file with a trip file's name, dated before trip 7, cannot be read and must
            // not stop the listing.
            File.WriteAllText(Path.Combine(TripsDir, "1 March 2015 - 09 30 Trip - 6 From Home To Work.kml"), "");
            TapOn(App.rv);
            Assert.Equal(new[] { 7 }, TripNos());
        }
    }
}
