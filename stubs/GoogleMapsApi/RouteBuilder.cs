// Stand-in for the route computation of the online directions services (Google Directions, used
// through GoogleMapsApi and GMap.NET). A route follows a plain street grid: along the origin's
// meridian to a street 40 m short of the destination's latitude, along that street's parallel to
// the destination's longitude, and a last short step onto the destination; a point about every 100 m.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MapServices
{
    internal class RouteStep
    {
        /// <summary>Latitude and longitude pairs in degrees, first to last.</summary>
        internal List<double[]> Points = new List<double[]>();
        internal double Metres;
        internal string HtmlInstructions;
    }

    internal static class RouteBuilder
    {
        /// <summary>Distance between the last street and the destination.</summary>
        const double StreetOffset = 40;
        /// <summary>Spacing of the polyline points.</summary>
        const double Spacing = 100;
        /// <summary>Driving speed for durations: 50 km/h in metres per second.</summary>
        internal const double Speed = 50 / 3.6;

        /// <summary>Origin and destination count as the same when less than a metre apart.</summary>
        internal static bool Same(double lat0, double lng0, double lat1, double lng1)
        {
            return PlacesData.Metres(lat0, lng0, lat1, lng1) < 1;
        }

        internal static List<RouteStep> Build(double lat0, double lng0, double lat1, double lng1)
        {
            // The last street runs on the origin's side of the destination.
            double sign = lat0 >= lat1 ? 1 : -1;
            double streetLat = lat1 + sign * StreetOffset / Geo.MetresPerDegree;
            string dir1 = streetLat >= lat0 ? "north" : "south";
            string dir2 = lng1 >= lng0 ? "east" : "west";
            string dir3 = lat1 >= streetLat ? "north" : "south";

            List<RouteStep> steps = new List<RouteStep>();
            steps.Add(Line(lat0, lng0, streetLat, lng0, "Head <b>" + dir1 + "</b>"));
            steps.Add(Line(streetLat, lng0, streetLat, lng1, "Turn <b>" + Turn(dir1, dir2) + "</b> and head <b>" + dir2 + "</b>"));
            steps.Add(Line(streetLat, lng1, lat1, lng1, "Turn <b>" + Turn(dir2, dir3) + "</b> and head <b>" + dir3 + "</b> to your destination"));
            return steps;
        }

        static RouteStep Line(double lat0, double lng0, double lat1, double lng1, string html)
        {
            RouteStep s = new RouteStep();
            s.HtmlInstructions = html;
            s.Metres = PlacesData.Metres(lat0, lng0, lat1, lng1);
            int n = Math.Max(1, (int)Math.Ceiling(s.Metres / Spacing));
            for (int i = 0; i <= n; i++)
                s.Points.Add(new[] { lat0 + (lat1 - lat0) * i / n, lng0 + (lng1 - lng0) * i / n });
            return s;
        }

        static string Turn(string from, string to)
        {
            string[] compass = { "north", "east", "south", "west" };
            int d = (Array.IndexOf(compass, to) - Array.IndexOf(compass, from) + 4) % 4;
            return d == 1 ? "right" : d == 3 ? "left" : "straight";
        }

        /// <summary>"850 m" below a kilometre, "1.2 km" from there on.</summary>
        internal static string DistanceText(double metres)
        {
            if (metres < 1000)
                return Math.Round(metres).ToString(CultureInfo.InvariantCulture) + " m";
            return (metres / 1000).ToString("0.0", CultureInfo.InvariantCulture) + " km";
        }
    }
}
