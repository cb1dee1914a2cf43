// Stand-in for GoogleMapsApi's directions request, response and engine (Google Directions). The
// route is computed from origin to destination (through any waypoints) by RouteBuilder: per leg
// three steps, each with a polyline point about every 100 m, distances in metres, durations at
// 50 km/h. Polyline and overview points are integer micro-degrees. Status is OK, ZERO_RESULTS when
// a leg's two ends are the same place, NOT_FOUND when a location is not "latitude,longitude".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MapServices;

namespace GoogleMapsApi.Entities.Directions.Request
{
    public enum TravelMode
    {
        Driving
    }

    public class DirectionsRequest
    {
        /// <summary>"latitude,longitude".</summary>
        public string Origin { get; set; }
        /// <summary>"latitude,longitude".</summary>
        public string Destination { get; set; }
        /// <summary>"latitude,longitude" each, passed in order.</summary>
        public string[] Waypoints { get; set; }
        public bool Alternatives { get; set; }
        public TravelMode TravelMode { get; set; }
        public DateTime DepartureTime { get; set; }
    }
}

namespace GoogleMapsApi.Entities.Directions.Response
{
    public enum DirectionsStatusCodes
    {
        OK,
        NOT_FOUND,
        ZERO_RESULTS
    }

    public class DirectionsResponse
    {
        public DirectionsStatusCodes Status { get; set; }
        public IEnumerable<Route> Routes { get; set; }
    }

    public class Route
    {
        public IEnumerable<Leg> Legs { get; set; }
        /// <summary>Every point of every step, in order.</summary>
        public OverviewPolyline OverviewPath { get; set; }
    }

    public class Leg
    {
        public IEnumerable<Step> Steps { get; set; }
        public Distance Distance { get; set; }
        public Duration Duration { get; set; }
    }

    public class Step
    {
        public Distance Distance { get; set; }
        public string HtmlInstructions { get; set; }
        public OverviewPolyline PolyLine { get; set; }
    }

    public class Distance
    {
        /// <summary>Metres.</summary>
        public int Value { get; set; }
        public string Text { get; set; }
    }

    public class Duration
    {
        public TimeSpan Value { get; set; }
    }

    public class OverviewPolyline
    {
        public IEnumerable<PolylinePoint> Points { get; set; }
    }

    /// <summary>A point in integer micro-degrees (degrees times 1,000,000).</summary>
    public class PolylinePoint
    {
        public int Latitude { get; set; }
        public int Longitude { get; set; }
    }
}

namespace GoogleMapsApi.Engine
{
    using GoogleMapsApi.Entities.Directions.Request;
    using GoogleMapsApi.Entities.Directions.Response;

    public class DirectionsEngine
    {
        public DirectionsResponse GetDirections(DirectionsRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            DirectionsResponse response = new DirectionsResponse();
            response.Routes = new List<Route>();

            List<double[]> stops = new List<double[]>();
            foreach (string s in new[] { request.Origin }.Concat(request.Waypoints ?? new string[0]).Concat(new[] { request.Destination }))
            {
                // Only "latitude,longitude" is understood, so a place name or address gives
                // NOT_FOUND here, unlike the Google Directions service, which geocodes those.
                double[] ll = ParseLatLng(s);
                if (ll == null)
                {
                    response.Status = DirectionsStatusCodes.NOT_FOUND;
                    return response;
                }
                stops.Add(ll);
            }

            List<Leg> legs = new List<Leg>();
            List<PolylinePoint> overview = new List<PolylinePoint>();
            for (int i = 0; i + 1 < stops.Count; i++)
            {
                double[] a = stops[i], b = stops[i + 1];
                if (RouteBuilder.Same(a[0], a[1], b[0], b[1]))
                {
                    response.Status = DirectionsStatusCodes.ZERO_RESULTS;
                    return response;
                }
                List<Step> steps = new List<Step>();
                double legMetres = 0;
                foreach (RouteStep rs in RouteBuilder.Build(a[0], a[1], b[0], b[1]))
                {
                    List<PolylinePoint> points = rs.Points.Select(MicroDegrees).ToList();
                    // Each step starts where the one before ended; the overview keeps that point once.
                    overview.AddRange(overview.Count == 0 ? points : points.Skip(1));
                    steps.Add(new Step
                    {
                        Distance = new Distance { Value = (int)Math.Round(rs.Metres), Text = RouteBuilder.DistanceText(rs.Metres) },
                        HtmlInstructions = rs.HtmlInstructions,
                        PolyLine = new OverviewPolyline { Points = points }
                    });
                    legMetres += rs.Metres;
                }
                legs.Add(new Leg
                {
                    Steps = steps,
                    Distance = new Distance { Value = (int)Math.Round(legMetres), Text = RouteBuilder.DistanceText(legMetres) },
                    Duration = new Duration { Value = TimeSpan.FromSeconds(Math.Round(legMetres / RouteBuilder.Speed)) }
                });
            }
            // One route is returned even when Alternatives is set, unlike Google, which may return
            // several then and whose overview path is a smoothed approximation rather than every
            // step point.
            response.Routes = new List<Route> { new Route { Legs = legs, OverviewPath = new OverviewPolyline { Points = overview } } };
            response.Status = DirectionsStatusCodes.OK;
            return response;
        }

        static PolylinePoint MicroDegrees(double[] ll)
        {
            return new PolylinePoint { Latitude = (int)Math.Round(ll[0] * 1000000), Longitude = (int)Math.Round(ll[1] * 1000000) };
        }

        /// <summary>"latitude,longitude" with '.' decimals; null when it isn't that.</summary>
        static double[] ParseLatLng(string s)
        {
            string[] parts = (s ?? "").Split(',');
            double lat, lng;
            if (parts.Length != 2 ||
                !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat) ||
                !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lng) ||
                Math.Abs(lat) > 90 || Math.Abs(lng) > 180)
                return null;
            return new[] { lat, lng };
        }
    }
}
