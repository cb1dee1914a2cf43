using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace MapFinWeb
{
    /// <summary>
    /// Draws the waypoints shown on a map. Points are told apart by id. With alerts on (the flat
    /// map's overlay only) each GPS fix is checked against the points, and a point's near-alert
    /// text is spoken and posted once each time the position comes within 0.4 km of it.
    /// </summary>
    public class POIOverlay : MapOverlay
    {
        protected ALTABEX mMap;
        protected Context context;
        protected Bitmap marker;
        protected bool alerts;
        protected List<POI> points = new List<POI>();
        protected HashSet<double> nearPoints = new HashSet<double>();
        protected Paint paint = new Paint();

        public POIOverlay(TilesManager tilesManager, ALTABEX mMap, Context context, Bitmap marker, bool alerts)
            : base(tilesManager)
        {
            this.mMap = mMap;
            this.context = context;
            this.marker = marker;
            this.alerts = alerts;
        }

        /// <summary>
        /// A point with the same id takes the place of the one shown.
        /// </summary>
        public void addPoint(POI point)
        {
            lock (points)
            {
                points.RemoveAll(p => p.id == point.id);
                points.Add(point);
            }
        }

        public void remPoint(POI point)
        {
            lock (points)
            {
                points.RemoveAll(p => p.id == point.id);
                nearPoints.Remove(point.id);
            }
        }

        /// <summary>
        /// Replaces the point with oldPoint's id by newPoint. Both may be the same object, already
        /// changed.
        /// </summary>
        public void editPoint(POI oldPoint, POI newPoint)
        {
            lock (points)
            {
                int i = points.FindIndex(p => p.id == oldPoint.id);
                if (i < 0)
                {
                    points.Add(newPoint);
                }
                else
                {
                    points[i] = newPoint;
                }
            }
        }

        /// <summary>
        /// x and y are the screen position of world pixel (0,0); each marker is centred on its
        /// point's pixel.
        /// </summary>
        protected override void drawOverlay(Canvas canvas, int x, int y)
        {
            lock (points)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    if (!points[i].visible)
                    {
                        continue;
                    }
                    Point p = tilesManager.lonLatToPixelXY(points[i].longitude, points[i].latitude);
                    if (marker != null)
                    {
                        canvas.DrawBitmap(marker, p.X + x - marker.Width / 2, p.Y + y - marker.Height / 2, paint);
                    }
                    else
                    {
                        canvas.DrawCircle(p.X + x, p.Y + y, 10, paint);
                    }
                }
            }
        }

        /// <summary>
        /// The visible point whose marker covers the position, or null.
        /// </summary>
        protected POI pointAt(double longitude, double latitude)
        {
            Point pixel = tilesManager.lonLatToPixelXY(longitude, latitude);
            float size = (marker != null) ? marker.Width / 2 : 10;
            lock (points)
            {
                for (int i = points.Count - 1; i >= 0; i--)
                {
                    Point checkPoint = tilesManager.lonLatToPixelXY(points[i].longitude, points[i].latitude);
                    if (points[i].visible && Math.Abs(pixel.X - checkPoint.X) < size &&
                            Math.Abs(pixel.Y - checkPoint.Y) < size)
                    {
                        return points[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only the hit test, as in TracksOverlay; a click on a point does nothing more.
        /// </summary>
        public override void onClick(double longitude, double latitude)
        {
            pointAt(longitude, latitude);
        }

        /// <summary>
        /// Opens the waypoint panel filled with the point under the press, the way a double tap
        /// fills it for a new point.
        /// </summary>
        public override bool onLongPress(double longitude, double latitude)
        {
            POI poi = pointAt(longitude, latitude);
            if (poi == null)
            {
                return false;
            }
            mMap.wpanel.txInfo.Text = "Edit WayPoint";
            mMap.wpanel.edPlace.Text = poi.name;
            mMap.wpanel.txLongV.Text = poi.longitude.ToString();
            mMap.wpanel.txLatV.Text = poi.latitude.ToString();
            mMap.wpanel.edNear.Text = poi.alin;
            mMap.wpanel.edPhoneNo.Text = poi.Phone;
            mMap.wpanel.Phone = poi.Phone;
            mMap.wpanel.Web = poi.Web;
            mMap.wpanel.Lat = poi.latitude;
            mMap.wpanel.Long = poi.longitude;
            if (mMap.mapView.gpsLocation != null)
            {
                mMap.wpanel.txDistV.Text = String.Format("{0,2:N3}", Distance.distance(mMap.mapView.gpsLocation.Latitude,
                    mMap.mapView.gpsLocation.Longitude, poi.latitude, poi.longitude)) + " km";
            }
            else
            {
                mMap.wpanel.txDistV.Text = "GPS Inactive";
            }
            mMap.Save3DViewState();
            mMap.wpanel.Visibility = ViewStates.Visible;
            return true;
        }

        /// <summary>
        /// Hides MapOverlay.onLocationChange, so it must be called on a POIOverlay reference.
        /// </summary>
        public new void onLocationChange(double longitude, double latitude, double altitude, float accuracy)
        {
            if (!alerts)
            {
                return;
            }
            List<POI> reached = new List<POI>();
            lock (points)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    double d = Distance.distance(latitude, longitude, points[i].latitude, points[i].longitude);
                    // A NaN distance is taken as 0.
                    if (Double.IsNaN(d))
                    {
                        d = 0;
                    }
                    if (d < 0.4)
                    {
                        if (nearPoints.Add(points[i].id))
                        {
                            reached.Add(points[i]);
                        }
                    }
                    else
                    {
                        nearPoints.Remove(points[i].id);
                    }
                }
            }
            for (int i = 0; i < reached.Count; i++)
            {
                if (reached[i].alin != null && reached[i].alin.Trim().Length > 0)
                {
                    mMap.SPEAK(reached[i].alin);
                    mMap.bpanel.ShowNotification(reached[i].alin);
                }
            }
        }
    }
}
