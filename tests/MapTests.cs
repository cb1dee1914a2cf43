using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using MapFinWeb;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Tests
{
    /// <summary>Map parts: the launched app's screen places, the map databases and the tile requests it makes.</summary>
    public abstract class MapAppTest : AppTest
    {
        protected const float MapIconX = 956, D3IconX = 1256, IconY = 24, SliderX = 1262, SliderTop = 250;
        protected const float SourceX = 1020, KindY = 151, SourceY = 191, CreateX = 890, DeleteX = 1151, ButtonY = 308, DoneX = 1070, DoneY = 345;
        protected string MapsDir { get { return System.IO.Path.Combine(Storage, "TripEveryDay", "Maps"); } }
        protected string WorldDb { get { return System.IO.Path.Combine(MapsDir, "world.sqlitedb"); } }

        /// <summary>Paths of the tile requests, seen by a relay in front of the test's tile server.</summary>
        protected readonly ConcurrentQueue<string> Requested = new ConcurrentQueue<string>();
        /// <summary>Tile answers wait while this is reset.</summary>
        protected readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);
        readonly HttpListener relay = new HttpListener();
        static readonly HttpClient Http = new HttpClient();

        protected MapAppTest()
        {
            string target = Tiles.BaseUrl;
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            relay.Prefixes.Add(url + "/");
            relay.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    try { c = relay.GetContext(); } catch { return; }
                    Forward(c, target);
                }
            }) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("GMAP_TILE_SERVER", url);
        }

        async void Forward(HttpListenerContext c, string target)
        {
            Requested.Enqueue(c.Request.Url.AbsolutePath);
            try
            {
                await Task.Run(() => Gate.Wait());
                HttpResponseMessage r = await Http.GetAsync(target + c.Request.Url.PathAndQuery);
                byte[] body = await r.Content.ReadAsByteArrayAsync();
                c.Response.StatusCode = (int)r.StatusCode;
                await c.Response.OutputStream.WriteAsync(body, 0, body.Length);
            }
            catch { try { c.Response.StatusCode = 502; } catch { } }
            try { c.Response.Close(); } catch { }
        }

        public override void Dispose()
        {
            base.Dispose();
            relay.Close();
        }

        /// <summary>Tiles stored in the database, of the z field and tile x, y where given.</summary>
        protected static long Rows(string db, int? z = null, int? x = null, int? y = null)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + db + ";Pooling=False"))
            {
                c.Open();
                SqliteCommand q = c.CreateCommand();
                q.CommandText = "SELECT COUNT(*) FROM tiles WHERE ($z IS NULL OR z = $z) AND ($x IS NULL OR x = $x) AND ($y IS NULL OR y = $y)";
                q.Parameters.AddWithValue("$z", (object)z ?? DBNull.Value);
                q.Parameters.AddWithValue("$x", (object)x ?? DBNull.Value);
                q.Parameters.AddWithValue("$y", (object)y ?? DBNull.Value);
                return (long)q.ExecuteScalar();
            }
        }

        protected static void MakeMapDb(string path, byte[] tile = null)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            using (SqliteConnection c = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                c.Open();
                SqliteCommand q = c.CreateCommand();
                q.CommandText = "CREATE TABLE tiles (x int, y int, z int, s int, image blob, PRIMARY KEY (x, y, z, s))";
                q.ExecuteNonQuery();
                if (tile == null)
                    return;
                q.CommandText = "INSERT INTO tiles VALUES (0, 0, 17, 0, $i)";
                q.Parameters.AddWithValue("$i", tile);
                q.ExecuteNonQuery();
            }
        }

        protected byte[] TileFromServer()
        {
            return Http.GetByteArrayAsync(Tiles.BaseUrl + "/OpenStreetMap/0/0/0.png").Result;
        }

        protected void Until(Func<bool> done, int ms = 8000)
        {
            for (int waited = 0; !done() && waited < ms; waited += 50)
                Host.Wait(50);
            Assert.True(done(), "timed out");
        }

        /// <summary>Taps the zoom slider at the height that stands for the level (0..19).</summary>
        protected void SliderTo(int level)
        {
            Host.Tap(SliderX, SliderTop + 50 + 10 * (20 - level) - 5);
        }

        /// <summary>World pixel of a lon/lat at a zoom (Web Mercator, 256 px tiles).</summary>
        internal static double[] WorldPx(double lon, double lat, int zoom)
        {
            double size = 256.0 * (1 << zoom), s = Math.Sin(lat * Math.PI / 180);
            return new[] { (lon + 180) / 360 * size, (0.5 - Math.Log((1 + s) / (1 - s)) / (4 * Math.PI)) * size };
        }

        /// <summary>Whether the last frame drew a 256 px tile at tile x,y of the flat map's zoom, where the seek location is the view's centre.</summary>
        protected bool TileDrawn(int x, int y)
        {
            MapView v = App.mapView;
            double[] c = WorldPx(v.seekLocation.x, v.seekLocation.y, v.getZoom());
            double left = x * 256 - (c[0] - v.viewWidth / 2.0), top = y * 256 - (c[1] - v.viewHeight / 2.0);
            return Host.LastFrame.Calls.Any(k => k.Name == "DrawBitmap" && Math.Abs(k.Values[0] - left) <= 1.5 && Math.Abs(k.Values[1] - top) <= 1.5
                                                 && k.Values[2] - k.Values[0] == 256);
        }
    }

    public class MapBrowseTests : MapAppTest
    {
        // J2: slider, drag and pinch; tiles fetched from the source, cached in world.sqlitedb, drawn in place.
        [Fact]
        public void DragSliderAndPinchMoveTheMapAndItsTilesAreFetchedCachedAndDrawn()
        {
            Launch();
            SliderTo(10);
            Assert.Equal(10, App.mapView.getZoom());
            Assert.Contains("Zoom Level: 11", Host.Recorded("toast"));

            Host.Drag(900, 600, 300, 600);
            double px = 360.0 / (256 << 10);
            Assert.Equal(600 * px, App.mapView.seekLocation.x, 2 * px);
            Assert.Equal(0, App.mapView.seekLocation.y, 2 * px);
            Rect r = App.mapView.tileManager.getVisibleRegion();
            Assert.Equal((514, 512), ((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2));
            var cells = Enumerable.Range(r.Left, 7).SelectMany(x => Enumerable.Range(r.Top, 5).Select(y => (x, y))).ToList();
            Until(() => cells.All(c => TileDrawn(c.x, c.y) && Rows(WorldDb, 7, c.x, c.y) == 1));
            Assert.Contains("/ArcGIS_Imagery_World_2D_Map/10/517/514.png", Requested);

            Host.Pinch(400, 500, 100, 250);
            Assert.Equal(12, App.mapView.getZoom());
            Until(() => Rows(WorldDb, 5) >= 35);
        }
    }

    public class MapSourceTests : MapAppTest
    {
        // J3: an online source from the list is loaded; its tiles are requested, cached and drawn.
        [Fact]
        public void ChoosingAnOnlineSourceFetchesItsTiles()
        {
            Launch();
            Until(() => Rows(WorldDb) == 1);
            Host.Tap(MapIconX, IconY);
            Assert.Equal(Android.Views.ViewStates.Visible, App.mpanel.Visibility);

            Assert.True(Host.Choose(SourceX, SourceY, "Open Street Map"));
            Assert.Equal(9, App.mapProvider);
            Assert.Equal("Online Map: Open Street Map Loaded", App.mpanel.tIns.Text);
            Until(() => Requested.Contains("/OpenStreetMap/0/0/0.png") && Rows(WorldDb) == 1 && TileDrawn(0, 0));
        }

        // J3: the online source used before an offline map is loaded again: web tiles cached in world.sqlitedb.
        [Fact]
        public void GoingBackOnlineAfterAnOfflineMapFetchesTheOnlineTilesAgain()
        {
            MakeMapDb(System.IO.Path.Combine(MapsDir, "Alps.sqlitedb"));
            Launch();
            Until(() => Rows(WorldDb) == 1);
            Host.Tap(MapIconX, IconY);
            Assert.True(Host.Choose(SourceX, KindY, "Offline"));
            Assert.True(Host.Choose(SourceX, SourceY, "Alps"));
            Requested.Clear();
            Assert.True(Host.Choose(SourceX, KindY, "Online"));
            Host.Choose(SourceX, SourceY, "ArcGIS Imagery World 2D Map");

            Assert.Equal("Online Map: ArcGIS Imagery World 2D Map Loaded", App.mpanel.tIns.Text);
            Assert.False(App.mapView.tileProvider.OfflineMode);
            Until(() => Requested.Contains("/ArcGIS_Imagery_World_2D_Map/0/0/0.png") && Rows(WorldDb) == 1);
        }

        // J3: a source chosen while the last one's tiles arrive: those are neither stored nor drawn as the new source's.
        [Fact]
        public void SwitchingSourcesWhileTilesArriveKeepsOnlyTheNewSourcesTiles()
        {
            Launch();
            SliderTo(10);
            Host.Tap(MapIconX, IconY);
            Gate.Reset();
            Assert.True(Host.Choose(SourceX, SourceY, "Bing Map"));
            Android.Database.Sqlite.SQLiteDatabase bing = App.tilesDB;
            Thread yandex = new Thread(() => Host.Choose(SourceX, SourceY, "Yandex Map"));
            // Bing tiles that have arrived wait to be stored while Yandex is chosen.
            lock (bing)
            {
                Gate.Set();
                Thread.Sleep(300);
                yandex.Start();
                Thread.Sleep(300);
            }
            yandex.Join();

            Rect r = App.mapView.tileManager.getVisibleRegion();
            var cells = Enumerable.Range(r.Left, r.Right - r.Left + 1).SelectMany(x => Enumerable.Range(r.Top, r.Bottom - r.Top + 1).Select(y => (x, y))).ToList();
            Until(() => cells.All(c => Requested.Contains($"/YandexMap/10/{c.x}/{c.y}.png")) && Rows(WorldDb, 7) == cells.Count);
        }

        // J3 (and J2's offline read): an offline map's tiles are drawn with no web source.
        [Fact]
        public void ChoosingAnOfflineMapReadsItsTilesOnly()
        {
            MakeMapDb(System.IO.Path.Combine(MapsDir, "Alps.sqlitedb"), TileFromServer());
            Tiles.Stop();
            Launch();
            Host.Tap(MapIconX, IconY);

            Assert.True(Host.Choose(SourceX, KindY, "Offline"));
            Assert.True(Host.Choose(SourceX, SourceY, "Alps"));
            Assert.Equal("Offline Map: Alps Loaded", App.mpanel.tIns.Text);
            Assert.Equal(0, App.mapType);
            Assert.True(App.mapView.tileProvider.OfflineMode);
            Host.Frame();
            Assert.True(TileDrawn(0, 0));
            Assert.Equal(0, Rows(WorldDb));
        }
    }

    public class MapCreateOfflineTests : MapAppTest
    {
        void PickRegion()
        {
            SliderTo(10);
            Host.Tap(MapIconX, IconY);
            Host.Tap(CreateX, ButtonY);
            Assert.Equal("LongPress on map to select Top-Left corner.", App.mpanel.tIns.Text);
            Host.LongPress(300, 300);
            Host.LongPress(600, 500);
            Assert.Equal("Press 'Done' to Download Map.", App.mpanel.tIns.Text);
        }

        // J4 free: the Pro message, no map file.
        [Fact]
        public void FreeVersionAnswersWithTheProMessageAndWritesNothing()
        {
            Launch();
            PickRegion();
            Host.Tap(DoneX, DoneY);
            Assert.Contains("Offline Maps Creation is possible in Pro version Only!", Host.Recorded("toast"));
            Assert.Equal(new[] { "world.sqlitedb" }, Directory.GetFiles(MapsDir, "*.sqlitedb").Select(System.IO.Path.GetFileName));
            Assert.False(App.twoCActive);
        }

        // J4 Pro and the region's tile count: the count shown, the tiles stored and the progress agree.
        [Fact]
        public void ProVersionDownloadsTheRegionsTilesForTheChosenZooms()
        {
            Launch();
            App.ProVersion = true;
            PickRegion();
            Assert.True(Host.Choose(932, 261, "Min. Zoom 10"));
            Assert.True(Host.Choose(1105, 261, "Max. Zoom 11"));
            Host.Tap(DoneX, DoneY);

            // The corners' tiles from the screen points: the view's centre is lon/lat 0,0 (world pixel 2^17) at zoom 10.
            long[] perZoom = new[] { 10, 11 }.Select(z =>
            {
                double f = Math.Pow(2, z - 10), c = 128 << 10;
                int l = (int)((c - 340) * f / 256), t = (int)((c - 170) * f / 256), r = (int)((c - 40) * f / 256), b = (int)((c + 30) * f / 256);
                return (long)(r - l + 1) * (b - t + 1);
            }).ToArray();
            long expected = perZoom.Sum();
            Assert.Equal(2 * expected, App.TotalTiles);
            string map = System.IO.Path.Combine(MapsDir, "Offline_Map_1.sqlitedb");
            Until(() => File.Exists(map) && Rows(map) == expected && App.mpanel.tIns.Text == $"Tiles Downloaded: {expected} of {expected}");
            Assert.Equal(perZoom[0], Rows(map, 7));
            Assert.Equal(perZoom[1], Rows(map, 6));
        }
    }

    public class MapDeleteTests : MapAppTest
    {
        // J5: the chosen offline map file is deleted and leaves the list.
        [Fact]
        public void DeleteRemovesTheChosenOfflineMap()
        {
            string map = System.IO.Path.Combine(MapsDir, "Old_Trip.sqlitedb");
            MakeMapDb(map);
            Launch();
            Host.Tap(MapIconX, IconY);
            Assert.True(Host.Choose(SourceX, KindY, "Offline"));
            Assert.True(Host.Choose(SourceX, SourceY, "Old_Trip"));

            Host.Tap(DeleteX, ButtonY);
            Assert.False(File.Exists(map));
            Assert.Contains("Offline Map: Old_Trip Deleted", Host.Recorded("toast"));
            Assert.False(Host.Choose(SourceX, SourceY, "Old_Trip"));
        }

        // J5 rule: Delete on an online source is refused, even with a map file of its name.
        [Fact]
        public void AnOnlineSourceCannotBeDeleted()
        {
            string sameName = System.IO.Path.Combine(MapsDir, "ArcGIS Imagery World 2D Map.sqlitedb");
            MakeMapDb(sameName);
            Launch();
            Host.Tap(MapIconX, IconY);

            Host.Tap(DeleteX, ButtonY);
            Assert.Contains("Only Offline Map can be Deleted", Host.Recorded("toast"));
            Assert.True(File.Exists(sameName));
            Assert.True(File.Exists(WorldDb));
        }
    }

    public class Map3DTests : MapAppTest
    {
        int Drawn3D()
        {
            MapView d = App.mapViewD;
            var calls = Host.Frame().Calls;
            Func<Android.Views.View, int> clip = v => calls.FindIndex(k => k.Name == "ClipRect" && k.Values[0] == v.Left && k.Values[1] == v.Top && k.Values[2] == v.Left + v.Width);
            int from = clip(d), to = clip(App.zSlide);
            Assert.True(from >= 0 && to > from);
            return calls.Skip(from).Take(to - from).Count(k => k.Name == "DrawBitmap");
        }

        // J6: the 3D icon hides and shows the tilted map; the flat map stays.
        [Fact]
        public void TheIconTogglesTheTiltedMap()
        {
            Launch();
            Assert.True(Drawn3D() > 0);

            Host.Tap(D3IconX, IconY);
            Assert.False(App.mapViewD.ShowMap);
            Assert.Equal(0, Drawn3D());
            Assert.True(App.mapView.ShowMap);

            Host.Tap(D3IconX, IconY);
            Assert.True(App.mapViewD.ShowMap);
            Assert.True(Drawn3D() > 0);
        }
    }

    public class MapZoomRules : MapAppTest
    {
        // J2 rule: taps above/below the slider track step one level; zooms past 0..19 are ignored.
        [Theory]
        [InlineData(5, 20, 6)]
        [InlineData(19, 20, 19)]
        [InlineData(5, 290, 4)]
        [InlineData(0, 290, 0)]
        public void SliderEndsStepOneLevelWithinTheLimits(int from, int y, int expected)
        {
            Launch();
            SliderTo(from);
            Assert.Equal(from, App.mapView.getZoom());
            Host.Tap(SliderX, SliderTop + y);
            Assert.Equal(expected, App.mapView.getZoom());
        }

        // J2 rule: a pinch's scale is kept at 0.1 or more, and each level halves it, so it zooms out at most four levels.
        [Fact]
        public void APinchInZoomsOutAtMostFourLevels()
        {
            Launch();
            SliderTo(12);
            Host.Pinch(640, 500, 400, 20);
            Assert.Equal(8, App.mapView.getZoom());
        }
    }

    public class MapTilesManagerRules
    {
        static TilesManager At(int zoom, int w = 1280, int h = 940)
        {
            TilesManager m = new TilesManager(256, w, h, null);
            m.zoom = zoom;
            return m;
        }

        // TilesManager: lon/lat -> world pixel and tile, and back, within a pixel.
        [Theory]
        [InlineData(72.37, 23.02, 10)]
        public void LonLatToPixelAndBackRoundTripsWithinAPixel(double lon, double lat, int zoom)
        {
            TilesManager m = At(zoom);
            Point p = m.lonLatToPixelXY(lon, lat);
            double[] w = MapAppTest.WorldPx(lon, lat, zoom);
            Assert.InRange(p.X, w[0] - 1, w[0] + 1);
            Assert.InRange(p.Y, w[1] - 1, w[1] + 1);
            Point t = m.calcTileIndices(lon, lat, zoom);
            Assert.Equal(((int)(w[0] / 256), (int)(w[1] / 256)), (t.X, t.Y));

            double degPerPx = 360.0 / (256 << zoom);
            foreach (PointD back in new[] { m.pixelXYToLonLat(p.X, p.Y), m.pixelXYToLatLong(p.X, p.Y) })
            {
                Assert.Equal(lon, back.x, degPerPx);
                Assert.Equal(lat, back.y, degPerPx);
            }
        }

        // TilesManager: a location given as its ratio of the map size is the same location.
        [Fact]
        public void ALocationByRatioIsTheLocationOfThatRatio()
        {
            TilesManager m = At(10);
            PointD r = m.calcRatio(72.37, 23.02);
            m.setLocationByRatio(r.x, r.y);
            Rect a = m.getVisibleRegion();
            m.setLocation(72.37, 23.02);
            Rect b = m.getVisibleRegion();
            Assert.Equal((b.Left, b.Top, b.Right, b.Bottom), (a.Left, a.Top, a.Right, a.Bottom));
        }

        // TilesManager: points beyond the world clamp to its edge pixels.
        [Theory]
        [InlineData(200, 89, 1, 0)]
        public void PointsOutsideTheWorldClampToItsEdgePixels(double lon, double lat, int right, int bottom)
        {
            TilesManager m = At(4);
            int last = (256 << 4) - 1;
            Point p = m.lonLatToPixelXY(lon, lat);
            Assert.Equal((right * last, bottom * last), (p.X, p.Y));
        }

        // TilesManager: the visible region is centred on the centre tile and covers the whole view.
        [Theory]
        [InlineData(0.0, 0.0, 10)]
        public void TheVisibleRegionCoversEveryTileTheViewShows(double lon, double lat, int zoom)
        {
            TilesManager m = At(zoom);
            m.setLocation(lon, lat);
            Rect r = m.getVisibleRegion();
            double[] c = MapAppTest.WorldPx(lon, lat, zoom);
            Assert.Equal(((int)(c[0] / 256), (int)(c[1] / 256)), ((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2));
            Assert.True(r.Left <= (int)Math.Floor((c[0] - 640) / 256) && r.Right >= (int)Math.Floor((c[0] + 640) / 256));
            Assert.True(r.Top <= (int)Math.Floor((c[1] - 470) / 256) && r.Bottom >= (int)Math.Floor((c[1] + 470) / 256));
        }
    }
}
