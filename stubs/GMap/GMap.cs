// Stand-in for GMap.NET's core types that the app uses: GPoint (tile indices), PointLatLng,
// GDirections and DirectionsStatusCode. The directions come from the same route computation as the
// GoogleMapsApi stand-in (MapServices.RouteBuilder).
using System.Collections.Generic;

namespace GMap.NET
{
    public struct GPoint
    {
        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; set; }
        public long Y { get; set; }
    }

    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public enum DirectionsStatusCode
    {
        OK,
        ZERO_RESULTS
    }

    public class GDirections
    {
        public PointLatLng StartLocation { get; set; }
        public PointLatLng EndLocation { get; set; }
        /// <summary>The route's points from start to end.</summary>
        public List<PointLatLng> Route { get; set; }
    }
}
