/*
 * Base class for map layers. draw calls the subclass's drawOverlay only while visible is true, so
 * setVisible(false) hides a layer without removing it. Subclasses must handle clicks and long
 * presses; the zoom and location notifications here do nothing.
 */
using Android.Graphics;

namespace MapFinWeb
{
    public abstract class MapOverlay 
    {
        /// <summary>
        /// Null when the object is built through the parameterless constructor.
        /// </summary>
        protected TilesManager tilesManager;
        protected bool visible = true;

        public MapOverlay()
        {
        }
        public MapOverlay(TilesManager tilesManager) 
        {
            this.tilesManager = tilesManager;
        }
        public void draw(Canvas canvas, int x, int y)
        {
            if (visible)
            {
                drawOverlay(canvas, x, y);
            }
        }

        protected abstract void drawOverlay(Canvas canvas, int x, int y);

        public void onMapZoomChanged(int zoom) 
        {
        }
        public abstract void onClick(double longitude, double latitude);
        public abstract bool onLongPress(double longitude, double latitude) ;
        public void onLocationChange(double longitude, double latitude, double altitude, float accuracy) 
        {
        }
        public bool isVisible()
        {
            return visible;
        }

        public void setVisible(bool visible)
        {
            this.visible = visible;
        }
    }
}
