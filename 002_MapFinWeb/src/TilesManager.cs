/*
 * Holds the map's centre, zoom and view size, and derives from them the rectangle of tile indices
 * to draw. It also converts between longitude/latitude, 0..1 Web Mercator ratios, tile indices and
 * world pixels. updateVisibleRegion alone stores the centre and rebuilds visibleRegion;
 * setLocation, setZoom, setViewDimensions and setLocationByRatio all go through it. setZoom also
 * pushes the new level to mMap's slider and to the tracks overlay of both views.
 */
using System;
using Android.Graphics;

namespace MapFinWeb
{    
    public class TilesManager
    {
        /// <summary>
        /// Equatorial radius in metres, used only for ground resolution.
        /// </summary>
        public double EarthRadius = 6378137;
        public double MaxMinLatitude;   
        public double MaxMinLongitude;

        /// <summary>
        /// ±85.05112878 is the latitude where the square Web Mercator map ends; lonLatToPixelXY and
        /// calcGroundResolution clamp to it.
        /// </summary>
        public double MinLatitude = -85.05112878; 
        public double MaxLatitude = 85.05112878;
        public double MinLongitude = -180;
        public double MaxLongitude = 180;
        int maxZoom = 19;
        int tileSize = 256; 

        /// <summary>
        /// These starting values are replaced by the constructor's setDimensions call.
        /// </summary>
        int tileCountX = 3;
        int tileCountY = 5;
        PointD location = new PointD(0, 0); 
        public int viewWidth;
        public int viewHeight;
        Rect visibleRegion;
        public int zoom;
        public ALTABEX mMap ;

        public TilesManager(int tileSizeZ, int viewWidth, int viewHeight, ALTABEX mMap)
        {
            this.mMap = mMap;
            MaxMinLatitude = MaxLatitude - MinLatitude;
            MaxMinLongitude = MaxLongitude - MinLongitude;
            tileSize = tileSizeZ;
            // zoom is still 0 and location is (0,0) here, so the first region is centred on zero
            // at zoom 0.
            setDimensions(viewWidth, viewHeight);
            // update the tiles to load and the position of the main tile
            updateVisibleRegion(location.x, location.y, zoom);
        }

        // sets the view size and calculates the visible tile region
        public void setDimensions(int width, int height)
        {
            viewWidth = width;
            viewHeight = height;
            // Counts whole tiles only: a 480x800 view with 256-pixel tiles gives 1 by 3.
            tileCountX =(int) ((float)viewWidth / tileSize);
            tileCountY =(int) ((float)viewHeight / tileSize);
        }

        // Converts a point from latitude/longitude WGS-84 coordinates (in degrees)
        // into a 0..1 ratio of the map size.
        public PointD calcRatio(double longitude, double latitude)
        {
            
            // Longitude 0, latitude 0 gives (0.5, 0.5). Latitude is not clamped here, so values
            // past the Mercator limit give y outside 0..1.
            double x = (longitude + 180.0) / 360.0;
            double sinLatitude = Math.Sin(latitude * Math.PI / 180.0);
            double y = 0.5 - System.Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * System.Math.PI);
            return new PointD(x, y);
        }

        public int ZmapSize()
        {
            return (int)Math.Pow(2, zoom);
        }
        //from long&lat to tile number

        private Point calcTileIndices(double longitude, double latitude)
        {
            PointD ratio = calcRatio(longitude, latitude);
            int mapSize = ZmapSize();
            // The cast truncates: at zoom 2 (mapSize 4), ratio (0.5, 0.5) gives tile (2,2).
            return new Point((int)(ratio.x * mapSize), (int)(ratio.y * mapSize));
        }
         public Point calcTileIndices(double longitude, double latitude, int zom)
        {
            PointD ratio = calcRatio(longitude, latitude);
            int mapSize = (int)Math.Pow(2, zom);
            return new Point((int)(ratio.x * mapSize), (int)(ratio.y * mapSize));
        }

        // Calculates the tile region borders around a center tile region.
        private void updateVisibleRegion(double longitude, double latitude, int zoomZ)
        {
            location.x = longitude;
            location.y = latitude;
            zoom = zoomZ;
            Point tileCenter = calcTileIndices(location.x, location.y);
            // Halves the count, rounding up: 3 tiles gives 2 and 5 gives 3. Around centre tile
            // (2,2) the region is then left 0, top -1, right 4, bottom 5, so its edges can fall
            // outside 0..mapSize-1.
            int horzRad = (int)((tileCountX + 1) / 2.0f);
            int vertRad = (int)((tileCountY + 1) / 2.0f);
            visibleRegion = new Rect(tileCenter.X - horzRad,
                                     tileCenter.Y - vertRad,
                                     tileCenter.X + horzRad,
                                     tileCenter.Y + vertRad);
        }
        public void updateDownloadRegion(double longitude1, double latitude1,
             double longitude2, double latitude2, int zoomZ)
         {
            // Sets zoom but keeps location. The rectangle runs from the first point's tile to the
            // second's, so the first point is the top-left corner.
            zoom = zoomZ;
            Point tileCenter1 = calcTileIndices(longitude1, latitude1);
            Point tileCenter2 = calcTileIndices(longitude2, latitude2);
            visibleRegion = new Rect(tileCenter1.X , tileCenter1.Y,
                                     tileCenter2.X,tileCenter2.Y);
        }
        protected double clamp(double x, double min, double max)
        {
            return Math.Min(Math.Max(x, min), max);
        }

        // Gets the ground resolution (in meters per pixel).
        public double calcGroundResolution(double latitude)
        {
            latitude = clamp(latitude, MinLatitude, MaxLatitude);
            // Equator length divided by the map width in pixels. At zoom 0 with 256-pixel tiles
            // this is about 156543 metres per pixel, halving with each zoom step.
            return (Math.Cos(latitude * Math.PI / 180.0) * 2.0 * Math.PI * EarthRadius)
                    / (tileSize * ZmapSize());
        }

        // Converts a point from latitude/longitude WGS-84 coordinates (in degrees)
        // into pixel coordinates in a map of a given zoom.
        public Point lonLatToPixelXY(double longitude, double latitude)
        {
            longitude = clamp(longitude, MinLongitude, MaxLongitude);
            latitude = clamp(latitude, MinLatitude, MaxLatitude);
            PointD ratio = calcRatio(longitude, latitude);
            double x = ratio.x;
            double y = ratio.y;
            long mapSize = ZmapSize() * tileSize;
            // Adding 0.5 rounds to the nearest pixel before the cast. At zoom 1 with 256-pixel
            // tiles (mapSize 512), longitude 0 maps to 256.
            int pixelX = (int)clamp(x * mapSize + 0.5, 0, mapSize - 1);
            int pixelY = (int)clamp(y * mapSize + 0.5, 0, mapSize - 1);
            return new Point(pixelX, pixelY);
        }
        public PointD pixelXYToLonLat( int pixelX, int pixelY)
        {
            double mapSize = ZmapSize() * tileSize;
            double x = (clamp(pixelX, 0, mapSize - 1) / mapSize) - 0.5;
            double y = 0.5 - (clamp(pixelY, 0, mapSize - 1) / mapSize);
            // Inverse of calcRatio. The centre pixel gives y 0, Exp(0) is 1 and atan(1) is π/4, so
            // latitude = 90 - 90 = 0.
            double latitude = 90 - 360 * Math.Atan(System.Math.Exp(-y * 2 * Math.PI)) / Math.PI;
            double longitude = 360 * x;
            return new PointD(longitude, latitude);
        }
        public void setZoom(int zoom)
        {
            // Levels outside 0..maxZoom are ignored, so zoomIn at maxZoom returns the unchanged
            // level.
            if (zoom > maxZoom || zoom < 0) return;
            zoom = (int)clamp(zoom, 0, maxZoom);
            // The slider is updated only when this manager is not the one owned by mMap.mapViewD.
            if (!Equals(mMap.mapViewD.tileManager))
            {
                mMap.zSlide.SetLev(zoom);
            }
            // Overlay index 1 of both views must be a TracksOverlay, or the casts below throw.
            updateVisibleRegion(location.x, location.y, zoom);
            ((TracksOverlay)mMap.mapView.overlays[1]).onMapZoomChanged(zoom);
            ((TracksOverlay)mMap.mapViewD.overlays[1]).onMapZoomChanged(zoom);
        }

        // Sets the center of the visible region to the specified location,
        // and updates the visible region borders.
        public void setLocation(double longitude, double latitude)
        {
            updateVisibleRegion(longitude, latitude, zoom);
        }

        public double clampLatitude(double latitude)
        {
            return clamp(latitude, MinLatitude, MaxLatitude);
        }
        public double clampLongitude(double longitude)
        {
            return clamp(longitude, MinLongitude, MaxLongitude);
        }
        // Converts XY point from Pixels coordinates (of the world-bitmap)
        // into latitude/longitude WGS-84 coordinates (in degrees).
        public PointD pixelXYToLatLong(int pixelX, int pixelY)
        {
            double mapSize = ZmapSize() * tileSize;
            double x = (clamp(pixelX, 0, mapSize - 1) / mapSize) - 0.5;
            double y = 0.5 - (clamp(pixelY, 0, mapSize - 1) / mapSize);
            double latitude = 90 - 360 * Math.Atan(System.Math.Exp(-y * 2 * Math.PI)) / Math.PI;
            double longitude = 360 * x;
            return new PointD(longitude, latitude);
        }

        public void setLocationByRatio(double x, double y)
        {
            double longitude = x * MaxMinLongitude + MinLongitude;
            // The same inverse Mercator as pixelXYToLatLong, but y is taken as a 0..1 ratio; x 0.5
            // gives longitude 0.
            double latitude = 90 - 360 * Math.Atan(System.Math.Exp(-(0.5 - y) * 2 * Math.PI)) / Math.PI;
            updateVisibleRegion(longitude, latitude, zoom);
        }
        public void setViewDimensions(int width, int height)
        {
            viewWidth = width;
            viewHeight = height;
            // One more tile each way than setDimensions: 480x800 with 256-pixel tiles gives 2 by
            // 4. The region is rebuilt at once.
            tileCountX = (int)((float)width / tileSize)+1;
            tileCountY = (int)((float)height / tileSize)+1;
            updateVisibleRegion(location.x, location.y, zoom); 
        }

        public Rect getVisibleRegion()
        {
            return visibleRegion;
        }
    
        public int getZoom() 
        {
            return zoom;
        }

        public int zoomIn()
        {
            setZoom(zoom + 1);
            return zoom;
        }
        public int zoomOut()
        {
           setZoom(zoom - 1);
            return zoom;
        }
        public int getTileSize()
        {
            return tileSize;
        }
        public int getMaxZoom()
        {
            return maxZoom;
        }
        public void setMaxZoom(int maxZoomZ)
        {
            maxZoom = maxZoomZ;
        }
    }
}
