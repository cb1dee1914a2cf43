// Stand-in for GMap.NET's map providers (GMap.NET.MapProviders): the 21 online tile sources the app
// names. Each MakeTileImageUrl points at the tile server stand-in named by the setting
// GMAP_TILE_SERVER (default http://127.0.0.1:8089): base + "/" + provider + "/" + zoom + "/" + x +
// "/" + y + ".png". GoogleMap also answers directions, computed by MapServices.RouteBuilder.
using System;
using System.Collections.Generic;
using System.Linq;
using MapServices;

namespace GMap.NET.MapProviders
{
    public class GMapProvider
    {
        internal GMapProvider(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public string MakeTileImageUrl(GPoint pos, int zoom, string language)
        {
            string url = TileServer.BaseUrlSetting + "/" + Name + "/" + zoom + "/" + pos.X + "/" + pos.Y + ".png";
            if (!string.IsNullOrEmpty(language))
                url += "?hl=" + Uri.EscapeDataString(language);
            return url;
        }
    }

    public class GoogleMapProvider : GMapProvider
    {
        internal GoogleMapProvider(string name) : base(name) { }

        /// <summary>
        /// ZERO_RESULTS when start and end are the same place, otherwise OK with the route; the
        /// avoid/walking/sensor/metric options don't change the street-grid route.
        /// </summary>
        public DirectionsStatusCode GetDirections(out GDirections direction, PointLatLng start, PointLatLng end,
            bool avoidHighways, bool avoidTolls, bool walkingMode, bool sensor, bool metric)
        {
            direction = null;
            // The same place gives ZERO_RESULTS with no request made, unlike GMap.NET's
            // GoogleMapProvider, which asks Google's directions service and returns the status it
            // answers.
            if (RouteBuilder.Same(start.Lat, start.Lng, end.Lat, end.Lng))
                return DirectionsStatusCode.ZERO_RESULTS;
            List<PointLatLng> route = new List<PointLatLng>();
            foreach (RouteStep step in RouteBuilder.Build(start.Lat, start.Lng, end.Lat, end.Lng))
                foreach (double[] p in route.Count == 0 ? step.Points : step.Points.Skip(1))
                    route.Add(new PointLatLng(p[0], p[1]));
            direction = new GDirections { StartLocation = start, EndLocation = end, Route = route };
            return DirectionsStatusCode.OK;
        }
    }

    public static class GMapProviders
    {
        public static readonly GMapProvider ArcGIS_Imagery_World_2D_Map = new GMapProvider("ArcGIS_Imagery_World_2D_Map");
        public static readonly GMapProvider ArcGIS_World_Street_Map = new GMapProvider("ArcGIS_World_Street_Map");
        public static readonly GMapProvider ArcGIS_World_Topo_Map = new GMapProvider("ArcGIS_World_Topo_Map");
        public static readonly GMapProvider BingHybridMap = new GMapProvider("BingHybridMap");
        public static readonly GMapProvider BingMap = new GMapProvider("BingMap");
        public static readonly GMapProvider BingSatelliteMap = new GMapProvider("BingSatelliteMap");
        public static readonly GoogleMapProvider GoogleMap = new GoogleMapProvider("GoogleMap");
        public static readonly GMapProvider GoogleSatelliteMap = new GMapProvider("GoogleSatelliteMap");
        public static readonly GMapProvider GoogleTerrainMap = new GMapProvider("GoogleTerrainMap");
        public static readonly GMapProvider OpenStreetMap = new GMapProvider("OpenStreetMap");
        public static readonly GMapProvider OpenStreetMapQuest = new GMapProvider("OpenStreetMapQuest");
        public static readonly GMapProvider OviHybridMap = new GMapProvider("OviHybridMap");
        public static readonly GMapProvider OviMap = new GMapProvider("OviMap");
        public static readonly GMapProvider OviSatelliteMap = new GMapProvider("OviSatelliteMap");
        public static readonly GMapProvider OviTerrainMap = new GMapProvider("OviTerrainMap");
        public static readonly GMapProvider WikiMapiaMap = new GMapProvider("WikiMapiaMap");
        public static readonly GMapProvider YahooHybridMap = new GMapProvider("YahooHybridMap");
        public static readonly GMapProvider YahooMap = new GMapProvider("YahooMap");
        public static readonly GMapProvider YahooSatelliteMap = new GMapProvider("YahooSatelliteMap");
        public static readonly GMapProvider YandexMap = new GMapProvider("YandexMap");
        public static readonly GMapProvider YandexSatelliteMap = new GMapProvider("YandexSatelliteMap");

        /// <summary>The names the tile server answers for.</summary>
        internal static readonly string[] Names =
        {
            ArcGIS_Imagery_World_2D_Map.Name, ArcGIS_World_Street_Map.Name, ArcGIS_World_Topo_Map.Name,
            BingHybridMap.Name, BingMap.Name, BingSatelliteMap.Name, GoogleMap.Name, GoogleSatelliteMap.Name,
            GoogleTerrainMap.Name, OpenStreetMap.Name, OpenStreetMapQuest.Name, OviHybridMap.Name, OviMap.Name,
            OviSatelliteMap.Name, OviTerrainMap.Name, WikiMapiaMap.Name, YahooHybridMap.Name, YahooMap.Name,
            YahooSatelliteMap.Name, YandexMap.Name, YandexSatelliteMap.Name
        };
    }
}
