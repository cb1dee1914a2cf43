namespace MapFinWeb
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Android.Hardware;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Android.Locations;
    using Android.Database.Sqlite;
    using Android.Database;
    using System.Threading;
    using System.Linq.Expressions;
    using Android.Graphics.Drawables;
    using Android.Util;
    using GMap.NET;
    using GoogleMapsApi;
    using GoogleMapsApi.Entities.Directions.Request;
    using GoogleMapsApi.Entities.Directions.Response;
    using System.Timers;
    using Android.Speech.Tts;
    using Android.Text;
    /// <summary>
    /// Serves as the text-to-speech init listener; SPEAK and the route guidance only speak after
    /// OnInit has set ttsactive.
    /// </summary>
    public class ALTABEX : AbsoluteLayout, TextToSpeech.IOnInitListener
    {
        /// <summary>
        /// When false, CalculateRouteDetails neither speaks the 'after N meters' instruction nor
        /// recalculates a route that a trip has left.
        /// </summary>
        public bool ProVersion = false;

        /// <summary>
        /// The status in r is not checked, so any init callback enables speech.
        /// </summary>
        public void OnInit(OperationResult r)
        {
            ttsactive = true;
        }

        /// <summary>
        /// While true, each trip timer tick sets the location and GPS status on mapView again and
        /// turns autoFollow back on.
        /// </summary>
        public bool FirstTime;
        public float bearing = 0;
        /// <summary>
        /// Used only once ttsactive is true; SPEAK and the guidance check that flag before
        /// speaking.
        /// </summary>
        public TextToSpeech mTts;
        /// <summary>
        /// One handle shared by the tile providers of both map views; LoadMap and CreateControls
        /// replace it by opening a database file in the TripEveryDay/Maps folder of external
        /// storage.
        /// </summary>
        public SQLiteDatabase tilesDB;
        public SQLiteDatabase tilesDBDown;
        public TilesProvider tileProvDown;
        
        /// <summary>
        /// Reference size read by CreateControls for the main map and the collection panel heights,
        /// so it must be set before CreateControls runs.
        /// </summary>
        public int MyWidth;
        public int MyHeight;
        
        // map settings
        public string TripStartADD;
        /// <summary>
        /// 0 makes LoadMap use offline tiles, with OfflineMapName naming the database file; any
        /// other value switches both tile providers to online mode.
        /// </summary>
        public int mapType = 0;
        public int mapProvider = 0;
        /// <summary>
        /// File name without the .sqlitedb extension; when no such file exists LoadMap falls back
        /// to world.sqlitedb.
        /// </summary>
        public string OfflineMapName;
        
        // speaking
        public bool SpeakGeo = false;

        //trip settings        
        public int TripCheckSec;
        /// <summary>
        /// Number of consecutive ticks above TripStartSp a trip needs; the trip starts on the tick
        /// where the count first exceeds it, so a value of 3 needs 4 ticks.
        /// </summary>
        public int TripStartTh;
        /// <summary>
        /// Number of consecutive ticks below TripEndSp a trip needs to end; as with the start, the
        /// count must exceed it, so a value of 2 ends the trip on the third slow tick.
        /// </summary>
        public int TripEndTh;
        /// <summary>
        /// Compared with LOCSPEED on each tick while no trip is active; only a strictly greater
        /// speed counts.
        /// </summary>
        public int TripStartSp;
        /// <summary>
        /// While a trip is active, a tick counts toward ending it only when LOCSPEED is strictly
        /// below this value.
        /// </summary>
        public int TripEndSp;

        public bool ThreeDVisible;
        public long TotalTiles = 0;
        public long TotalTilesZ = 0;
        public bool twoCActive = false;
        public MapFinWeb.PointD TopLeft;
        public MapFinWeb.PointD BottomRight;
        public int twoCState = 0;

        // sharing settings
        public bool Sharing = false;
        public bool ShareConnected = false;
        public string SharingName = "";
        public string SharingPass = "";
        
        //tracking settings
        public bool Tracking = false;
        public bool TrackConnected = false;
        public string TrackingName = "";
        
        public MailLib.Mail mail;
        
        /// <summary>
        /// Factors applied once by OnLayout to icon and 3D map positions and sizes; all four
        /// staying at 1 means no scaling happens at all.
        /// </summary>
        public float mScaleFactorX = 1f;
        public float mScaleFactorY = 1f;
        /// <summary>
        /// Factors for the children inside the panels, including their TextView text size.
        /// </summary>
        public float dScaleFactorX = 1f;
        public float dScaleFactorY = 1f;

        public bool RedrawDue = false;
        public int TodayDate = 0;
        public int TodayMonth = 0;
        /// <summary>
        /// Count of finished trips; the trip in progress is numbered TotalTrips + 1 in messages,
        /// track ids and KML files.
        /// </summary>
        public int TotalTrips = 0;
        /// <summary>
        /// End point of the route CalcRoute requests, paired with DestLong.
        /// </summary>
        public double DestLat = 0;
        public double DestLong = 0;
        /// <summary>
        /// Switched by the trip task; while true, CalculateRouteDetails appends each position to
        /// myTrack and checks whether the route has been left.
        /// </summary>
        public bool TripActive = false;
        /// <summary>
        /// Mean of TrackSpeeds, recomputed by the trip task; CalculateRouteDetails turns a 0 into 1
        /// before dividing by it for the arrival estimate.
        /// </summary>
        public double TripAvgSpeed;
        /// <summary>
        /// Counter shared by trip start and trip end: it counts consecutive qualifying ticks and
        /// goes back to 0 when a tick breaks the run or the trip state flips.
        /// </summary>
        public int vStartEndTh = 0;
        /// <summary>
        /// TripTimer is the self-renewing timer of StartTripTimer; _TripTimer is the thread-pool
        /// timer created by BeginTimers that calls TripTimerWork.
        /// </summary>
        public System.Timers.Timer TripTimer;
        public System.Threading.Timer _TripTimer;
        public POI lastLoc = new POI(1.0, "AA", 0.0, 0.0, true, "", "","","");
        /// <summary>
        /// Set to the map's GPS location when the trip task starts a trip or CalcRoute restarts
        /// one.
        /// </summary>
        public Location TripStartLOC = null;
        /// <summary>
        /// Filled by CreateControls with display names in a fixed order, so an index into the list
        /// always identifies the same entry.
        /// </summary>
        public List<String> MapList;
        public Boolean MapDownloadActive = false;
        /// <summary>
        /// Speed read by the trip task on each tick for start, end and the average; TripStartSp and
        /// TripEndSp must be given in the same units.
        /// </summary>
        public double LOCSPEED = 0;
        /// <summary>
        /// Reset when a trip starts, when a step is completed, and on every guidance update while
        /// no trip is active.
        /// </summary>
        public DateTime StepStart;
        /// <summary>
        /// Last text handed to SPEAK, kept so an immediate repeat can be dropped.
        /// </summary>
        public String SpeakStr = "";
        /// <summary>
        /// Compares with the last requested text, so the same sentence twice in a row is spoken
        /// once. The new text is stored even when speech is not yet active, so a sentence requested
        /// before OnInit is not spoken later either. QueueMode.Add appends after whatever is
        /// already speaking instead of cutting it off.
        /// </summary>
        public void SPEAK(String str)
        {
            if (SpeakStr.CompareTo(str) != 0)
            {
                SpeakStr = str;
                if (ttsactive)
                    mTts.Speak(str, QueueMode.Add, new Dictionary<string, string>());
            }
        }

        /// <summary>
        /// Both views are built in CreateControls and get their overlays in the same order: a
        /// POIOverlay at index 0, a TracksOverlay at index 1 and a PositionMarkerOverlay after
        /// them. The casts on overlays[0] and overlays[1] throughout this class depend on that
        /// order.
        /// </summary>
        public MapView mapView;
        public MapView mapViewD;
        public BinocularView bv;
        public WPTView wp;
        public GPSView gp;
        
        public ProgressDialog _progressDialog;
        /// <summary>
        /// Runs on a thread-pool thread at each trip-timer period. The trip task is started only
        /// when its previous run has finished, so ticks that arrive during a slow run, such as one
        /// waiting on the geocoder, are dropped rather than queued. While FirstTime stays true the
        /// status and auto-follow reset below happens on every tick, not just the first.
        /// </summary>
        private void TripTimerWork(Object state)
        {

            if (!MyTripTimerTask.Running)
            {
                MyTripTimerTask.Execute(this);
            }
            if (FirstTime == true)
            {
                mapView.SetLOCStatus(1);
                mapView.SetGPSStatus(1, 0);
                mapView.autoFollow = true;
            }
        }
        /// <summary>
        /// Text filled by CalculateRouteDetails: TrackStr1 holds track length and leg distance,
        /// TrackStr1b elapsed and remaining time, TrackStr2 the step progress and TrackStr2b the
        /// current instruction.
        /// </summary>
        public String TrackStr1;
        public String TrackStr2;
        public String TrackStr1b;
        public String TrackStr2b;
        public Boolean TrackStrsVisible;
        /// <summary>
        /// Percentages filled by CalculateRouteDetails: share of the leg distance driven, of the
        /// leg duration elapsed and of the current step covered; the first two can pass 100.
        /// </summary>
        public double TrackDistP = 0;
        public double TrackMinP = 0;
        public double TrackStepP = 0;
        /// <summary>
        /// Status line for trip start and end ticks, route recalculation and arrival.
        /// </summary>
        public String TInfoStr;
        public Boolean TInfoVisible;
        /// <summary>
        /// Latest address from the geocoder; GeoCodingVisible turns false while the map's LocStatus
        /// is not 1.
        /// </summary>
        public String GeoCodingStr;
        public Boolean GeoCodingVisible;
        /// <summary>
        /// Both managers come from the same system service; CreateControls registers each map view
        /// for the same orientation sensor through them.
        /// </summary>
        private Android.Hardware.SensorManager mSensorManager;
        private Android.Hardware.SensorManager mSensorManagerD;

        /// <summary>
        /// Each listener is bound to one map view; both are registered with the location manager
        /// with a 2500 ms and 1 m minimum between updates.
        /// </summary>
        public MapViewLocationListener locationListener;
        public MapViewLocationListener locationListenerD;
        /// <summary>
        /// Bearing from the previous position to the current one, updated only when the position
        /// changes.
        /// </summary>
        public double pbearing = 0;
        public int ScreenWidth;
        public int ScreenHeight;
        /// <summary>
        /// Both start at 0, so the first bearing computed is measured from latitude 0, longitude 0.
        /// </summary>
        public double PrevLong = 0;
        public double PrevLat = 0;
        public PosView pView;
        public PosViewD pViewD;
        public ZView zSlide;

        public BinoPanel bpanel;
        public MapPanel mpanel;
        public SharePanel spanel;
        public BinoRes bres;
        public WayPtColl wcoll;
        public TrackColl tcoll;
        public RouteView rv;
        public WayPtPanel wpanel;


        /// <summary>
        /// Stored waypoints, loaded into both POI overlays at startup; the trip task reads them at
        /// each trip start and end and adds a new one when none lies within 0.4 km of the position.
        /// </summary>
        public POIProvider poiData;
        private bool drawnOnce = false;
        public TrackViewC trkvC;
        public bool SpecialPos = false;
        public double SpecialLong = 0;
        public double SpecialLat = 0;
        /// <summary>
        /// Current directions result. CalcRoute replaces it, also when the request fails, and
        /// CalculateRouteDetails only gives guidance while it holds at least one route; arrival
        /// sets it to null.
        /// </summary>
        public DirectionsResponse drs;
        /// <summary>
        /// First leg of the first route, set by CalcRoute; the guidance code reads the leg through
        /// drs instead.
        /// </summary>
        public Leg leg;
        public Step MajorStep;
        public Step SubStep;
        /// <summary>
        /// Reset on trip start, on route recalculation during a trip, and on every guidance update
        /// while no trip is active.
        /// </summary>
        public DateTime TripStartTime;
        /// <summary>
        /// Set by OnInit; nothing in this class sets it back to false.
        /// </summary>
        public bool ttsactive = false;
        /// <summary>
        /// Speed samples taken on steady driving ticks; created when the trip task starts a trip
        /// and replaced by an empty list when it ends one.
        /// </summary>
        public List<float> TrackSpeeds;

        /// <summary>
        /// drawnOnce only records that a first draw happened. Drawing itself is left to the base
        /// layout.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (drawnOnce == false)
            {
                drawnOnce = true;
            }
            base.OnDraw(canvas); // must be called
        }

        /// <summary>
        /// Opens the tile database for the chosen map type and gives the same handle to both views'
        /// tile providers before refreshing them. For mapType 0 it looks for OfflineMapName plus
        /// .sqlitedb in the Maps folder and falls back to world.sqlitedb when that file is missing;
        /// any other mapType opens world.sqlitedb with offline mode off. The open is read-write and
        /// not wrapped in a try, so a missing world.sqlitedb raises to the caller.
        /// </summary>
        public void LoadMap()
        {
            if (mapType == 0)
            {
                Java.IO.File f = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Maps/", OfflineMapName + ".sqlitedb");
                if (!f.Exists())
                {
                    String sDbPath = Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Maps/world.sqlitedb";
                    // The same handle then goes to both tile providers, so the main and 3D views
                    // read one file.
                    tilesDB = SQLiteDatabase.OpenDatabase(sDbPath, null, DatabaseOpenFlags.OpenReadwrite);
                    mapView.getTilesProvider().tilesDB = tilesDB;
                    
                    mapViewD.getTilesProvider().tilesDB = tilesDB;
                    mapView.getTilesProvider().OfflineMode = true;
                    mapViewD.getTilesProvider().OfflineMode = true;
                    
                    mapView.refresh();
                    mapViewD.refresh();
                }
                else
                {
                    String sDbPath = Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Maps/" + OfflineMapName + ".sqlitedb";
                    tilesDB = SQLiteDatabase.OpenDatabase(sDbPath, null, DatabaseOpenFlags.OpenReadwrite);

                    mapView.getTilesProvider().tilesDB = tilesDB;
                    mapViewD.getTilesProvider().tilesDB = tilesDB;
                    mapView.getTilesProvider().OfflineMode = true;
                    mapViewD.getTilesProvider().OfflineMode = true;

                    mapView.refresh();
                    mapViewD.refresh();    
                }
            }
            else
            {
                mapView.getTilesProvider().OfflineMode = false;
                mapViewD.getTilesProvider().OfflineMode = false;
                String sDbPath = Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Maps/world.sqlitedb";
                tilesDB = SQLiteDatabase.OpenDatabase(sDbPath, null, DatabaseOpenFlags.OpenReadwrite);

                mapView.getTilesProvider().tilesDB = tilesDB;
                mapViewD.getTilesProvider().tilesDB = tilesDB;
                mapView.getTilesProvider().OfflineMode = false;
                mapViewD.getTilesProvider().OfflineMode = false;

                mapView.refresh();
                mapViewD.refresh();    
            }
        }
        public Boolean D3ViewState;
        /// <summary>
        /// Remembers whether the 3D view shows its map and then hides it; Restore3DViewState puts
        /// the remembered value back. Calling this twice before restoring stores the hidden state,
        /// so the restore would leave the view hidden.
        /// </summary>
        public void Save3DViewState()
        {
            D3ViewState =  mapViewD.ShowMap;
            mapViewD.ShowMap = false;
            mapView.refresh();
        }
        /// <summary>
        /// Also called by CalcRoute when the directions request throws.
        /// </summary>
        public void Restore3DViewState()
        {
            mapViewD.ShowMap = D3ViewState;
            mapView.refresh();
        }

        public void SetSpecial()
        {
        }
        
        /// <summary>
        /// Updates bearing, trip track and guidance state from mapView.gpsLocation. It first
        /// records the bearing and, during a trip, appends the position to myTrack on both track
        /// overlays. With a directions result it finds the vertex of the active step's polyline
        /// nearest the position, draws that segment as SubStep, fills the Track strings and
        /// percentages, may speak the next instruction, moves activeStep on near a step's end and
        /// recalculates when a trip has left the route. Any exception inside is swallowed by the
        /// final catch, so bad data simply ends that update.
        /// </summary>
        public void CalculateRouteDetails()
        {
           
            try
            {
                // Exact inequality means any change in either coordinate updates the bearing; an
                // unchanged position leaves pbearing as it was.
                if (PrevLat != mapView.gpsLocation.Latitude || PrevLong != mapView.gpsLocation.Longitude)
                {
                    pbearing = Distance.angleFromCoordinate(PrevLat, PrevLong, mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude);
                    PrevLong = mapView.gpsLocation.Longitude;
                    PrevLat = mapView.gpsLocation.Latitude;
                    mapView.Invalidate();
                }
                
                // One TrackPoint instance is appended to both views' tracks.
                TrackPoint tp = new TrackPoint(mapView.gpsLocation);
                
                if (TripActive)
                {
                    // A missing track is created with the next trip's number so the first position
                    // is not lost; the 3D view's track is checked and created the same way on its
                    // own below.
                    if (((TracksOverlay)mapView.overlays[1]).myTrack != null)
                    {
                        ((TracksOverlay)mapView.overlays[1]).myTrack.add(tp);
                        ((TracksOverlay)mapView.overlays[1]).AbsMySteps();
                        
                        mapView.Invalidate();
                    }
                    else
                    {
                        ((TracksOverlay)mapView.overlays[1]).myTrack = new Track(TotalTrips + 1, "Trip: " + (TotalTrips + 1).ToString());
                        ((TracksOverlay)mapView.overlays[1]).myTrack.add(tp);
                        ((TracksOverlay)mapView.overlays[1]).AbsMySteps();
                        mapView.Invalidate();
                    }
                    
                    if (((TracksOverlay)mapViewD.overlays[1]).myTrack != null)
                    {
                        ((TracksOverlay)mapViewD.overlays[1]).myTrack.add(tp);
                        ((TracksOverlay)mapViewD.overlays[1]).AbsMySteps();
                        mapViewD.Invalidate();
                    }
                    else
                    {
                        ((TracksOverlay)mapViewD.overlays[1]).myTrack = new Track(TotalTrips + 1, "Trip: " + (TotalTrips + 1).ToString());
                        ((TracksOverlay)mapViewD.overlays[1]).myTrack.add(tp);
                        ((TracksOverlay)mapViewD.overlays[1]).AbsMySteps();
                        mapViewD.Invalidate();
                    }
                }
                
                // Guidance runs only with at least one route; after arrival drs is null and this
                // whole block is skipped.
                if (drs != null && drs.Routes != null && drs.Routes.Count() > 0 )
                {
                    int i1 = 0;
                    
                    int cc = 0;
                    i1 = 0;
                    int mini = 0;
                    // dmin starts at 10000, far above the km-scale thresholds used below, so any
                    // vertex closer than that becomes the first candidate.
                    double dmin = 10000;
                    double dnextmin = 10000;
                    // cc is the point count of the active step's polyline; the main view overlay's
                    // activeStep is the index used for both views.
                    cc = drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.Count();
                    // Straight-line distance between the active step's first and last polyline
                    // points; each stored coordinate is divided by 1,000,000 before use.
                    double routedist = Distance.distance(drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(0).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(0).Longitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(cc - 1).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(cc - 1).Longitude / 1000000.0);
                    // Distance from the current position to the end point of the active step.
                    double maxdist = Distance.distance(mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(cc - 1).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(cc - 1).Longitude / 1000000.0);
                    // The loop stops at cc - 2 so that i + 1 is always a valid index and the last
                    // point is never chosen as mini. With a 4-point step, i runs 0, 1 and 2, so
                    // mini is at most 2.
                    for (int i = 0; i < cc - 1; i++)
                    {
                        double di = Distance.distance(mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i).Longitude / 1000000.0);
                        double dn = Distance.distance(mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i + 1).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i + 1).Longitude / 1000000.0);
                        // Ties keep the earlier vertex because the comparison is strict; dn is
                        // stored with the winner but plays no part in choosing it.
                        if (di < dmin)
                        {
                            mini = i;
                            dmin = di;
                            dnextmin = dn;
                        }
                    }

                 i1 = mini;
                        
                    ((TracksOverlay)mapView.overlays[1]).ActiveSubStep = i1;
                    ((TracksOverlay)mapViewD.overlays[1]).ActiveSubStep = i1;
                    ((TracksOverlay)mapView.overlays[1]).SubStep = new Track(-5, "SubStep");
                    ((TracksOverlay)mapViewD.overlays[1]).SubStep = new Track(-5, "SubStep");
                    
                    // The ends of the nearest segment, vertices i1 and i1 + 1, become a two-point
                    // SubStep shared by both overlays. loc1 is reused, so each TrackPoint is built
                    // right after its coordinates are set and before they are overwritten.
                    Android.Locations.Location loc1 = new Android.Locations.Location("");
                    loc1.Latitude = drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i1).Latitude / 1000000.0;
                    loc1.Longitude = drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i1).Longitude / 1000000.0;
                    TrackPoint tpHalfIn1 = new TrackPoint(loc1);
                    
                    loc1.Latitude = drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i1 + 1).Latitude / 1000000.0;
                    loc1.Longitude = drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i1 + 1).Longitude / 1000000.0;
                    TrackPoint tpHalfOut1 = new TrackPoint(loc1);

                    ((TracksOverlay)mapView.overlays[1]).SubStep.add(tpHalfIn1);
                    ((TracksOverlay)mapView.overlays[1]).SubStep.add(tpHalfOut1);

                    ((TracksOverlay)mapViewD.overlays[1]).SubStep.add(tpHalfIn1);
                    ((TracksOverlay)mapViewD.overlays[1]).SubStep.add(tpHalfOut1);
                    
                    ((TracksOverlay)mapView.overlays[1]).AbsMySteps();
                    ((TracksOverlay)mapViewD.overlays[1]).AbsMySteps();
                     
                    mapView.Invalidate();                  
                    mapViewD.Invalidate();

                    // Without an active trip the trip and step clocks restart on each update, so
                    // elapsed time and TrackMinP stay near zero until a trip begins.
                    if (!TripActive)
                    {
                        TripStartTime = DateTime.Now;
                        StepStart = DateTime.Now;
                    }

                    int addStep = 0;
                    // routedist becomes how much farther the position is from the step end than
                    // the step's own straight length, clamped at 0. Example: maxdist 1.2 and step
                    // length 1.0 give 0.2, while maxdist 0.8 gives 0.
                    routedist = maxdist - routedist;
                    bool speaknext = false;
                    if (routedist < 0)
                    {
                        routedist = 0;
                    }

                    // The next step's instruction is chosen and announced only when routedist is
                    // at least three quarters of maxdist, that is when the step's straight length
                    // is at most a quarter of the distance to its end. Example: maxdist 2.0 and
                    // step length 0.3 give routedist 1.7, which is at least 1.5, so addStep
                    // becomes 1. With maxdist 0 the test 0 < 0 fails and this branch is taken too.
                    if (routedist < (maxdist*3/4))
                    {
                        addStep = 0;
                    }
                    else
                    {
                        if (addStep == 0)
                        {
                            speaknext = true;
                        }
                        addStep = 1;
                    }
                    
                    // Example: routedist 0.2 of maxdist 1.2 gives 16.7; with maxdist 0 the value
                    // stays 0 instead of dividing by zero.
                    TrackStepP = 0;
                    if (maxdist > 0)
                    {
                        TrackStepP = (routedist / maxdist) * 100;
                    }
                    
                    
                    string stepDistText;
                    if (routedist < 1.0)
                    {
                        stepDistText = String.Format("{0,0:N1} m", routedist * 1000.0);
                    }
                    else
                    {
                        stepDistText = String.Format("{0,2:N1} km", routedist);
                    }
                    stepDistText = String.Format("{0,1:N1} km", routedist);
                    string instruction = "";
                    // addStep picks the next step's instruction when one exists; past the last
                    // step the text becomes 'To Destination'.
                    if ((((TracksOverlay)mapView.overlays[1]).activeStep + addStep < drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.Count()))
                    {
                        // The HTML instruction is reduced to plain text: bold tags go first, then
                        // up to 14 passes each replace every copy of the first remaining tag with
                        // a space and drop '&nbsp'. Example: 'Turn <b>left</b> onto
                        // <div>Main</div>' becomes 'Turn left onto  Main '. Text with more than 14
                        // distinct tag strings keeps the rest.
                        instruction = System.Text.RegularExpressions.Regex.Replace(drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep + addStep).HtmlInstructions.ToString(), "<b>", "");
                        instruction = System.Text.RegularExpressions.Regex.Replace(instruction, "</b>", "");
                        for (int i = 0; i < 14; i++)
                        {
                            int n1 = 0;
                            int n2 = 0;
                            n1 = instruction.IndexOf("<");
                            if (n1 > -1)
                            {
                                n2 = instruction.IndexOf(">");
                                if (n2 > -1)
                                {
                                    instruction = instruction.Replace(instruction.Substring(n1, n2 - n1 + 1), " ");
                                }
                            }
                            instruction = instruction.Replace("&nbsp", "");
                        }
                    }
                    else
                    {
                        instruction = "To Destination";
                    }
                   
                    // speaknext is only true when the branch above chose addStep 1.
                    if (speaknext && ttsactive)
                    {
                        // therenow is maxdist minus routedist in metres, which is the step's
                        // straight length unless routedist was clamped. The loop looks for a
                        // multiple of 100 strictly below it and within 30 m of it, otherwise the
                        // exact value is spoken. Example: 320 becomes 'after 300 meters', while
                        // 350 stays 350 because 300 is 50 away and 290 stays 290 because 300 is
                        // not below it.
                        double therenow = ((maxdist - routedist) * 1000.0);
                        
                        speaknext = false;
                        double x = 0;
                        double y = therenow;
                        for (x = 0; x < therenow; x = x + 100.0)
                        {
                            if (Math.Abs(x - therenow) < 30)
                            {
                                y = x;
                            }
                        }

                        string afterText = String.Format("after {0,1:N0} meters ", y);

                        // The announcement is skipped while the engine is still speaking, so it is
                        // lost rather than queued; SPEAK also drops a repeat of the last text.
                        if (!mTts.IsSpeaking && ProVersion == true)
                        { 
                            SPEAK(afterText + instruction);
                        }
                    }

                    if (((TracksOverlay)mapView.overlays[1]).myTrack != null)
                    {
                        // Track length with one decimal in km, then the leg's distance text on a
                        // new line.
                        TrackStr1 = String.Format("{0,1:N1} km" + "\n\r{1,2:N1}", ((TracksOverlay)mapView.overlays[1]).myTrack.Length, drs.Routes.ElementAt(0).Legs.ElementAt(0).Distance.Text);
                    }
                    else
                    {
                        TrackStr1 = "";
                    }

                    TrackDistP = 0;
                    // Example: a leg Distance.Value of 50000 is divided by 1000 to 50, and a track
                    // Length of 20 gives 40 percent; the value passes 100 when the track runs
                    // longer than the leg.
                    if (drs.Routes.ElementAt(0).Legs.ElementAt(0).Distance.Value>0 && ((TracksOverlay)mapView.overlays[1]).myTrack != null)
                    {
                        TrackDistP = (((TracksOverlay)mapView.overlays[1]).myTrack.Length / ((double)drs.Routes.ElementAt(0).Legs.ElementAt(0).Distance.Value / 1000)) * 100;
                    }

                    // Zero would make the arrival estimate below divide by zero, so an unset
                    // average counts as 1.
                    if (TripAvgSpeed == 0)
                    {
                        TripAvgSpeed = 1;
                    }

                    if (TripActive && ((TracksOverlay)mapView.overlays[1]).myTrack != null)
                    {
                        // Remaining leg distance over the average speed gives the hours, and the
                        // fractional part times 60 gives the minutes. Example: leg 50, track 20
                        // and average 60 give 0.5, so 0 hours and 30 minutes.
                        TimeSpan tsarriva = new TimeSpan((int)((drs.Routes.ElementAt(0).Legs.ElementAt(0).Distance.Value / 1000.0 - ((TracksOverlay)mapView.overlays[1]).myTrack.Length) / TripAvgSpeed), (int)((((drs.Routes.ElementAt(0).Legs.ElementAt(0).Distance.Value / 1000.0 - ((TracksOverlay)mapView.overlays[1]).myTrack.Length) / TripAvgSpeed) - (int)((drs.Routes.ElementAt(0).Legs.ElementAt(0).Distance.Value / 1000.0 - ((TracksOverlay)mapView.overlays[1]).myTrack.Length) / TripAvgSpeed)) * 60), 0);
                        // Elapsed time is shown as hours:minutes:seconds without zero padding, for
                        // example 1:5:9, and the arrival estimate as hours:minutes.
                        TrackStr1b = String.Format("{0,1}" + "\n\r{1,1}", (DateTime.Now - TripStartTime).Hours + ":" + (DateTime.Now - TripStartTime).Minutes + ":" + (DateTime.Now - TripStartTime).Seconds, tsarriva.Hours + ":" + tsarriva.Minutes);
                    }
                    else
                    {
                        TrackStr1b = "";
                    }

                    TrackMinP = 0;
                    // Elapsed trip seconds over the leg's expected duration: 30 minutes into a
                    // 60-minute leg gives 50.
                    if (drs.Routes.ElementAt(0).Legs.ElementAt(0).Duration.Value.TotalSeconds > 0)
                    {
                        TrackMinP = (((DateTime.Now - TripStartTime).TotalSeconds) / drs.Routes.ElementAt(0).Legs.ElementAt(0).Duration.Value.TotalSeconds) * 100;
                    }
                    // Step progress pairs the distance text above with the active step's own
                    // distance text.
                    TrackStr2 = String.Format("{0,1} of {1,1}", stepDistText, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).Distance.Text);
                    TrackStr2b = instruction;
     
                    
                    // The step is complete once the nearest segment is the step's last one and the
                    // position is within 150 m of its end point; Distance.distance returns km.
                    if (((i1 + 1) == cc - 1) && (Distance.distance(mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(cc - 1).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(cc - 1).Longitude / 1000000.0) < 0.150))
                    {
                        // The last step index is never made active: with 5 steps, activeStep moves
                        // from 0 up to 3, and completing step 3 reports arrival. The 3D overlay's
                        // activeStep is advanced separately by one, so both must start equal,
                        // which CalcRoute ensures by setting both to 0.
                        if (((TracksOverlay)mapView.overlays[1]).activeStep + 1 < drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.Count() - 1)
                        {
                            ((TracksOverlay)mapView.overlays[1]).activeStep = ((TracksOverlay)mapView.overlays[1]).activeStep + 1;
                            ((TracksOverlay)mapViewD.overlays[1]).activeStep = ((TracksOverlay)mapViewD.overlays[1]).activeStep + 1;
                        }
                        else if (((TracksOverlay)mapView.overlays[1]).activeStep + 1 == drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.Count() - 1)
                        {
                            // Arrival clears both overlays with their steps and tracks, resets
                            // activeStep and drops drs so later calls give no guidance.
                            TInfoStr = "Destination Reached!";
                            TrackStr2b = TInfoStr;
                            ((TracksOverlay)mapView.overlays[1]).clear();
                            ((TracksOverlay)mapView.overlays[1]).myTrack = null;
                            ((TracksOverlay)mapView.overlays[1]).Steps = null;
                            ((TracksOverlay)mapView.overlays[1]).SubStep = null;
                            ((TracksOverlay)mapView.overlays[1]).activeStep = 0;
                            ((TracksOverlay)mapView.overlays[1]).setActiveTrack(((TracksOverlay)mapView.overlays[1]).myTrack);
                            
                            ((TracksOverlay)mapViewD.overlays[1]).clear();
                            ((TracksOverlay)mapViewD.overlays[1]).myTrack = null;
                            ((TracksOverlay)mapViewD.overlays[1]).Steps = null;
                            ((TracksOverlay)mapViewD.overlays[1]).SubStep = null;
                            ((TracksOverlay)mapViewD.overlays[1]).activeStep = 0;
                            ((TracksOverlay)mapViewD.overlays[1]).setActiveTrack(((TracksOverlay)mapViewD.overlays[1]).myTrack);
                            
                            drs = null;
                        }
                        // Runs for every completed step, arrival included.
                        StepStart = DateTime.Now;
                    }



                    // Off-route check, made only during a trip.
                    if (TripActive)
                    {
                        // Unlike the nearest-vertex search, these thresholds stay fixed at 0.25
                        // km: the position counts as on route if any vertex of the active step, or
                        // the vertex after it, is closer than that.
                        dmin = 0.25;
                        dnextmin = 0.25;
                        Boolean nowOff = true;
                        // cc is read again because activeStep may have just advanced.
                        cc = drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.Count();

                        for (int i = 0; i < cc - 1; i++)
                        {
                            double di = Distance.distance(mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i).Longitude / 1000000.0);
                            double dn = Distance.distance(mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i + 1).Latitude / 1000000.0, drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(((TracksOverlay)mapView.overlays[1]).activeStep).PolyLine.Points.ElementAt(i + 1).Longitude / 1000000.0);
                            if (di < dmin || dn < dnextmin)
                            {
                                nowOff = false;
                            }
                        }
                        // Recalculation is announced first and then waits for CalcRoute; on
                        // success the status shows the time, on failure it is cleared.
                        if (nowOff && ProVersion == true)
                        {
                            TInfoStr = "Recalculaing Route ...";
                            SPEAK(TInfoStr);
                            if (CalcRoute())
                                TInfoStr = "Route Recalculated - " + DateTime.Now.ToShortTimeString() + " ...";
                            else
                                TInfoStr = "";
                        }

                    }
                }
                 
                mapView.Invalidate();
                mapViewD.Invalidate();
            }
            catch
            {
               
            }
        }

        

        public void CalcRouteB()
        {
            
        }

        /// <summary>
        /// Returns the first formatted address the geocoder finds for the point, or 'Unknown
        /// (long,lat)' when the call throws or finds nothing. The trip and address tasks rely on
        /// that 'Unknown' prefix to tell a failed lookup from an address, and every caller passes
        /// longitude first.
        /// </summary>
        public String GetAddFromPoint(double Long, double Lat)
        {
            String add = "Unknown (" + Long.ToString() + "," + Lat.ToString() + ")";
            try
            {
                CtpGglGeo.Core.SpotInfo spotinfo = new CtpGglGeo.Core.SpotInfo();
                spotinfo.LatLng = new CtpGglGeo.Core.SpotLatLng(Long, Lat); //this will set both Latitude and Longitude
                CtpGglGeo.Ggl.Geocoder geocoder = new CtpGglGeo.Ggl.Geocoder();
                CtpGglGeo.Ggl.GeoResult geores = geocoder.GetGeoResult(spotinfo);
                if (geores != null)
                {
                    if (geores.Results.Count() > 0)
                    {
                        add = geores.Results[0].FormattedAddress;
                        
                    }
                }
            }
            catch
            {
            }
            return add;
        }
        
        /// <summary>
        /// Requests directions from the current GPS position to DestLat and DestLong with no
        /// waypoints and loads them into both track overlays. Returns false when the request
        /// throws, after Restore3DViewState and a toast, or when the status is not OK, in which
        /// case drs keeps the failed response. On success the overview path becomes track 1, each
        /// step of the first leg becomes its own Track, and the same Track objects are shared by
        /// both overlays.
        /// </summary>
        public bool CalcRoute()
        {
            DirectionsProv cr = new DirectionsProv();
            drs = new DirectionsResponse();
            List<GMap.NET.PointLatLng> waypoints = new List<GMap.NET.PointLatLng>();            
            try 
            {
              cr.GetDirectionsGM(out drs, mapView.gpsLocation.Latitude, mapView.gpsLocation.Longitude, DestLat, DestLong, waypoints, false);                          
            }
            catch
            {
                Restore3DViewState();
                Toast.MakeText(Context, "Error while calculating Route", ToastLength.Long).Show();
                return false;
            }

            if (drs.Status == GoogleMapsApi.Entities.Directions.Response.DirectionsStatusCodes.OK)
            {
                // Only the first route and its first leg are used, here and in the guidance code.
                Route DirectionRoute = drs.Routes.ElementAt(0);
                leg = DirectionRoute.Legs.ElementAt(0);
                                
                // Overview points are divided by 1,000,000 like the step points in
                // CalculateRouteDetails.
                int cc = drs.Routes.ElementAt(0).OverviewPath.Points.Count();
                MapFinWeb.Track route = new Track(1, "Track 1");
                Android.Locations.Location loc = new Android.Locations.Location("");
                for (int i = 0; i < cc; i++)
                {
                    loc.Latitude = drs.Routes.ElementAt(0).OverviewPath.Points.ElementAt(i).Latitude / 1000000.0;
                    loc.Longitude = (drs.Routes.ElementAt(0).OverviewPath.Points.ElementAt(i).Longitude) / 1000000.0;
                    TrackPoint tp = new TrackPoint(loc);
                    route.add(tp);
                }
                route.setVisible(true);
                ((TracksOverlay)mapView.overlays[1]).addTrack(route);
                ((TracksOverlay)mapView.overlays[1]).setActiveTrack(route);
                ((TracksOverlay)mapViewD.overlays[1]).addTrack(route);
                ((TracksOverlay)mapViewD.overlays[1]).setActiveTrack(route);
                
                ((TracksOverlay)mapView.overlays[1]).Steps= new List<Track>();
                ((TracksOverlay)mapViewD.overlays[1]).Steps = new List<Track>();

                // The Steps list must line up one to one with the leg's Steps, because activeStep
                // indexes both.
                for (int j = 0; j < drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.Count(); j++)
                {
                    // Example: with three steps the ids are 2, 3 and 4, after the overview track's
                    // id 1.
                    route = new Track(1 + j + 1, "Track 1  Step: " + (j + 1).ToString());
                    for (int i = 0; i < drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(j).PolyLine.Points.Count(); i++)
                    {
                        loc.Latitude = drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(j).PolyLine.Points.ElementAt(i).Latitude / 1000000.0;
                        loc.Longitude = (drs.Routes.ElementAt(0).Legs.ElementAt(0).Steps.ElementAt(j).PolyLine.Points.ElementAt(i).Longitude) / 1000000.0;
                        TrackPoint tp = new TrackPoint(loc);
                        route.add(tp);
                    }
                    route.setVisible(true);
                    ((TracksOverlay)mapView.overlays[1]).Steps.Add(route);
                    ((TracksOverlay)mapViewD.overlays[1]).Steps.Add(route);
                }

                // Recalculating during a trip closes the current track once it has a point. It is
                // written to KML as a finished trip, the counter is advanced, and timing restarts.
                if (TripActive && ((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints().Count > 0)
                {
                    // The start address comes from the first recorded point and the end address
                    // from the last.
                    String addS = GetAddFromPoint(((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints()[0].getLongitude(), ((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints()[0].getLatitude());
                    String addE = "Unknown";
                    if (((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints().Count > 0)
                    {
                        addE = GetAddFromPoint(((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints()[((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints().Count - 1].getLongitude(), ((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints()[((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints().Count - 1].getLatitude());
                    }

                    KMLIO kml = new KMLIO();
                    // Numbers are read before the increment: with TotalTrips 2 the KML is saved as
                    // trip 3, the counter becomes 3 and the new trip is announced as number 4.
                    kml.WriteKML(((TracksOverlay)mapView.overlays[1]).myTrack.getTrackPoints(), addS, addE, TripStartTime, TotalTrips + 1);
                    TotalTrips++;
                    TInfoStr = "Trip No. " + (TotalTrips + 1).ToString() + " Just Started.";
                    SPEAK("Trip Number " + (TotalTrips + 1).ToString() + " Just Started");
                    TripStartTime = DateTime.Now;
                    StepStart = TripStartTime;
                    TripAvgSpeed = 0;
                    TripStartLOC = new Android.Locations.Location("");
                    TripStartLOC = mapView.getGpsLocation();
                }

                ((TracksOverlay)mapView.overlays[1]).myTrack = new Track(-1, "My Track");
                ((TracksOverlay)mapView.overlays[1]).activeStep = 0;
                ((TracksOverlay)mapView.overlays[1]).AbsMySteps();
                mapView.Invalidate();

                ((TracksOverlay)mapViewD.overlays[1]).myTrack = new Track(-1, "My Track");
                ((TracksOverlay)mapViewD.overlays[1]).activeStep = 0;
                ((TracksOverlay)mapViewD.overlays[1]).AbsMySteps();
                mapViewD.Invalidate();


                // The waypoint panel is hidden once a route is loaded.
                wpanel.Visibility = ViewStates.Invisible;
                
            }
            else
            {
                return false;
            }
        
        return true;
        }

        public bool Controls = false;
        /// <summary>
        /// Builds the whole screen once; the Controls flag makes later calls return at once. It
        /// must run before LoadMap, BeginTimers and any routing, since it creates both map views,
        /// their overlays, the panels and the two background tasks those methods use. Child
        /// positions and sizes are given in a 1280-wide reference layout that OnLayout scales
        /// later.
        /// </summary>
        public void CreateControls()
        {
            if (Controls)
                return;

            Controls = true;

            // Names are added in a fixed order, so a position in MapList always means the same
            // entry.
            MapList = new List<String>();
            MapList.Add("ArcGIS Imagery World 2D Map");
            MapList.Add("ArcGIS World Street Map");
            MapList.Add("ArcGIS World Topo Map");
            MapList.Add("Bing Hybrid Map");
            MapList.Add("Bing Map");
            MapList.Add("Bing Satellite Map");
            MapList.Add("Google Map");
            MapList.Add("Google Satellite Map");
            MapList.Add("Google Terrain Map");
            MapList.Add("Open Street Map");
            MapList.Add("Open Street MapQuest");
            MapList.Add("Ovi Hybrid Map");
            MapList.Add("Ovi Map");
            MapList.Add("Ovi Satellite Map");
            MapList.Add("Ovi Terrain Map");
            MapList.Add("WikiMapia Map");
            MapList.Add("Yahoo Hybrid Map");
            MapList.Add("Yahoo Map");
            MapList.Add("Yahoo Satellite Map");
            MapList.Add("Yandex Map");
            MapList.Add("Yandex Satellite Map");


            mail = new MailLib.Mail();
            // Both sensor managers come from the same service, and the 3D view is later registered
            // for the same orientation sensor s.
            mSensorManager = (Android.Hardware.SensorManager)context.GetSystemService(Context.SensorService);
            mSensorManagerD = (Android.Hardware.SensorManager)context.GetSystemService(Context.SensorService);
            Android.Hardware.Sensor s = mSensorManager.GetDefaultSensor(Android.Hardware.SensorType.Orientation);
            
            MapDownloadActive = false;
            
            // Open failures are reported only with a toast; tilesDB then keeps its earlier value,
            // which is null on a first call.
            String sDbPath = Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Maps/world.sqlitedb";
            try
            {
                tilesDB = SQLiteDatabase.OpenDatabase(sDbPath, null, DatabaseOpenFlags.OpenReadwrite);
            }
            catch
            {
                Toast.MakeText(context, "SD Card Error", ToastLength.Long).Show();
            }

            // The main map is given MyHeight + 140 as its own height but laid out MyWidth by
            // MyHeight at the origin.
            this.mapView = new MapView(this.context, this, this.MyWidth, MyHeight + 140, null, tilesDB);
            mapView.SetThreeD(false);
            mapView.tileProvider.newTileHandler = new MapViewHandler(this.mapView);

            AbsoluteLayout.LayoutParams lpv = new AbsoluteLayout.LayoutParams(MyWidth, MyHeight, 0, 0);
            mapView.SetBackgroundColor(Color.DimGray);

            this.AddView(this.mapView, lpv);

            mHandlerD = new InvalidateHandler(mapViewD);
            // The 3D view is 448 wide and laid out at x 960, y -30 in the reference layout;
            // OnLayout recomputes its x from viewWidth.
            this.mapViewD = new MapView(this.context, this, 448, MyHeight / 2 - 40, null, tilesDB);
            mapViewD.SetThreeD(true);
            mapViewD.tileProvider.newTileHandler = new MapViewHandler(this.mapViewD);

            mapViewD.SetBackgroundColor(Color.Transparent);
            mapViewD.Background.SetAlpha(5);

            AbsoluteLayout.LayoutParams lpvD = new AbsoluteLayout.LayoutParams(960, MyHeight / 2, 960, -30);
            mapViewD.SetBackgroundColor(Color.Transparent);
            mapViewD.Background.SetAlpha(5);
            mapViewD.SetGPSStatus(1, 0);
            this.AddView(this.mapViewD, lpvD);


            mapViewD.SetBackgroundColor(Color.Transparent);
            mapViewD.Background.SetAlpha(5);

            // Both views receive orientation updates at SensorDelay.Normal.
            mSensorManager.RegisterListener(this.mapView, s, Android.Hardware.SensorDelay.Normal);
            mSensorManagerD.RegisterListener(this.mapViewD, s, Android.Hardware.SensorDelay.Normal);

            this.InvalidateMapView();
            this.InvalidateMapViewD();
                        
            System.IO.Stream sto1 = this.context.Assets.Open("WayPoint48.png");
            Bitmap poiMarker = BitmapFactory.DecodeStream(sto1);
            // The POI overlay is added first on each view so it sits at index 0; the last argument
            // is true for the main view and false for the 3D view.
            POIOverlay poio = new POIOverlay(mapView.tileManager, this, context, poiMarker, true);
            mapView.overlays.Add(poio);
            POIOverlay poioD = new POIOverlay(mapViewD.tileManager, this, context, poiMarker, false);
            mapViewD.overlays.Add(poioD);

            poiData = new POIProvider(this.context);
            // Stored points are loaded into both overlays through getAllPoints(false), the same
            // call the trip task uses.
            List<POI> stored = poiData.getAllPoints(false);
            for (int i = 0; i < stored.Count; i++)
            {
                poio.addPoint(stored[i]);
                poioD.addPoint(stored[i]);
            }

            this.zSlide = new ZView(this.context, this.mapView, this);
            System.IO.Stream stzs = this.context.Assets.Open("ZSlider.png");
            Bitmap zst = BitmapFactory.DecodeStream(stzs);
            this.zSlide.SetImageBitmap(zst);
            AbsoluteLayout.LayoutParams lpzz = new AbsoluteLayout.LayoutParams(36, 300, 1244, 250);

            this.AddView(this.zSlide, lpzz);


            ImageView iZ = new ImageView(this.context);
            BitmapFactory.Options dd = new BitmapFactory.Options();
            dd.InSampleSize = 1;
            System.IO.Stream stZ = this.context.Assets.Open("TBaseL2.png");
            Bitmap bZ = BitmapFactory.DecodeStream(stZ, null, dd);
            // The bar image is scaled to 430 by 48 to fill its layout box exactly.
            bZ = Bitmap.CreateScaledBitmap(bZ, 430, 48, true);

            iZ.SetImageBitmap(bZ);
            AbsoluteLayout.LayoutParams lpz = new AbsoluteLayout.LayoutParams(430, 48, 875, 0);

            this.AddView(iZ, lpz);

            D3View Dbtn = new D3View(this.context, this.mapViewD);
            dd = new BitmapFactory.Options();
            dd.InSampleSize = 1;
            System.IO.Stream stDbtn = this.context.Assets.Open("D348.png");
            Bitmap bDbtn = BitmapFactory.DecodeStream(stDbtn, null, dd);
            Dbtn.SetImageBitmap(bDbtn);
            AbsoluteLayout.LayoutParams dbtnl = new AbsoluteLayout.LayoutParams(48, 48, 1232, 0);

            this.AddView(Dbtn, dbtnl);

            System.IO.Stream stgps1 = this.context.Assets.Open("gps_on48.png");
            Bitmap bgps1 = BitmapFactory.DecodeStream(stgps1, null, dd);

            System.IO.Stream st_gps0 = this.context.Assets.Open("gps_off48.png");
            Bitmap bgps0 = BitmapFactory.DecodeStream(st_gps0, null, dd);

            System.IO.Stream st_gpsd = this.context.Assets.Open("gps_dis48.png");
            Bitmap bgpsd = BitmapFactory.DecodeStream(st_gpsd, null, dd);

            // Uses the first enabled provider that meets fine accuracy, or the GPS provider when
            // none does, with a 2500 ms and 1 m minimum between updates.
            this.locationListener = new MapViewLocationListener(this.mapView, this);
            LocationManager locationManager = (LocationManager)this.context.GetSystemService(Context.LocationService);

            Criteria criteria = new Criteria();
            criteria.Accuracy = Accuracy.Fine;
            IList<string> acceptableLocationProviders = locationManager.GetProviders(criteria, true);
            
            if (acceptableLocationProviders.Any())
            {
                locationManager.RequestLocationUpdates(acceptableLocationProviders.First(), 2500, 1.0f, locationListener);
            }
            else
            {
                locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 2500, 1.0f, locationListener);
            }

            this.locationListenerD = new MapViewLocationListener(this.mapViewD, this);
            LocationManager locationManagerD = (LocationManager)this.context.GetSystemService(Context.LocationService);

            Criteria criteriaD = new Criteria();
            criteriaD.Accuracy = Accuracy.Fine;
            // The 3D listener's provider list is read from the first location manager; both
            // managers come from the same service.
            IList<string> acceptableLocationProvidersD = locationManager.GetProviders(criteriaD, true);

            if (acceptableLocationProvidersD.Any())
            {
                locationManagerD.RequestLocationUpdates(acceptableLocationProvidersD.First(), 2500, 1.0f, locationListenerD);
            }
            else
            {
                locationManagerD.RequestLocationUpdates(LocationManager.GpsProvider, 2500, 1.0f, locationListenerD);
            }
            
            this.gp = new GPSView(this.context, this.mapView, bgps1, bgps0, bgpsd);
            dd = new BitmapFactory.Options();
            dd.InSampleSize = 1;
            System.IO.Stream stgd = this.context.Assets.Open("gps_dis48.png");
            Bitmap bgd = BitmapFactory.DecodeStream(stgd, null, dd);
            this.gp.SetImageBitmap(bgd);
            AbsoluteLayout.LayoutParams lpg = new AbsoluteLayout.LayoutParams(48, 48, 1174, 0);

            this.AddView(this.gp, lpg);
            this.mapView.SetGPSView(this.gp);


            this.mp = new MPICView(this.context, this);
            dd = new BitmapFactory.Options();
            dd.InSampleSize = 1;
            System.IO.Stream stmp = this.context.Assets.Open("Maps.png");
            Bitmap bmp = BitmapFactory.DecodeStream(stmp, null, dd);
            this.mp.SetImageBitmap(bmp);
            AbsoluteLayout.LayoutParams lpmp = new AbsoluteLayout.LayoutParams(48, 48, 932, 0);

            this.AddView(this.mp, lpmp);

            _progressDialog = new ProgressDialog(act1.ApplicationContext);

            this.rv = new RouteView(this.context, this);
            dd = new BitmapFactory.Options();
            dd.InSampleSize = 1;
            System.IO.Stream stmr = this.context.Assets.Open("Route48.png");
            Bitmap bmr = BitmapFactory.DecodeStream(stmr, null, dd);
            this.rv.SetImageBitmap(bmr);
            AbsoluteLayout.LayoutParams lprr = new AbsoluteLayout.LayoutParams(48, 48, 990, 0);

            this.AddView(this.rv, lprr);

            this.wp = new WPTView(this.context, this);
            dd = new BitmapFactory.Options();
            dd.InSampleSize = 1;
            System.IO.Stream stmpc = this.context.Assets.Open("WayPointC48.png");
            Bitmap bmpc = BitmapFactory.DecodeStream(stmpc, null, dd);
            this.wp.SetImageBitmap(bmpc);
            AbsoluteLayout.LayoutParams lpmpc = new AbsoluteLayout.LayoutParams(48, 48, 1048, 0);

            this.AddView(this.wp, lpmpc);


            // BinocularView receives mHandler as it is at this moment, so SetHandler must run
            // before CreateControls for it to get a handler.
            this.bv = new BinocularView(this.context, mapView, mHandler, this);
            dd = new BitmapFactory.Options();
            dd.InSampleSize = 1;
            System.IO.Stream stbv = this.context.Assets.Open("Binocular48.png");
            Bitmap bbv = BitmapFactory.DecodeStream(stbv, null, dd);
            this.bv.SetImageBitmap(bbv);
            AbsoluteLayout.LayoutParams lpbv = new AbsoluteLayout.LayoutParams(48, 48, 1106, 0);
            
            this.AddView(this.bv, lpbv);

            // Panels start hidden in the area from x 810, y 68 of the reference layout; OnLayout
            // scales their right edges while keeping their widths.
            bpanel = new BinoPanel(context, this);
            AbsoluteLayout.LayoutParams lpInfoBP = new AbsoluteLayout.LayoutParams(440, 290, 810, 68);
            bpanel.Visibility = ViewStates.Invisible;
            this.AddView(bpanel, lpInfoBP);

            mpanel = new MapPanel(context,this);
            AbsoluteLayout.LayoutParams lpInfoMP = new AbsoluteLayout.LayoutParams(420, 330, 810, 68);
            mpanel.Visibility = ViewStates.Invisible;
            this.AddView(mpanel, lpInfoMP);

            this.sp = new ShareView(this.context, this);
            this.sp.SetImageBitmap(BitmapFactory.DecodeStream(this.context.Assets.Open("Share48.png")));
            this.AddView(this.sp, new AbsoluteLayout.LayoutParams(48, 48, 874, 0));

            spanel = new SharePanel(context, this);
            spanel.Visibility = ViewStates.Invisible;
            this.AddView(spanel, new AbsoluteLayout.LayoutParams(450, 370, 810, 68));




            wcoll = new WayPtColl(context, this);
            AbsoluteLayout.LayoutParams lpWcoll = new AbsoluteLayout.LayoutParams(450, MyHeight - 48 - 20 - 20, 810, 68);
            wcoll.Visibility = ViewStates.Invisible;
            this.AddView(wcoll, lpWcoll);
            
            tcoll = new TrackColl(context, this);
            AbsoluteLayout.LayoutParams lptcoll = new AbsoluteLayout.LayoutParams(450, MyHeight - 48 - 20 - 20, 810, 68);
            tcoll.Visibility = ViewStates.Invisible;
            this.AddView(tcoll, lptcoll);
            
            wpanel = new WayPtPanel(context, this);
            AbsoluteLayout.LayoutParams lpInfo = new AbsoluteLayout.LayoutParams(360, 310, 860, 68);
            wpanel.Visibility = ViewStates.Invisible;
            
            this.AddView(wpanel, lpInfo);
            
            trkvC = new TrackViewC(context, this);
            TrackStr1 = "";
            TrackStr2 = "";
            TrackStr1b = "";
            TrackStr2b = "";
            TrackStrsVisible = true;
            TInfoStr = "";
            TInfoVisible = true;
            GeoCodingStr = "";
            GeoCodingVisible = true;
            pView = new PosView(this.context, this);
            pViewD = new PosViewD(this.context, this);

            // TracksOverlay is added second so it lands at overlays[1], the index every cast in
            // this class uses; the position marker follows at index 2.
            TracksOverlay tracko = new TracksOverlay(context, mapView.tileManager, this);
            mapView.overlays.Add(tracko);
            TracksOverlay trackoD = new TracksOverlay(context, mapViewD.tileManager, this);
            mapViewD.overlays.Add(trackoD);

            System.IO.Stream mstr1 = this.context.Assets.Open("rcar48.png");
            Bitmap pMarker = BitmapFactory.DecodeStream(mstr1);
            PositionMarkerOverlay po = new PositionMarkerOverlay(mapView.tileManager, pMarker);
            mapView.overlays.Add(po);

            System.IO.Stream mstrD = this.context.Assets.Open("PosDir48.png");
            Bitmap pMarkerD = BitmapFactory.DecodeStream(mstrD);
            PositionMarkerOverlay poD = new PositionMarkerOverlay(mapViewD.tileManager, pMarkerD);
            mapViewD.overlays.Add(poD);

            // Trip state machine run on each trip tick. With no active trip, ticks with LOCSPEED
            // above TripStartSp count up vStartEndTh and the trip starts once the count exceeds
            // TripStartTh, while a slower tick resets the count. During a trip, ticks below
            // TripEndSp count toward TripEndTh the same way, and steady ticks sample speeds for
            // the average. Example: TripStartTh 3 announces ticks 1, 2 and 3 and starts the trip
            // on tick 4.
            MyTripTimerTask = new AsyncTask<Object, string>()
            {
                Do = (mMap) =>
                {
                    try
                    {

                        if (!((ALTABEX)mMap).TripActive)
                        {
                            if (((ALTABEX)mMap).LOCSPEED > ((ALTABEX)mMap).TripStartSp)
                            {
                                ((ALTABEX)mMap).vStartEndTh += 1;
                                if (((ALTABEX)mMap).vStartEndTh > ((ALTABEX)mMap).TripStartTh)
                                {
                                    ((ALTABEX)mMap).TripActive = true;
                                    ((ALTABEX)mMap).vStartEndTh = 0;
                                    ((ALTABEX)mMap).TInfoStr = "Trip No. " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " Started ...";
                                    ((ALTABEX)mMap).TripStartTime = DateTime.Now;
                                    ((ALTABEX)mMap).StepStart = ((ALTABEX)mMap).TripStartTime;
                                    ((ALTABEX)mMap).TripAvgSpeed = 0;
                                    ((ALTABEX)mMap).TripStartLOC = new Android.Locations.Location("");
                                    ((ALTABEX)mMap).TripStartLOC = ((ALTABEX)mMap).mapView.getGpsLocation();
                                    ((ALTABEX)mMap).TrackSpeeds = new List<float>();
                                    // The new tracks are set on the UI thread, which appends the fixes to them.
                                    ((ALTABEX)mMap).act1.RunOnUiThread(() => {
                                        ((TracksOverlay)((ALTABEX)mMap).mapView.overlays[1]).myTrack = new Track( ((ALTABEX)mMap).TotalTrips + 1, "Trip: " + (((ALTABEX)mMap).TotalTrips + 1).ToString() );
                                        ((ALTABEX)mMap).mapView.Invalidate();
                                        ((TracksOverlay)((ALTABEX)mMap).mapViewD.overlays[1]).myTrack = new Track( ((ALTABEX)mMap).TotalTrips + 1, "Trip: " + (((ALTABEX)mMap).TotalTrips + 1).ToString() );
                                        ((ALTABEX)mMap).mapViewD.Invalidate();
                                    });
                                    // The start place takes the name of the last stored waypoint
                                    // within 0.4 km, in list order. With none nearby, the geocoded
                                    // address becomes a new waypoint that is stored and shown on
                                    // both views, with longitude times latitude as its id.
                                    List<POI> pois = new List<POI>();
                                    pois = ((ALTABEX)mMap).poiData.getAllPoints(false);
                                    Boolean newP = true;
                                    // Default name from the current date and time, replaced by a
                                    // nearby waypoint's name or the geocoded address.
                                    String nam = "WayPoint " + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString();
                                    for (int i = 0; i < pois.Count(); i++)
                                    {
                                        if (Distance.distance(pois[i].latitude, pois[i].longitude, ((ALTABEX)mMap).mapView.gpsLocation.Latitude, ((ALTABEX)mMap).mapView.gpsLocation.Longitude) < 0.4)
                                        {
                                            newP = false;
                                            nam = pois[i].getName();
                                        }
                                    }
                                    if (newP)
                                    {
                                        nam = ((ALTABEX)mMap).GetAddFromPoint(((ALTABEX)mMap).mapView.gpsLocation.Longitude, ((ALTABEX)mMap).mapView.gpsLocation.Latitude);
                                        POI poiN = new POI(((ALTABEX)mMap).mapView.gpsLocation.Longitude * ((ALTABEX)mMap).mapView.gpsLocation.Latitude, nam, ((ALTABEX)mMap).mapView.gpsLocation.Longitude, ((ALTABEX)mMap).mapView.gpsLocation.Latitude, true, nam, "You are near " + nam, "", "");
                                        ((POIOverlay)((ALTABEX)mMap).mapView.overlays[0]).addPoint(poiN);
                                        ((ALTABEX)mMap).poiData.addPOI(poiN.id, poiN.name, poiN.longitude, poiN.latitude, poiN.visible, poiN.alin, poiN.alout, poiN.Phone, poiN.Web);
                                        ((ALTABEX)mMap).mapView.Invalidate();

                                        ((POIOverlay)((ALTABEX)mMap).mapViewD.overlays[0]).addPoint(poiN);
                                        ((ALTABEX)mMap).mapViewD.Invalidate();
                                    }

                                    ((ALTABEX)mMap).TripStartADD = nam;



                                    ((ALTABEX)mMap).SPEAK("Trip Number " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " Started from " + nam);
                                }
                                else
                                {
                                    ((ALTABEX)mMap).SPEAK("Trip Starting Tick " + ((ALTABEX)mMap).vStartEndTh.ToString() + " of " + ((ALTABEX)mMap).TripStartTh.ToString());
                                    ((ALTABEX)mMap).TInfoStr = "Trip No. " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " Starting Tick: " + ((ALTABEX)mMap).vStartEndTh.ToString() + " of " + ((ALTABEX)mMap).TripStartTh.ToString();
                                }
                            }
                            else
                            {
                                // A slow tick after some counting abandons the start and announces
                                // it; with no counting yet nothing is said.
                                if (((ALTABEX)mMap).vStartEndTh > 0)
                                {
                                    ((ALTABEX)mMap).vStartEndTh = 0;
                                    ((ALTABEX)mMap).SPEAK("Trip Number " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " was not Started");
                                    ((ALTABEX)mMap).TInfoStr = "Trip No. " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " was not Started ...";
                                }
                            }
                        }
                        else
                        {
                            if (((ALTABEX)mMap).LOCSPEED < ((ALTABEX)mMap).TripEndSp)
                            {
                                ((ALTABEX)mMap).vStartEndTh += 1;
                                // Ending a trip repeats the naming logic used at the start, writes
                                // myTrack to KML with the start and end names, empties TrackSpeeds
                                // and only then increments TotalTrips.
                                if (((ALTABEX)mMap).vStartEndTh > ((ALTABEX)mMap).TripEndTh)
                                {
                                    ((ALTABEX)mMap).TripActive = false;
                                    ((ALTABEX)mMap).vStartEndTh = 0;
                                    ((ALTABEX)mMap).TInfoStr = "Trip No. " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " Just Ended ...";
                                    List<POI> pois = new List<POI>();
                                    pois = ((ALTABEX)mMap).poiData.getAllPoints(false);
                                    Boolean newP = true;
                                    String nam = "WayPoint " + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString();
                                    for (int i = 0; i < pois.Count(); i++)
                                    {
                                        if (Distance.distance(pois[i].latitude, pois[i].longitude, ((ALTABEX)mMap).mapView.gpsLocation.Latitude, ((ALTABEX)mMap).mapView.gpsLocation.Longitude) < 0.4)
                                        {
                                            newP = false;
                                            nam = pois[i].getName();
                                        }
                                    }
                                    if (newP)
                                    {
                                        nam = ((ALTABEX)mMap).GetAddFromPoint(((ALTABEX)mMap).mapView.gpsLocation.Longitude, ((ALTABEX)mMap).mapView.gpsLocation.Latitude);
                                        POI poiN = new POI(((ALTABEX)mMap).mapView.gpsLocation.Longitude * ((ALTABEX)mMap).mapView.gpsLocation.Latitude, nam, ((ALTABEX)mMap).mapView.gpsLocation.Longitude, ((ALTABEX)mMap).mapView.gpsLocation.Latitude, true, nam, "You are near " + nam, "", "");
                                        ((POIOverlay)((ALTABEX)mMap).mapView.overlays[0]).addPoint(poiN);
                                        ((ALTABEX)mMap).poiData.addPOI(poiN.id, poiN.name, poiN.longitude, poiN.latitude, poiN.visible, poiN.alin, poiN.alout, poiN.Phone, poiN.Web);
                                        ((ALTABEX)mMap).mapView.Invalidate();

                                        ((POIOverlay)((ALTABEX)mMap).mapViewD.overlays[0]).addPoint(poiN);
                                        ((ALTABEX)mMap).mapViewD.Invalidate();
                                    }
                                    ((ALTABEX)mMap).SPEAK("Trip Number " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " Just Ended at " + nam);
                                    KMLIO kml = new KMLIO();
                                    kml.WriteKML(((TracksOverlay)((ALTABEX)mMap).mapView.overlays[1]).myTrack.getTrackPoints(), ((ALTABEX)mMap).TripStartADD, nam, ((ALTABEX)mMap).TripStartTime, ((ALTABEX)mMap).TotalTrips + 1);
                                    ((ALTABEX)mMap).TrackSpeeds = new List<float>();
                                    ((ALTABEX)mMap).TotalTrips = ((ALTABEX)mMap).TotalTrips + 1;


    
                                }
                                else
                                {
                                    ((ALTABEX)mMap).TInfoStr = "Trip No. " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " Ending Tick: " + ((ALTABEX)mMap).vStartEndTh.ToString() + " of " + ((ALTABEX)mMap).TripEndTh.ToString();
                                    ((ALTABEX)mMap).SPEAK(" Trip Ending Tick " + ((ALTABEX)mMap).vStartEndTh.ToString() + " of " + ((ALTABEX)mMap).TripEndTh.ToString());
                                }
                            }
                            else
                            {
                                // A tick back at or above TripEndSp after some end ticks cancels
                                // the ending; otherwise the tick is a normal driving sample.
                                if (((ALTABEX)mMap).vStartEndTh > 0)
                                {
                                    ((ALTABEX)mMap).vStartEndTh = 0;
                                    ((ALTABEX)mMap).SPEAK("Trip Just Continued");
                                    ((ALTABEX)mMap).TInfoStr = "Trip No. " + (((ALTABEX)mMap).TotalTrips + 1).ToString() + " Just Continued ...";
                                }
                                else
                                {
                                    ((ALTABEX)mMap).TrackSpeeds.Add((float)((ALTABEX)mMap).LOCSPEED);
                                    ((ALTABEX)mMap).SpeedReadings = ((ALTABEX)mMap).SpeedReadings + 1;
                                    // Every 7 driving ticks the average is recomputed over all
                                    // recorded speeds.
                                    if (((ALTABEX)mMap).SpeedReadings > 6)
                                    {
                                        ((ALTABEX)mMap).SpeedReadings = 0;
                                        ((ALTABEX)mMap).TripAvgSpeed = 0;
                                        for (int i = 0; i < ((ALTABEX)mMap).TrackSpeeds.Count; i++)
                                        {
                                            ((ALTABEX)mMap).TripAvgSpeed = ((ALTABEX)mMap).TripAvgSpeed + ((ALTABEX)mMap).TrackSpeeds[i];
                                        }
                                        ((ALTABEX)mMap).TripAvgSpeed = ((ALTABEX)mMap).TripAvgSpeed / ((ALTABEX)mMap).TrackSpeeds.Count;
                                    }

                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // The result is not used; Post ignores it.
                    return "";
                },
                Post = (output, err) =>
                {
                    return;
                },
            };


            // Address task run on each address tick: it shows and speaks a new address only when
            // LocStatus is 1, the address differs from GeoCodingStr and the lookup did not fall
            // back to 'Unknown', so an unchanged address is not spoken again.
            MyGeoTimerTask = new AsyncTask<Object, string>()
            {
                Do = (mMap) =>
                {
                    if (((ALTABEX)mMap).mapView.LocStatus == 1)
                    {
                        String poAdd = ((ALTABEX)mMap).GetAddFromPoint(((ALTABEX)mMap).mapView.gpsLocation.Longitude, ((ALTABEX)mMap).mapView.gpsLocation.Latitude);
                        if (((ALTABEX)mMap).GeoCodingStr.CompareTo(poAdd) != 0)
                            if (!poAdd.StartsWith("Unknown"))
                            {
                                ((ALTABEX)mMap).GeoCodingStr = poAdd;
                                ((ALTABEX)mMap).GeoCodingVisible = true;
                                ((ALTABEX)mMap).SPEAK(((ALTABEX)mMap).GeoCodingStr);
                            }
                    }
                    else
                    {
                        ((ALTABEX)mMap).GeoCodingVisible = false;
                    }

                    return "";
                },
                Post = (output, err) =>
                {
                    return;
                },
            };
        }

        public Android.Content.Context context;
        /// <summary>
        /// Set through SetHandler and handed to BinocularView during CreateControls.
        /// </summary>
        private Handler mHandler;
        private Handler mHandlerD;

        public void SetHandler(Handler newTileHandler)
        {
            this.mHandler = newTileHandler;
        }

        public MapView GetMapView()
        {
            return mapView;
        }

        /// <summary>
        /// Message handler given to each map view's tile provider in CreateControls. The message
        /// object is read as an int: -1 redraws the view, 0 and 1 become the first GPS status
        /// argument with 1 as the second in both cases, and any other value does nothing.
        /// </summary>
        public class MapViewHandler : Handler
        {
            private MapView mv;
            private MapViewLocationListener ll;
            private System.Action<Android.OS.Message> handle_message;

            public MapViewHandler(MapView mv)
            {
                this.mv = mv;
            }

            public override void HandleMessage(Android.OS.Message msg)
            {
                           
                if ((int)msg.Obj == -1)
                {
                    this.mv.Invalidate();
                }
                if ((int)msg.Obj == 0)
                {
                    this.mv.SetGPSStatus(0, 1);
                }
                if ((int)msg.Obj == 1)
                {
                    this.mv.SetGPSStatus(1, 1);
                }
            }
        }
        
        /// <summary>
        /// Redraws the main view for any message; its content is ignored.
        /// </summary>
        public void HandlerHandleMessage(Android.OS.Message msg)
        {
            this.InvalidateMapView();
            
        }

        public void InvalidateMapView()
        {
            this.mapView.Invalidate();
        }
        public void InvalidateMapViewD()
        {
            this.mapViewD.Invalidate();
           
        }
        
        /// <summary>
        /// Redraws its map view for any message, whatever it holds.
        /// </summary>
        public class InvalidateHandler : Handler
        {
            private MapView mv;
            private System.Action<Android.OS.Message> handle_message;

            public InvalidateHandler(MapView mv)
            {
                this.mv = mv;
            }
            
            public override void HandleMessage(Android.OS.Message msg)
            {
                
                this.mv.Invalidate();                
            }

        }

        public void HandlerHandleMessageD(Android.OS.Message msg)
        {
            this.InvalidateMapViewD();

        }
        
        /// <summary>
        /// Fetches the address for the current position in the calling thread when LocStatus is 1
        /// and shows it; otherwise it hides the address line.
        /// </summary>
        private void LookUpAddress()
        {
            int Geotimer = 0;
            if (Geotimer == 1)
            {
                GeoTimer = new System.Timers.Timer();
                GeoTimer.Elapsed += new ElapsedEventHandler(GeoTimer_Elapsed);
                GeoTimer.Disposed += new EventHandler(GeoTimer_Disposed);
                GeoTimer.Interval = 10000;
                GeoTimer.Enabled = true;
                GeoTimer.Start();
            }
            if (this.mapView.LocStatus == 1)
            {
                GeoCodingStr = GetAddFromPoint(this.mapView.gpsLocation.Longitude, this.mapView.gpsLocation.Latitude);                
                GeoCodingVisible = true;
            }
            else
            {
                GeoCodingVisible = false;
            }
        }

        /// <summary>
        /// Stops the timers that run: BeginTimers' trip and address timers and the map's _sTimer,
        /// and the older timers where StartTripTimer and LookUpAddress created them.
        /// </summary>
        public void StopTimers()
        {
            // Each timer is disabled before it is stopped, and the null-conditional access skips
            // timers that were never created.
            this.mapView.sTimer?.Enabled = false;
            this.mapViewD.sTimer?.Enabled = false;
            TripTimer?.Enabled = false;
            GeoTimer?.Enabled = false;
            this.mapView.sTimer?.Stop();
            this.mapViewD.sTimer?.Stop();
            TripTimer?.Stop();
            GeoTimer?.Stop();
            this.mapView._sTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _TripTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _GeoTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Same guard as TripTimerWork: a tick is dropped while the address task is still running.
        /// </summary>
        private void GeoTimerWork(Object state)
        {
            if (!MyGeoTimerTask.Running)
            {
                MyGeoTimerTask.Execute(this);
            }
        }

        /// <summary>
        /// Creates the thread-pool timers that drive the trip and address tasks; both fire at once
        /// and then every TripCheckSec and every 10 seconds. It needs CreateControls first, since
        /// the callbacks use the tasks created there. A TripCheckSec of 0 gives a zero period,
        /// which fires the trip timer only once.
        /// </summary>
        public void BeginTimers()
        {
            TimerCallback tcb = this.TripTimerWork;
            _TripTimer = new System.Threading.Timer(tcb, "Z", TimeSpan.Zero, TimeSpan.FromSeconds(TripCheckSec));

            TimerCallback tcbm = this.GeoTimerWork;
            _GeoTimer = new System.Threading.Timer(tcbm, "Z", TimeSpan.Zero, TimeSpan.FromSeconds(10));
            
        }

        public void StartTimers()
        {
            
        }


        public void StartGeoTimer()
        {

        }

        /// <summary>
        /// Disposing the address timer hands over to StartGeoTimer.
        /// </summary>
        private void GeoTimer_Disposed(object sender, EventArgs e)
        {
            StartGeoTimer();
        }

        /// <summary>
        /// Looks up the address for the current position and then disposes the timer, so each
        /// GeoTimer fires once and its Disposed handler calls StartGeoTimer.
        /// </summary>
        private void GeoTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.mapView.LocStatus == 1)
            {
                CtpGglGeo.Core.SpotInfo spotinfo = new CtpGglGeo.Core.SpotInfo();
                spotinfo.LatLng = new CtpGglGeo.Core.SpotLatLng(this.mapView.gpsLocation.Longitude, this.mapView.gpsLocation.Latitude); //this will set both Latitude and Longitude
                CtpGglGeo.Ggl.Geocoder geocoder = new CtpGglGeo.Ggl.Geocoder();
                CtpGglGeo.Ggl.GeoResult geores = geocoder.GetGeoResult(spotinfo);
                if (geores != null)
                    if (geores.Results.Count() > 0)
                    {
                        GeoCodingStr = geores.Results[0].FormattedAddress;
                        GeoCodingVisible = true;
                    }
            }
            else
            {
                GeoCodingVisible = false;
            }
            GeoTimer.Dispose();
        }

        /// <summary>
        /// Small wrapper over BackgroundWorker: Pre gates a run, Do runs on a worker thread with
        /// the input, and Post receives the result and any error when the worker completes. Running
        /// is set at the start of Do and cleared on completion; because it is set on the worker
        /// thread, Execute can still see false just after a start, and the catch around
        /// RunWorkerAsync absorbs the busy exception this can raise.
        /// </summary>
        public class AsyncTask<Tin, Tout>
        {
            public delegate bool PreFunc();
            public delegate Tout DoFunc(Tin input);
            public delegate void PostFunc(Tout output, Exception err);

            public PreFunc Pre { get; set; }
            public DoFunc Do { get; set; }
            public PostFunc Post { get; set; }

            private System.ComponentModel.BackgroundWorker bw;
            public bool Running;

            /// <summary>
            /// Pre defaults to always allowing a run; Do and Post must be assigned before Execute
            /// is called.
            /// </summary>
            public AsyncTask()
            {
                this.Pre = () => { return true; };
                bw = new System.ComponentModel.BackgroundWorker();
                bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            }

            /// <summary>
            /// Clears Running before handing the result and any error to Post.
            /// </summary>
            private void bw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                this.Running = false;
                this.Post((Tout)e.Result, e.Error);
            }

            private void bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
            {
                this.Running = true;
                Tout ret = this.Do((Tin)e.Argument);
                e.Result = ret;
            }

            public void Execute(Tin input)
            {
                if (this.Pre() && !this.Running)
                {
                    try
                    {
                        bw.RunWorkerAsync(input);
                    }
                    catch
                    {
                    }
                }
            }
        }
        
        private void TripTimer_Disposed(object sender, EventArgs e)
        {
            StartTripTimer();
        }

        private void TripTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            TripTimer.Dispose();
        }

        /// <summary>
        /// Builds a timer with an interval of TripCheckSec * 1000 ms, so TripCheckSec 5 gives 5000
        /// ms. Its Elapsed handler disposes it and the Disposed handler calls this method again, so
        /// each period replaces TripTimer with a fresh timer.
        /// </summary>
        public void StartTripTimer()
        {
            TripTimer = new System.Timers.Timer();
            TripTimer.Elapsed += new ElapsedEventHandler(TripTimer_Elapsed);
            TripTimer.Disposed += new EventHandler(TripTimer_Disposed);
            TripTimer.Interval = TripCheckSec*1000; // TripCheckSec seconds
            TripTimer.Enabled = true;
            TripTimer.Start();
        }

        
        public void WriteMyTrackToKML(DateTime dt)
        {
            
           
        }

        public ShareView sp;
        /// <summary>
        /// Only stores the context and activity; the views are built later by CreateControls.
        /// </summary>
        public ALTABEX(Android.Content.Context context, Activity act1)
            : base(context)
        {
            this.act1 = act1;
            this.context = context;
        }

        public ALTABEX.AsyncTask<Object, string> MyTripTimerTask;
        public ALTABEX.AsyncTask<Object, string> MyGeoTimerTask;

        public System.Timers.Timer GeoTimer;
        public System.Threading.Timer _GeoTimer;
        /// <summary>
        /// Counts driving samples since the last average; reset to 0 after each recomputation.
        /// </summary>
        public int SpeedReadings = 0;
        
        /// <summary>
        /// Saves the canvas matrix before the children draw and restores it after, so a transform
        /// left by one pass does not carry into the next.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            
            canvas.Save(Android.Graphics.SaveFlags.Matrix);
            base.DispatchDraw(canvas);
            canvas.Restore();
            
        }

        public MPICView mp;

        public override IViewParent InvalidateChildInParent(int[] location, Rect dirty)
        {
           
            return base.InvalidateChildInParent(location, dirty);
        }

        public Activity act1;
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            return base.DispatchTouchEvent(e);
        }

        private Boolean childrenScaled = false;

        /// <summary>
        /// Scales child positions from the 1280-wide reference layout exactly once, on the first
        /// layout where any scale factor differs from 1. childrenScaled prevents scaling again, which would
        /// compound the factors on every later layout pass.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (childrenScaled == false)
            {
                if ((this.mScaleFactorX != 1) || (this.mScaleFactorY != 1) || (this.dScaleFactorX != 1) || (this.dScaleFactorY != 1))
                {
                    childrenScaled = true;
                    int count = this.ChildCount;
                    for (int i = 0; i < count; i++)
                    {
                        View child = this.GetChildAt(i);
                        AbsoluteLayout.LayoutParams lp = (AbsoluteLayout.LayoutParams)child.LayoutParameters;


                        // Icon-type children have position and size scaled by the main factors,
                        // while MapView is left to the block below. Example: the GPS icon at x
                        // 1174 and 48 wide, with mScaleFactorX 1.5, moves to x 1761 and becomes 72
                        // wide.
                        if ((child.GetType() == typeof(D3View)) || (child.GetType() == typeof(GPSView)) || (child.GetType() == typeof(WPTView)) || (child.GetType() == typeof(RouteView)) || (child.GetType() == typeof(MapView)) || (child.GetType() == typeof(ImageView)) || (child.GetType() == typeof(BinocularView)) || (child.GetType() == typeof(MPICView)) || (child.GetType() == typeof(ZView)) || (child.GetType() == typeof(ImageView)) || (child.GetType() == typeof(ShareView)))
                        {
                            if (child.GetType() != typeof(MapView))
                            {

                                lp.X = (int)(lp.X * this.mScaleFactorX);
                                lp.Y = (int)(lp.Y * this.mScaleFactorY);
                                
                                lp.Width = (int)(lp.Width * this.mScaleFactorX);
                                lp.Height = (int)(lp.Height * this.mScaleFactorY);

                                child.LayoutParameters = lp;

                                this.InvalidateChild(child, new Android.Graphics.Rect( lp.X, lp.Y, lp.X+lp.Width, lp.Y+lp.Height));

                            }
                        }

                        if ((child.GetType() == typeof(MapView)))
                        {
                            // Only the 3D view is moved; the main map keeps its layout params. Its
                            // x is right-aligned 40 pixels from the scaled 1280 edge, so
                            // mScaleFactorX 1.5 and viewWidth 448 give 1920 - 40 - 672 = 1208, and
                            // its width is scaled while SetWidth keeps viewHeight unscaled.
                            if (((MapView)child).ThreeD)
                            {
                                
                                lp.X = (int)((1280 * this.mScaleFactorX - 40) - (((MapView)child).viewWidth * this.mScaleFactorX));
                                lp.Width = (int)(lp.Width * this.mScaleFactorX);
                                lp.Height = (int)(lp.Height * this.mScaleFactorY);

                                child.LayoutParameters = lp;
                                
                                ((MapView)child).SetWidth((int)(((MapView)child).viewWidth * this.mScaleFactorX),((MapView)child).viewHeight);

                                this.InvalidateChild(child, new Android.Graphics.Rect(lp.X, lp.Y, lp.X + lp.Width, lp.Y + lp.Height));

                            }
                        }





                        // Panels keep their width but have their right edge scaled, so they stay
                        // anchored to the scaled right side. Example: a panel at x 810 and 440
                        // wide, with factor 1.5, moves to (810 + 440) × 1.5 − 440 = 1435. Their
                        // own children are then scaled by the d factors.
                        if ((child.GetType() == typeof(WayPtPanel)) || (child.GetType() == typeof(WayPtColl)) || (child.GetType() == typeof(BinoRes)) || (child.GetType() == typeof(MapPanel)) || (child.GetType() == typeof(BinoPanel)) || (child.GetType() == typeof(TrackColl)))
                        {
                            if (child.GetType() != typeof(MapView))
                            {

                                lp.X = (int)(((lp.X + lp.Width) * this.mScaleFactorX) - lp.Width);
                                lp.Y = (int)(lp.Y * this.mScaleFactorY);

                                child.LayoutParameters = lp;

                                this.InvalidateChild(child, new Android.Graphics.Rect(lp.X, lp.Y, lp.X + lp.Width, lp.Y + lp.Height));

                                int count2 = ((AbsoluteLayout)child).ChildCount;
                                for (int j = 0; j < count2; j++)
                                {
                                    View childd = ((AbsoluteLayout)child).GetChildAt(j);
                                    AbsoluteLayout.LayoutParams lpd = (AbsoluteLayout.LayoutParams)childd.LayoutParameters;
                                    lpd.X = (int)(lpd.X  * this.dScaleFactorX);
                                    lpd.Y = (int)(lpd.Y  * this.dScaleFactorY);

                                    lpd.Width = (int)(lpd.Width * this.dScaleFactorX);
                                    lpd.Height = (int)(lpd.Height * this.dScaleFactorY);

                                    childd.LayoutParameters = lpd;
                                    // Only children whose exact type is TextView get a new text
                                    // size, scaled by the smaller d factor, so subclasses keep
                                    // theirs. Example: 20 px with factors 1.5 and 1.2 becomes 24
                                    // px.
                                    if (childd.GetType().Equals(typeof(TextView)))
                                    {
                                        ((TextView)childd).SetTextSize(Android.Util.ComplexUnitType.Px, ((int)(((TextView)childd).TextSize * System.Math.Min(this.dScaleFactorX, this.dScaleFactorY))));
                                    }
                                }
                            }
                        }

                        if ((child.GetType() == typeof(WayPtColl)) || (child.GetType() == typeof(BinoRes)) || (child.GetType() == typeof(TrackColl)))
                        {
                            if (child.GetType() != typeof(MapView))
                            {
                                

                                child.LayoutParameters = lp;

                                this.InvalidateChild(child, new Android.Graphics.Rect(lp.X, lp.Y, lp.X + lp.Width, lp.Y + lp.Height));
                                

                            }
                        }
                    }
                    this.RefreshDrawableState();
                    this.Invalidate();
                    

                }
            }
                
            // The bounds are passed through unchanged.
            base.OnLayout(changed, l, t, r, b);



        }
        
    }
}
