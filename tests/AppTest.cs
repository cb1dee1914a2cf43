using System;
using System.IO;
using System.Threading;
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

        /// <summary>Stops the timers and lets a tick that fired before finish, so it can't count a later fix.</summary>
        protected void StopTimers()
        {
            foreach (Timer timer in new[] { App._TripTimer, App._GeoTimer, App.mapView._sTimer })
            {
                var stopped = new ManualResetEvent(false);
                if (timer.Dispose(stopped))
                    stopped.WaitOne();
            }
            Host.Wait(50);
            while (App.MyTripTimerTask.Running || App.MyGeoTimerTask.Running || App.mapView.MysTimerTask.Running)
                Host.Wait(10);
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
            foreach (string dir in new[] { Storage, Storage + ".appdata", Storage + ".mail" })
                try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
