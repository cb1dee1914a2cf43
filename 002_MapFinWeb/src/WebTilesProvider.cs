/*
 * Turns tile requests into background downloads. downloadTile builds the URL for the provider
 * chosen by WebTileInd and, unless that URL is already pending, submits a TileDownloadTask to a
 * fixed-size thread pool. Each task calls handleDownload on its worker thread; that method
 * forwards only completed tasks to the outer handler and then clears the URL from pendingRequests.
 * The Synchronized methods lock on this instance, so pendingRequests is changed by one thread at a
 * time, and the outer handler also runs while that lock is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GMap.NET;
using GMap.NET.MapProviders;
using Java.Net;
using Java.Util.Concurrent;

namespace MapFinWeb
{
    public class WebTilesProvider: DownloadTaskFinishedCallback
    {
        /// <summary>
        /// Kept so cancelDownloads can build a replacement pool of the same size.
        /// </summary>
        public int threadsCount;
        public IExecutorService pool;
        public int WebTileInd;
        public int TASK_ONGOING;

        public int TASK_COMPLETE = 1;
        public int TASK_FAILED = 2;
        public int MinZoom;
        public int MaxZoom;
        /// <summary>
        /// URLs submitted but not yet reported back. A repeat request for one of these is dropped
        /// until its task finishes or fails, or the set is cleared.
        /// </summary>
        public HashSet<string> pendingRequests = new HashSet<string>();
        DownloadTaskFinishedCallback handler;

       public  WebTilesProvider(int threadsCountZ, DownloadTaskFinishedCallback handler,
       int WebTileInd)
        {
        threadsCount = threadsCountZ;
        pool = Executors.NewFixedThreadPool(threadsCountZ);
        this.WebTileInd = WebTileInd;
        this.handler = handler;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void downloadTile(int x, int y, int z)
        {
    
        string url=formatUrl(x, y, z);
        // Requests are deduplicated by the exact URL string built from x, y, z and the current
        // WebTileInd.
        if (!pendingRequests.Contains(url))
        {
          pendingRequests.Add(url);

          TileDownloadTask task = new TileDownloadTask(url, this, x, y, z);
          pool.Execute(task);
        }
        }
        private string formatUrl(int x, int y, int z)
        {
            // Fallback used when WebTileInd is outside 0..20. Each matching index below replaces
            // it with the GMap.NET provider's URL for tile (x, y) at zoom z, in English.
            string url = "http://mt0.google.com/vt/lyrs=m@169000000" +
                   "&hl=en&x=" + x + "&y=" + y + "&z=" + z + "&s=Ga";
            GPoint pos = new GPoint(x,y);
            if (WebTileInd == 0)
            {
                url=GMapProviders.ArcGIS_Imagery_World_2D_Map.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 1)
            {
                url = GMapProviders.ArcGIS_World_Street_Map.MakeTileImageUrl(pos, z, "en");
            }
            
            if (WebTileInd == 2)
            {
                url = GMapProviders.ArcGIS_World_Topo_Map.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 3)
            {
                url = GMapProviders.BingHybridMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 4)
            {
                url = GMapProviders.BingMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 5)
            {
                url = GMapProviders.BingSatelliteMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 6)
            {
                url = GMapProviders.GoogleMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 7)
            {
                url = GMapProviders.GoogleSatelliteMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 8)
            {
                url = GMapProviders.GoogleTerrainMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 9)
            {
                url = GMapProviders.OpenStreetMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 10)
            {
                url = GMapProviders.OpenStreetMapQuest.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 11)
            {
                url = GMapProviders.OviHybridMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 12)
            {
                url = GMapProviders.OviMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 13)
            {
                url = GMapProviders.OviSatelliteMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 14)
            {
                url = GMapProviders.OviTerrainMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 15)
            {
                url = GMapProviders.WikiMapiaMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 16)
            {
                url = GMapProviders.YahooHybridMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 17)
            {
                url = GMapProviders.YahooMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 18)
            {
                url = GMapProviders.YahooSatelliteMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 19)
            {
                url = GMapProviders.YandexMap.MakeTileImageUrl(pos, z, "en");
            }
            if (WebTileInd == 20)
            {
                url = GMapProviders.YandexSatelliteMap.MakeTileImageUrl(pos, z, "en");
            }
            return url;
        }

         [MethodImpl(MethodImplOptions.Synchronized)]
         void  removeRequestFromPending(string url)
        {
            pendingRequests.Remove(url);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
         public void handleDownload(TileDownloadTask task)
        {
        int state=task.getState();
        if (state == TASK_COMPLETE){
        // Failed tasks are not forwarded, so the handler only sees tiles that have bytes. In both
        // cases the URL is released afterwards and can be requested again.
        if (handler != null)
        {
            handler.handleDownload(task);
        }     
        }
        removeRequestFromPending(task.getUrl());
        }

[MethodImpl(MethodImplOptions.Synchronized)]
public  void  cancelDownloads() {
        // Shutdown refuses new tasks but lets queued and running ones finish. Their callbacks
        // still reach handleDownload, where removing an already-cleared URL does nothing.
        pool.Shutdown();
        pendingRequests.Clear();
        // A new pool is needed because a shut-down executor rejects further tasks.
        pool = Executors.NewFixedThreadPool(threadsCount);
}

    }
}
