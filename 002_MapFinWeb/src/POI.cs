using System;

namespace MapFinWeb
{
    /// <summary>
    /// One waypoint. alin is the text given when the position comes near the point, alout the text
    /// for leaving it. The fields are public because callers edit a point in place before storing
    /// it again.
    /// </summary>
    public class POI
    {
        public double id;
        public String name;
        public double longitude;
        public double latitude;
        public bool visible;
        public string alin;
        public string alout;
        public string Phone;
        public string Web;

        public POI(double id, String name, double longitude, double latitude, bool visible, string alin, string alout, string Phone, string Web)
        {
            this.id = id;
            this.name = name;
            this.longitude = longitude;
            this.latitude = latitude;
            this.visible = visible;
            this.alin = alin;
            this.alout = alout;
            this.Phone = Phone;
            this.Web = Web;
        }

        public double getID()
        {
            return id;
        }

        public String getName()
        {
            return name;
        }

        public double getLongitude()
        {
            return longitude;
        }

        public double getLatitude()
        {
            return latitude;
        }

        public bool isVisible()
        {
            return visible;
        }
    }
}
