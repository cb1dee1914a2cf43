// Stand-in for GoogleMapsApi's Places, PlacesText and PlacesDetails requests, responses and their
// engine (Google Places nearby search, text search and details). Answers are computed from the
// places data file: nearby = within Radius of Location (or all, ranked by distance), filtered by
// Name and Types; text = every word of Query found in name or address; details = phone and web
// site of a result's Reference. A type matches as key ("grocery_or_supermarket") or as label
// ("Grocery or Supermarket"). At most 20 results, nearest first.
using System.Collections.Generic;
using System.Linq;
using GoogleMapsApi.Entities.Common;
using MapServices;

namespace GoogleMapsApi.Entities.Places.Request
{
    public enum RankBy
    {
        Prominence,
        Distance
    }

    public class PlacesRequest
    {
        public string ApiKey { get; set; }
        public Location Location { get; set; }
        /// <summary>Metres around Location; not used when RankBy is Distance.</summary>
        public double Radius { get; set; }
        public string Name { get; set; }
        /// <summary>One type, or several separated by '|'.</summary>
        public string Types { get; set; }
        public RankBy RankBy { get; set; }
    }
}

namespace GoogleMapsApi.Entities.Places.Response
{
    public class PlacesResponse
    {
        public IEnumerable<Result> Results { get; set; }
    }

    public class Result
    {
        public string Name { get; set; }
        public string Vicinity { get; set; }
        public Geometry Geometry { get; set; }
    }
}

namespace GoogleMapsApi.Entities.PlacesText.Request
{
    public class PlacesTextRequest
    {
        public string ApiKey { get; set; }
        public string Query { get; set; }
        /// <summary>Results are ordered by distance from Location when it is given.</summary>
        public Location Location { get; set; }
        public double Radius { get; set; }
        /// <summary>One type, or several separated by '|'.</summary>
        public string Types { get; set; }
    }
}

namespace GoogleMapsApi.Entities.PlacesText.Response
{
    public class PlacesTextResponse
    {
        public IEnumerable<Result> Results { get; set; }
    }

    public class Result
    {
        public string Name { get; set; }
        public string FormattedAddress { get; set; }
        public Geometry Geometry { get; set; }
        public string Reference { get; set; }
    }
}

namespace GoogleMapsApi.Entities.PlacesDetails.Request
{
    public class PlacesDetailsRequest
    {
        public string ApiKey { get; set; }
        public string Reference { get; set; }
    }
}

namespace GoogleMapsApi.Entities.PlacesDetails.Response
{
    public class PlacesDetailsResponse
    {
        /// <summary>Null when the reference names no place.</summary>
        public Result Result { get; set; }
    }

    public class Result
    {
        public string FormattedPhoneNumber { get; set; }
        public string Website { get; set; }
    }
}

namespace GoogleMapsApi.Engine
{
    using GoogleMapsApi.Entities.Places.Request;
    using GoogleMapsApi.Entities.Places.Response;
    using GoogleMapsApi.Entities.PlacesDetails.Request;
    using GoogleMapsApi.Entities.PlacesDetails.Response;
    using GoogleMapsApi.Entities.PlacesText.Request;
    using GoogleMapsApi.Entities.PlacesText.Response;

    internal static class PlacesEngine
    {
        const int MaxResults = 20;

        internal static PlacesResponse Nearby(PlacesRequest request)
        {
            PlacesResponse response = new PlacesResponse();
            List<Entities.Places.Response.Result> results = new List<Entities.Places.Response.Result>();
            response.Results = results;
            if (request.Location == null)
                return response;
            var found = PlacesData.All
                .Select(p => new { Place = p, Metres = PlacesData.Metres(request.Location.Latitude, request.Location.Longitude, p.Latitude, p.Longitude) })
                .Where(x => request.RankBy == RankBy.Distance || x.Metres <= request.Radius)
                .Where(x => string.IsNullOrWhiteSpace(request.Name) || PlacesData.HasTerms(x.Place.Name, request.Name))
                .Where(x => PlacesData.HasType(x.Place, request.Types))
                .OrderBy(x => x.Metres)
                .Take(MaxResults);
            foreach (var x in found)
                results.Add(new Entities.Places.Response.Result
                {
                    Name = x.Place.Name,
                    Vicinity = x.Place.Address,
                    Geometry = new Geometry { Location = new Location(x.Place.Latitude, x.Place.Longitude) }
                });
            return response;
        }

        internal static PlacesTextResponse Text(PlacesTextRequest request)
        {
            PlacesTextResponse response = new PlacesTextResponse();
            List<Entities.PlacesText.Response.Result> results = new List<Entities.PlacesText.Response.Result>();
            response.Results = results;
            var found = PlacesData.All
                .Where(p => PlacesData.HasTerms(p.Name + " " + p.Address, request.Query))
                .Where(p => PlacesData.HasType(p, request.Types));
            if (request.Location != null)
                found = found.OrderBy(p => PlacesData.Metres(request.Location.Latitude, request.Location.Longitude, p.Latitude, p.Longitude));
            foreach (Place p in found.Take(MaxResults))
                results.Add(new Entities.PlacesText.Response.Result
                {
                    Name = p.Name,
                    FormattedAddress = p.Address,
                    Geometry = new Geometry { Location = new Location(p.Latitude, p.Longitude) },
                    Reference = p.Reference
                });
            return response;
        }

        internal static PlacesDetailsResponse Details(PlacesDetailsRequest request)
        {
            PlacesDetailsResponse response = new PlacesDetailsResponse();
            Place p = PlacesData.All.FirstOrDefault(x => x.Reference == request.Reference);
            if (p != null)
                response.Result = new Entities.PlacesDetails.Response.Result { FormattedPhoneNumber = p.Phone, Website = p.Website };
            return response;
        }
    }
}
