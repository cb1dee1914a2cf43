using System;
using System.IO;
using Android.App;
using GMap.NET;
using MapFinWeb;

namespace Tests
{
    /// <summary>
    /// Launches MainActivity through the stand-in host, as the host example does, with its own
    /// external storage, mailbox and tile server. The app's timers are stopped after the launch, so
    /// a test runs their tasks itself.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Storage = Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"));
        protected readonly TileServer Tiles = new TileServer();
        protected Host Host;
        protected ALTABEX App;

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("ANDROID_STORAGE", Storage);
            Environment.SetEnvironmentVariable("MAILBOX_DIR", Storage + ".mail");
            Environment.SetEnvironmentVariable("GMAP_TILE_SERVER", Tiles.Start(0));
        }

        protected ALTABEX Launch(bool stopTimers = true)
        {
            Host = Host.Launch<MainActivity>();
            App = (ALTABEX)Host.Root;
            if (stopTimers)
                StopTimers();
            return App;
        }

        protected void StopTimers()
        {
            App._TripTimer.Dispose();
            App._GeoTimer.Dispose();
            App.mapView._sTimer.Dispose();
        }

        /// <summary>A GPS fix; speed in km/h.</summary>
        protected void Fix(double latitude, double longitude, float kmh = 0)
        {
            Host.Gps(latitude, longitude, kmh / 3.6f);
        }

        protected string TripsDir { get { return Path.Combine(Storage, "TripEveryDay", "Trips"); } }

        public virtual void Dispose()
        {
            if (App != null)
                StopTimers();
            Tiles.Stop();
        }
    }
}
