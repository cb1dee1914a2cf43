// Stand-in for the Android host: Android.Locations. The device has one provider, "gps"; the host
// delivers fixes with SetTestProviderLocation and switches the provider with SetTestProviderEnabled.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }

        public Location(Location l)
        {
            Provider = l.Provider;
            Latitude = l.Latitude;
            Longitude = l.Longitude;
            Altitude = l.Altitude;
            Accuracy = l.Accuracy;
            Speed = l.Speed;
            Bearing = l.Bearing;
        }

        public string Provider { get; set; }

        /// <summary>Degrees.</summary>
        public double Latitude { get; set; }

        /// <summary>Degrees.</summary>
        public double Longitude { get; set; }

        /// <summary>Metres above the WGS 84 ellipsoid.</summary>
        public double Altitude { get; set; }

        /// <summary>Metres.</summary>
        public float Accuracy { get; set; }

        /// <summary>Metres per second over ground.</summary>
        public float Speed { get; set; }

        /// <summary>Degrees east of true north.</summary>
        public float Bearing { get; set; }
    }

    public enum Accuracy
    {
        Fine = 1,
    }

    public enum Availability
    {
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>
    /// The device's location service. Listeners get every fix the host delivers (the minimum time and
    /// distance asked for are not applied), on the host's thread.
    /// </summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        readonly List<ILocationListener> listeners = new List<ILocationListener>();
        bool gpsEnabled = true;

        public LocationManager() { }

        /// <summary>The providers meeting the criteria (the GPS meets any accuracy), only enabled ones if asked.</summary>
        public IList<string> GetProviders(Criteria criteria, bool enabledOnly)
        {
            var names = new List<string>();
            lock (listeners)
                if (!enabledOnly || gpsEnabled) names.Add(GpsProvider);
            return names;
        }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (provider != GpsProvider) throw new Java.Lang.IllegalArgumentException("provider doesn't exist: " + provider);
            if (listener == null) throw new Java.Lang.IllegalArgumentException("invalid listener: null");
            lock (listeners)
                if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        ILocationListener[] Listeners()
        {
            lock (listeners) return listeners.ToArray();
        }

        /// <summary>Host side: a fix of the provider, handed (as a copy) to each listener while the provider is enabled.</summary>
        public void SetTestProviderLocation(string provider, Location loc)
        {
            if (provider != GpsProvider) throw new Java.Lang.IllegalArgumentException("provider doesn't exist: " + provider);
            lock (listeners)
                if (!gpsEnabled) return;
            foreach (var l in Listeners())
                l.OnLocationChanged(new Location(loc) { Provider = provider });
        }

        /// <summary>Host side: switches the provider off or on; a change calls OnProviderDisabled or OnProviderEnabled.</summary>
        public void SetTestProviderEnabled(string provider, bool enabled)
        {
            if (provider != GpsProvider) throw new Java.Lang.IllegalArgumentException("provider doesn't exist: " + provider);
            lock (listeners)
            {
                if (gpsEnabled == enabled) return;
                gpsEnabled = enabled;
            }
            foreach (var l in Listeners())
            {
                if (enabled) l.OnProviderEnabled(provider);
                else l.OnProviderDisabled(provider);
            }
        }
    }
}
