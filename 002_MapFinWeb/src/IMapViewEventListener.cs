/*
 * Listener contract for map long-press and scroll events, each passing lon, lat, relX and relY and
 * returning a bool.
 */
using Android.Views;
using Android.Widget;
using Android.OS;

namespace MapFinWeb {
	public interface IMapViewEventListener {
		bool OnLongPress(double lon, double lat,float relX, float relY);
		bool OnScroll (double lon, double lat, float relX, float relY);
	}
}
