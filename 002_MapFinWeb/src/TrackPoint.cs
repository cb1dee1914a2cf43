using Android.Locations;

namespace MapFinWeb
{
    /// <summary>
    /// One point of a track. The coordinates are copied when it is built, so callers may reuse and
    /// change the Location afterwards.
    /// </summary>
    public class TrackPoint
    {
        protected double latitude;
        protected double longitude;

        public TrackPoint(Location location)
        {
            this.latitude = location.Latitude;
            this.longitude = location.Longitude;
        }

        public double getLatitude()
        {
            return latitude;
        }

        public double getLongitude()
        {
            return longitude;
        }
    }
}
