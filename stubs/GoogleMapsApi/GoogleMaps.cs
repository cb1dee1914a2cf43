// Stand-in for the GoogleMapsApi library's entry point (GoogleMaps with its Places, PlacesText and
// PlacesDetails engines) and its common entities. The services behind it can't be reached here,
// so each Query answers from the places data file (see PlacesData.cs). The API key is not checked.
using System;
using GoogleMapsApi.Entities.Places.Request;
using GoogleMapsApi.Entities.Places.Response;
using GoogleMapsApi.Entities.PlacesDetails.Request;
using GoogleMapsApi.Entities.PlacesDetails.Response;
using GoogleMapsApi.Entities.PlacesText.Request;
using GoogleMapsApi.Entities.PlacesText.Response;

namespace GoogleMapsApi
{
    public static class GoogleMaps
    {
        public static EngineFacade<PlacesRequest, PlacesResponse> Places { get; } =
            new EngineFacade<PlacesRequest, PlacesResponse>(Engine.PlacesEngine.Nearby);

        public static EngineFacade<PlacesTextRequest, PlacesTextResponse> PlacesText { get; } =
            new EngineFacade<PlacesTextRequest, PlacesTextResponse>(Engine.PlacesEngine.Text);

        public static EngineFacade<PlacesDetailsRequest, PlacesDetailsResponse> PlacesDetails { get; } =
            new EngineFacade<PlacesDetailsRequest, PlacesDetailsResponse>(Engine.PlacesEngine.Details);
    }

    public class EngineFacade<TRequest, TResponse>
    {
        readonly Func<TRequest, TResponse> query;

        internal EngineFacade(Func<TRequest, TResponse> query)
        {
            this.query = query;
        }

        public TResponse Query(TRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            return query(request);
        }
    }
}

namespace GoogleMapsApi.Entities.Common
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Geometry
    {
        public Location Location { get; set; }
    }
}
