/*
 * Static great-circle helpers for latitude and longitude pairs: a bearing, a surface distance by
 * the spherical law of cosines, and a central angle by the haversine formula. None of them keeps
 * state beyond the two constants. deg2rad and rad2deg do the unit changes.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Hardware;
using Android.OS;
using Android.Locations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Lucuma;
using Lucuma.Libs;
using System.Net.Mail;
using System.Net.Security;





namespace MapFinWeb
{
    public class Distance
    {

        public static double PI = 3.14159265;
        public static double deg2radians = PI / 180.0;

        public static double angleFromCoordinate(double lat1, double long1,
                                                 double lat2, double long2)
        {

            double dLon = (long2 - long1);

            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1)
                    * Math.Cos(lat2) * Math.Cos(dLon);

            double brng = Math.Atan2(y, x);

            brng = rad2deg(brng);
            // Adding 360 before the modulo maps Atan2's (-180, 180] range into [0, 360). The next
            // line then mirrors it, so an Atan2 result of 90 degrees returns 270 and 0 returns
            // 360.
            brng = (brng + 360) % 360;
            brng = 360 - brng;

            return brng;
        }


        public static double distance(double lat1, double lon1, double lat2,
                double lon2)
        {

            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2))
                    + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2))
                    * Math.Cos(deg2rad(theta));
            // Rounding can push the cosine just past 1 for identical points, where Acos would give
            // NaN, so it is kept at 1.
            dist = Math.Acos(Math.Min(dist, 1));
            dist = rad2deg(dist);
            // Degrees of arc times 60 gives nautical miles, and times 1.1515 gives statute miles.
            // Because unit is fixed at 1, the miles become kilometres: (0,0) to (0,1) gives 69.09
            // miles and about 111.19 km.
            dist = dist * 60 * 1.1515;
            int unit = 1;
            if (unit == 1)
            {
                dist = dist * 1.609344;
            }
            else if (unit == 0)
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }
        public static double getCentralAngle(double latitude1, double longitude1,
                                    double latitude2, double longitude2)
        {

            double lat1InRad = latitude1 * deg2radians;

            double lat2InRad = latitude2 * deg2radians;

            double lon1InRad = longitude1 * deg2radians;

            double lon2InRad = longitude2 * deg2radians;

            double a = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin((lat1InRad - lat2InRad) / 2), 2)
                    + Math.Cos(lat1InRad) * Math.Cos(lat2InRad) * Math.Pow(Math.Sin((lon1InRad - lon2InRad) / 2), 2)));

            // The result is an angle in radians, not a distance; (0,0) to (0,90) gives pi/2.
            return a;
        }

        private static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        public static double rad2deg(double rad)
        {
            return (rad * 180.0 / Math.PI);
        }


    }
}
