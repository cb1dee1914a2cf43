using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Graphics;
using Android.OS;

namespace MapFinWeb
{
    /// <summary>
    /// Keeps the tiles of the last fetched region in memory. A tile comes from tilesDB or, when it
    /// is not there and OfflineMode is off, from webProvider. Downloaded tiles are stored in
    /// tilesDB. The database uses the usual "sqlitedb" layout: tiles(x, y, z, s, image), where z
    /// holds 17 minus the zoom and s is 0.
    /// </summary>
    public class TilesProvider : DownloadTaskFinishedCallback
    {
        public SQLiteDatabase tilesDB;
        public bool OfflineMode = false;
        public int mapProvider;
        public WebTilesProvider webProvider;
        /// <summary>
        /// Told with Obj -1 whenever a downloaded tile arrives, so its view redraws.
        /// </summary>
        public Handler newTileHandler;
        /// <summary>
        /// Guards the tile dictionary. MapView holds it while it draws the tiles.
        /// </summary>
        public Object tilesLock = new Object();
        /// <summary>
        /// Downloaded tiles stored in tilesDB.
        /// </summary>
        public long InsertedTiles = 0;

        protected Dictionary<String, Tile> tiles = new Dictionary<String, Tile>();
        /// <summary>
        /// Downloaded tiles with their zoom, waiting to join tiles under tilesLock.
        /// </summary>
        protected Queue<KeyValuePair<int, Tile>> arrived = new Queue<KeyValuePair<int, Tile>>();
        protected Rect region = new Rect(0, 0, -1, -1);
        protected int zoom = -1;
        private ALTABEX mMap = null;

        public TilesProvider(SQLiteDatabase db, int mapProvider, int threads)
        {
            this.tilesDB = db;
            this.mapProvider = mapProvider;
            this.webProvider = new WebTilesProvider(threads, this, mapProvider);
        }

        /// <summary>
        /// Makes this the provider that creates an offline map: its progress shows in the map
        /// panel.
        /// </summary>
        public void SetALTABEX(ALTABEX mMap)
        {
            this.mMap = mMap;
        }

        /// <summary>
        /// Keyed by "x:y". Read it only while holding tilesLock.
        /// </summary>
        public Dictionary<String, Tile> getTiles()
        {
            takeArrived();
            return tiles;
        }

        /// <summary>
        /// Moves the downloaded tiles still in the region into tiles. The caller holds tilesLock.
        /// </summary>
        private void takeArrived()
        {
            lock (arrived)
            {
                while (arrived.Count > 0)
                {
                    KeyValuePair<int, Tile> t = arrived.Dequeue();
                    if (inRegion(t.Value.x, t.Value.y, t.Key))
                    {
                        tiles[t.Value.x + ":" + t.Value.y] = t.Value;
                    }
                }
            }
        }

        /// <summary>
        /// The rect holds tile indices, both ends included. Tiles outside it or of another zoom are
        /// dropped; indices outside the world are skipped.
        /// </summary>
        public void fetchTiles(Rect rect, int zoomZ)
        {
            HashSet<String> have = new HashSet<String>();
            lock (tilesLock)
            {
                if (zoomZ != zoom)
                {
                    tiles.Clear();
                }
                takeArrived();
                zoom = zoomZ;
                region = new Rect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                List<String> keys = new List<String>(tiles.Keys);
                for (int i = 0; i < keys.Count; i++)
                {
                    if (!inRegion(tiles[keys[i]].x, tiles[keys[i]].y, zoomZ))
                    {
                        tiles.Remove(keys[i]);
                    }
                }
                have.UnionWith(tiles.Keys);
            }

            // Tiles found in the database are decoded outside tilesLock, so drawing is not held up.
            Dictionary<String, Tile> found = new Dictionary<String, Tile>();
            SQLiteDatabase db = tilesDB;
            if (db != null)
            {
                try
                {
                    lock (db)
                    {
                        ICursor c = db.RawQuery("SELECT x, y, image FROM tiles WHERE x >= ? AND x <= ? AND y >= ? AND y <= ? AND z = ? AND s = 0",
                            new String[] { rect.Left.ToString(), rect.Right.ToString(), rect.Top.ToString(), rect.Bottom.ToString(), (17 - zoomZ).ToString() });
                        if (c.MoveToFirst())
                        {
                            do
                            {
                                int x = c.GetInt(0);
                                int y = c.GetInt(1);
                                String key = x + ":" + y;
                                if (!have.Contains(key) && !found.ContainsKey(key))
                                {
                                    byte[] image = c.GetBlob(2);
                                    found[key] = new Tile(x, y, BitmapFactory.DecodeByteArray(image, 0, image.Length));
                                }
                            } while (c.MoveToNext());
                        }
                        c.Close();
                    }
                }
                catch
                {
                }
            }

            lock (tilesLock)
            {
                if (zoom == zoomZ)
                {
                    foreach (KeyValuePair<String, Tile> kv in found)
                    {
                        tiles[kv.Key] = kv.Value;
                    }
                }
            }

            if (OfflineMode)
            {
                return;
            }
            // Requests are made outside tilesLock, though a view drawing under it may zoom and so
            // call this; handleDownload therefore never waits for tilesLock.
            int mapSize = 1 << zoomZ;
            for (int x = Math.Max(rect.Left, 0); x <= Math.Min(rect.Right, mapSize - 1); x++)
            {
                for (int y = Math.Max(rect.Top, 0); y <= Math.Min(rect.Bottom, mapSize - 1); y++)
                {
                    String key = x + ":" + y;
                    if (!have.Contains(key) && !found.ContainsKey(key))
                    {
                        webProvider.downloadTile(x, y, zoomZ);
                    }
                }
            }
        }

        private bool inRegion(int x, int y, int z)
        {
            return z == zoom && x >= region.Left && x <= region.Right && y >= region.Top && y <= region.Bottom;
        }

        /// <summary>
        /// Runs on a download thread. A download requested before the last cancelDownloads (for
        /// example of the source used before Clear) is no longer pending and is dropped.
        /// </summary>
        public void handleDownload(TileDownloadTask task)
        {
            byte[] image = task.getFile();
            if (image == null || image.Length == 0 || !webProvider.pendingRequests.Contains(task.getUrl()))
            {
                return;
            }

            bool inserted = false;
            SQLiteDatabase db = tilesDB;
            if (db != null)
            {
                try
                {
                    ContentValues values = new ContentValues();
                    values.Put("x", task.getX());
                    values.Put("y", task.getY());
                    values.Put("z", 17 - task.getZ());
                    values.Put("s", 0);
                    values.Put("image", image);
                    lock (db)
                    {
                        // The other map view may have stored the same tile already.
                        ICursor c = db.RawQuery("SELECT x FROM tiles WHERE x = ? AND y = ? AND z = ? AND s = 0",
                            new String[] { task.getX().ToString(), task.getY().ToString(), (17 - task.getZ()).ToString() });
                        bool stored = c.MoveToFirst();
                        c.Close();
                        if (!stored)
                        {
                            inserted = db.Insert("tiles", null, values) != -1;
                        }
                    }
                }
                catch
                {
                }
            }

            if (inserted)
            {
                System.Threading.Interlocked.Increment(ref InsertedTiles);
            }
            // The tile is handed over without waiting for tilesLock: a view drawing under that lock
            // may be asking the web provider, whose lock this thread holds, for more tiles.
            lock (arrived)
            {
                arrived.Enqueue(new KeyValuePair<int, Tile>(task.getZ(), new Tile(task.getX(), task.getY(), BitmapFactory.DecodeByteArray(image, 0, image.Length))));
            }

            if (newTileHandler != null)
            {
                Android.OS.Message msg = new Android.OS.Message();
                msg.Obj = (Java.Lang.Object)(-1);
                newTileHandler.SendMessage(msg);
            }

            if (mMap != null && inserted)
            {
                // TotalTiles counts every tile twice, once for each of MapPanel's fetch passes.
                String progress = "Tiles Downloaded: " + InsertedTiles.ToString() + " of " + (mMap.TotalTiles / 2).ToString();
                mMap.act1.RunOnUiThread(() => mMap.mpanel.tIns.Text = progress);
            }
        }

        /// <summary>
        /// Forgets the pending downloads and the tiles in memory, so nothing of the previous source
        /// is shown or stored. Call it before tilesDB's file is replaced.
        /// </summary>
        public void Clear()
        {
            // Cancelling first waits for a tile being handed over, which is then cleared with the rest.
            webProvider.cancelDownloads();
            lock (tilesLock)
            {
                tiles.Clear();
                lock (arrived)
                {
                    arrived.Clear();
                }
            }
        }
    }
}
