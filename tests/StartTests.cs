/*
 * Checks start-up through the test host: both map views and the seven toolbar and slider views are
 * shown, the six panels start invisible, orientation and a GPS fix reach both maps, ttsactive and
 * both timers are set, and the world map database is in storage. A second test checks that
 * StopTimers halts the map view's timer.
 */
using System.IO;
using System.Linq;
using Android.Views;
using MapFinWeb;
using Xunit;

namespace Tests
{
    // J1: the screen comes up with both maps, the toolbar, the zoom slider and the hidden panels.
    public class StartTests : AppTest
    {
        [Fact]
        public void LaunchShowsMapsToolbarAndHiddenPanels()
        {
            Launch(stopTimers: false);

            var shown = Host.Shown().Select(v => v.View).ToList();
            Assert.Contains(App.mapView, shown);
            Assert.Contains(App.mapViewD, shown);
            foreach (View icon in new View[] { App.gp, App.mp, App.rv, App.wp, App.bv, App.sp, App.zSlide })
                Assert.Contains(icon, shown);
            foreach (View panel in new View[] { App.mpanel, App.bpanel, App.wpanel, App.wcoll, App.tcoll, App.spanel })
                Assert.Equal(ViewStates.Invisible, panel.Visibility);

            Host.Orientation(90);
            Assert.Equal(90, App.mapView.Heading);
            Assert.Equal(90, App.mapViewD.Heading);
            Fix(23.02, 72.37);
            Assert.Equal(23.02, App.mapView.gpsLocation.Latitude, 6);
            Assert.Equal(23.02, App.mapViewD.gpsLocation.Latitude, 6);
            Assert.True(App.ttsactive);
            Assert.NotNull(App._TripTimer);
            Assert.NotNull(App._GeoTimer);
            Assert.True(File.Exists(Path.Combine(Storage, "TripEveryDay", "Maps", "world.sqlitedb")));
        }

        // StopTimers stops the running timers: the map's timer no longer marks a redraw.
        [Fact]
        public void StopTimersStopsTheRunningTimers()
        {
            Launch(stopTimers: false);
            App.StopTimers();
            Host.Wait(50);
            // StopTimers may return while a tick is still running, and that tick could set
            // RedrawDue after it is cleared below, so the loop waits until the task is idle.
            while (App.mapView.MysTimerTask.Running)
                Host.Wait(10);
            App.RedrawDue = false;
            Host.Wait(1500);
            Assert.False(App.RedrawDue);
        }
    }
}
