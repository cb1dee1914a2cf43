using System;
using System.Collections.Generic;

namespace MapFinWeb
{
    /// <summary>
    /// An ordered list of track points with an id and a name. TracksOverlay tells tracks apart by
    /// their id.
    /// </summary>
    public class Track
    {
        protected int id;
        protected String name;
        protected bool visible = true;
        protected List<TrackPoint> trackPoints = new List<TrackPoint>();

        public Track(int id, String name)
        {
            this.id = id;
            this.name = name;
        }

        public void add(TrackPoint trackPoint)
        {
            trackPoints.Add(trackPoint);
        }

        /// <summary>
        /// The list itself, not a copy, so points added later show up in it.
        /// </summary>
        public List<TrackPoint> getTrackPoints()
        {
            return trackPoints;
        }

        public int getID()
        {
            return id;
        }

        public void setVisible(bool visible)
        {
            this.visible = visible;
        }

        /// <summary>
        /// Length in km along the points, summed over consecutive pairs with Distance.distance.
        /// A pair whose distance is NaN counts as 0.
        /// </summary>
        public double Length
        {
            get
            {
                double length = 0;
                for (int i = 1; i < trackPoints.Count; i++)
                {
                    double d = Distance.distance(trackPoints[i - 1].getLatitude(), trackPoints[i - 1].getLongitude(), trackPoints[i].getLatitude(), trackPoints[i].getLongitude());
                    if (!Double.IsNaN(d))
                    {
                        length += d;
                    }
                }
                return length;
            }
        }
    }
}
