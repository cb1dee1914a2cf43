// Stand-in for the CtpGglGeo reverse geocoder (CtpGglGeo.Core spot types, CtpGglGeo.Ggl Geocoder).
// The geocoding service can't be reached here; GetGeoResult answers from the places data file: the
// address of the nearest place within 1 km of the spot, or no results when none is that near.
using System.Collections.Generic;
using System.Linq;
using MapServices;

namespace CtpGglGeo.Core
{
    public class SpotLatLng
    {
        /// <summary>Longitude first, as the app passes it.</summary>
        public SpotLatLng(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class SpotInfo
    {
        public SpotLatLng LatLng { get; set; }
    }
}

namespace CtpGglGeo.Ggl
{
    using CtpGglGeo.Core;

    public class GeoResult
    {
        public List<Result> Results { get; set; } = new List<Result>();
    }

    public class Result
    {
        public string FormattedAddress { get; set; }
    }

    public class Geocoder
    {
        const double MaxMetres = 1000;

        public GeoResult GetGeoResult(SpotInfo spot)
        {
            GeoResult result = new GeoResult();
            if (spot == null || spot.LatLng == null)
                return result;
            var nearest = PlacesData.All
                .Select(p => new { Place = p, Metres = PlacesData.Metres(spot.LatLng.Latitude, spot.LatLng.Longitude, p.Latitude, p.Longitude) })
                .Where(x => x.Metres <= MaxMetres)
                .OrderBy(x => x.Metres)
                .FirstOrDefault();
            if (nearest != null)
                result.Results.Add(new Result { FormattedAddress = nearest.Place.Address });
            return result;
        }
    }
}
