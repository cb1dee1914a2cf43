using System;
using Android.Locations;
using Android.OS;

namespace MapFinWeb
{
    /// <summary>
    /// Hands each fix to one map view and to its POIOverlay (overlays[0]) and
    /// PositionMarkerOverlay (overlays[2]), in the order CreateControls adds them. For the flat map
    /// it also sets the speed and runs the route update.
    /// </summary>
    public class MapViewLocationListener : Java.Lang.Object, ILocationListener
    {
        private MapView mapView;
        private ALTABEX mMap;

        public MapViewLocationListener(MapView mapView, ALTABEX mMap)
        {
            this.mapView = mapView;
            this.mMap = mMap;
        }

        public void OnLocationChanged(Location location)
        {
            mapView.setGpsLocation(location);
            // SetLOCStatus shows a message, so it is only called when the status changes.
            if (mapView.LocStatus != 1)
            {
                mapView.SetLOCStatus(1);
            }
            ((POIOverlay)mapView.overlays[0]).onLocationChange(location.Longitude, location.Latitude, location.Altitude, location.Accuracy);
            ((PositionMarkerOverlay)mapView.overlays[2]).onLocationChange(location.Longitude, location.Latitude, location.Altitude, location.Accuracy);
            if (mapView == mMap.mapView)
            {
                // Location.Speed is in m/s; LOCSPEED is in km/h.
                mMap.LOCSPEED = location.Speed * 3.6;
                mMap.CalculateRouteDetails();
            }
            mapView.Invalidate();
        }

        public void OnProviderDisabled(string provider)
        {
            mapView.SetLOCStatus(0);
        }

        public void OnProviderEnabled(string provider)
        {
            mapView.SetLOCStatus(1);
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }
    }
}
