/*
 * An Android view that draws a tiled web-map around a centre point, pans and pinch-zooms it, and
 * draws overlays and a two-corner selection box on top. It can also draw a tilted version turned
 * by the compass heading. seekLocation holds the centre as longitude in x and latitude in y.
 * fetchTiles passes that centre to TilesManager and asks TilesProvider for the tiles in the
 * visible region. OnDraw turns the centre into a pixel offset, and drawTiles places the cached
 * tiles and overlays by that offset. A one-second timer task and OnSensorChanged share
 * ALTABEX.RedrawDue, so compass changes redraw both map views of ALTABEX at most about once per
 * timer tick.
 */
using System;
using System.IO;
using Android;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.App;
using System.Threading;
using System.Collections.Generic;
using Android.Locations;
using System.Timers;
using GMap.NET;
using GMap.NET.MapProviders;
using Android.Views;
using Android.Database.Sqlite;
using Android.Hardware;
using Android.Text;
using System.Linq;
using System.ComponentModel;


namespace MapFinWeb
{
    /// <summary>
    /// One type serves both as the drawn map and as the compass listener; ALTABEX holds two
    /// instances, mapView and mapViewD, and each may reach into the other through mMap.
    /// </summary>
    public class MapView : View, ISensorEventListener {
        /// <summary>
        /// Latest compass value in degrees, written by OnSensorChanged and used as the camera's Z
        /// rotation in the ThreeD path of drawTiles.
        /// </summary>
        public Double Heading = 0;
        public Bitmap toDisk;
        protected Context context;
        /// <summary>
        /// Sentinel for "no pointer tracked"; mActivePointerId is reset to it on Up and Cancel.
        /// </summary>
        private const int INVALID_POINTER_ID = -1;
        private int mActivePointerId;
        /// <summary>
        /// Both stay -1 until a size is supplied; OnMeasure treats -1 as "let the base class
        /// measure".
        /// </summary>
        public int viewWidth;
        public int viewHeight;
        /// <summary>
        /// Map centre: x is longitude and y is latitude, as calcRatio and lonLatToPixelXY are
        /// called with them in that order.
        /// </summary>
        public PointD seekLocation = null;
        /// <summary>
        /// Pinch scale accumulated by ScaleListener and clamped to 0.1..10; drawTiles turns it into
        /// whole zoom steps when the pinch ends, then resets it to 1.
        /// </summary>
        public float mScaleFactor = 1.0f;
        /// <summary>
        /// Edge of one tile in pixels; the whole map at zoom z is 2^z times this wide.
        /// </summary>
        public int tilesSize = 256;
        public TilesProvider tileProvider = null;
        public TilesManager tileManager = null;
        public TilesManager tileManagerDown = null;
        public ScaleGestureDetector mScaleDetector;
        public Paint pnt;
        /// <summary>
        /// Drag offsets and last positions kept by the raw pointer tracking in the switch of
        /// OnTouchEvent.
        /// </summary>
        public float mPosX;
        public float mPosY;
        public float mLastTouchX;
        public float mLastTouchY;
        public float mLastGestureX;
        public float mLastGestureY;
        /// <summary>
        /// Set to 1 while a pinch is in progress; drawTiles sees 1 with no pinch running, applies
        /// the zoom once and clears it.
        /// </summary>
        public int DoZOOM = 0;
        /// <summary>
        /// Set to 1 by drawTiles on the frame that ends a pinch; OnDraw clears it again before
        /// returning.
        /// </summary>
        public int cZoom = 0;
        protected Paint fontPaint;
        protected Paint bitmapPaint = new Paint();
        protected Paint circlePaint = new Paint();
        /// <summary>
        /// Selects the tilted, heading-rotated drawing, the lower-half clip, and drawing mapViewD's
        /// bMapMap; it also hides the grid background and the GPS toasts.
        /// </summary>
        public bool ThreeD = false;

        /// <summary>
        /// When false, drawTiles returns before drawing tiles, overlays or the selection box.
        /// </summary>
        public Boolean ShowMap=true;
        /// <summary>
        /// When true, each new GPS fix recentres the map through followMarker; the status setters
        /// turn it on or off.
        /// </summary>
        public Boolean autoFollow=true;
        public Location gpsLocation = null;
        protected Bitmap positionMarker = null;
        
        public IMapViewEventListener eventsListener = null;
        public GestureDetector gestureDetector;
        
        public List<MapOverlay> overlays = new List<MapOverlay>();

        /// <summary>
        /// LocStatus 0 means no GPS signal; Status 0 means tracking is off. SetLOCStatus reads
        /// Status to decide autoFollow.
        /// </summary>
        public int LocStatus = 0;
        public int Status = 0;
        /// <summary>
        /// Last finger position for the one-finger pan, in view pixels; starts at (-1,-1).
        /// </summary>
        protected PointD lastTouchPos = new PointD(-1,-1);

        /// <summary>
        /// Optional button whose image shows on, off or no signal.
        /// </summary>
        public GPSView gp = null;

        /// <summary>
        /// Launched once per tick of _sTimer; its only work is to set RedrawDue on mMap.
        /// </summary>
        public AsyncTask<Object, string> MysTimerTask;

        public System.Timers.Timer sTimer=null;
        /// <summary>
        /// The timer that StartSTimer creates.
        /// </summary>
        public System.Threading.Timer _sTimer=null;

        /// <summary>
        /// Asset image scaled to the full width and half the height; in ThreeD mode drawTiles draws
        /// mapViewD's copy over the lower half.
        /// </summary>
        public Bitmap bMapMap=null;
        
        private Handler mHandler;
        
        
        protected override void OnLayout (bool changed,int left,int top,int right,int bottom) {
            base.OnLayout (changed, left, top, right, bottom);
        }
        
        public void SetGPSView(GPSView gp) {
            this.gp = gp;
        }
        
        public void SetThreeD(bool TD) {
            this.ThreeD = TD;
        }
        
        public Bitmap scaledGrid = null;
        
        /// <summary>
        /// Layout-inflation constructor. mMap is still null here, and tileProvider, scaledGrid and
        /// the gesture detectors are not created; drawing and touch handling use those, and the
        /// six-argument constructor sets them.
        /// </summary>
        public MapView (Context context, IAttributeSet attrs) : base (context, attrs) {
            mActivePointerId = INVALID_POINTER_ID;
            viewWidth = viewHeight = -1;
            if (!this.IsInEditMode) {
                tileManager = new TilesManager(tilesSize, viewWidth, viewHeight, mMap);
                tileManager.setZoom(10);
            }
            initPaints ();
        }

        public void Inv() {
            Invalidate();
        }
        
        public void SetHandler(Handler newTileHandler) {
            mHandler = newTileHandler;
        }
        
        /// <summary>
        /// Rescales bMapMap to w by h/2. Any exception, for example from a null bitmap or a size of
        /// zero, is swallowed, and viewWidth is updated either way; viewHeight is left unchanged.
        /// </summary>
        public void SetWidth(int w, int h) {
            try {
                bMapMap = Bitmap.CreateScaledBitmap (bMapMap, w, h / 2, true);
            }
            catch {
            }
            this.viewWidth = w;
        }
        
        /// <summary>
        /// Owner of the shared state this view reads and writes: RedrawDue, the two-corner
        /// selection, panels, the slider and the sibling map view.
        /// </summary>
        public ALTABEX mMap=null;
       
        /// <summary>
        /// canTsX/canTsY get the pinch focus offset from the view centre when a pinch ends;
        /// canScX/canScY end at 1 each time.
        /// </summary>
        public double canScX = 1.0;
        public double canScY = 1.0;
        public int canTsX = 0, canTsY = 0;
        /// <summary>
        /// Main constructor. The order matters: tileProvider and tileManager must exist before
        /// fetchTiles, and the scale detector must exist before any touch or draw. dbTiles and
        /// mMap.mapProvider feed the TilesProvider.
        /// </summary>
        public MapView (Context context, ALTABEX mMap,  Int32 viewWidthZ, Int32 viewHeightZ, Bitmap positionMarker, SQLiteDatabase dbTiles) : base (context) {
            canScX = canScY = 1.0;
            canTsX = canTsY = 0;
            Bitmap.Config conf = Bitmap.Config.Argb8888;
            toDisk = Bitmap.CreateBitmap(viewWidthZ, viewHeightZ, conf);
            this.mMap = mMap;
            Stream ims = context.Assets.Open("Map5.png");

            bMapMap = BitmapFactory.DecodeStream (ims);
            ims.Close ();
            // The decoded asset is replaced by a copy scaled to full width and half height.
            bMapMap = Bitmap.CreateScaledBitmap (bMapMap, viewWidthZ, viewHeightZ / 2, true);

            Stream ims1 = base.Context.Assets.Open ("Grid.png");
            Bitmap bm = BitmapFactory.DecodeStream (ims1);
            ims1.Close ();
            // The grid image is scaled to the 256-pixel tile edge so OnDraw can lay it out cell by
            // cell as a background.
            scaledGrid = Bitmap.CreateScaledBitmap (bm, 256, 256, true);

            // The field starts as null, so a new view centres on longitude 0, latitude 0 until it
            // is moved.
            if (this.seekLocation == null) {
                this.seekLocation = new PointD (0, 0);
            }
            ScaleListener sl = new ScaleListener();
            sl.SetMV(this);
            this.mScaleDetector = new ScaleGestureDetector (base.Context, sl);
            this.context = context;
            this.tileProvider = new TilesProvider (dbTiles, mMap.mapProvider, 5);
            this.viewWidth = viewWidthZ;
            this.viewHeight = viewHeightZ;
            this.positionMarker = positionMarker;
            this.tileManager = new TilesManager(tilesSize, viewWidthZ, viewHeightZ, mMap);
            initPaints ();
            // First tile request, made for the (0,0) centre at the zoom TilesManager starts with.
            fetchTiles ();
            MyGestureListener mgl = new MyGestureListener();
            mgl.SetMV(this, mMap);
            this.gestureDetector = new GestureDetector (context, mgl);


            // The task only sets ALTABEX.RedrawDue, letting the next sensor event trigger a redraw.
            MysTimerTask = new AsyncTask<Object, string>() {
                Do = (mMapz) => {
                    if (!((ALTABEX)mMapz).RedrawDue) {
                        ((ALTABEX)mMapz).RedrawDue = true;
                    }
                    return "";
                },
                Post = (output, err) => {
                    
                }
            };
        }
        /// <summary>
        /// Fires sTimerWork at once (zero delay) and then every 1000 ms on a thread-pool thread;
        /// the "someArg" state is ignored by sTimerWork.
        /// </summary>
        public void StartSTimer()
        {
            _sTimer = new System.Threading.Timer(new TimerCallback(sTimerWork), "someArg", 
                TimeSpan.Zero,TimeSpan.FromMilliseconds(1000));
            
        }
        /// <summary>
        /// Restarts the one-second timer when this handler is invoked.
        /// </summary>
        void sTimer_Disposed(object sender, EventArgs e) {
            StartSTimer();
        }
        /// <summary>
        /// Skips a tick while the previous run is still flagged Running; AsyncTask.Execute checks
        /// the flag as well.
        /// </summary>
        void sTimerWork(Object s) {
            if (!MysTimerTask.Running) {
                MysTimerTask.Execute(mMap);
            }
        }
        void sTimer_Elapsed(object sender, ElapsedEventArgs e) {
            
        }
        /// <summary>
        /// LocStatus 0 turns following off and shows the no-signal image. Any other value shows the
        /// on or off image and sets autoFollow from Status. Every exception is swallowed by the
        /// outer catch; a failure of the unguarded toast in the else branch skips the image and
        /// autoFollow updates without any sign.
        /// </summary>
        public void SetLOCStatus(int LStatus) {
            try {
                this.LocStatus = LStatus;
                if (LocStatus == 0) {
                    this.autoFollow = false;
                    String MessageText = "GPS Signal Unavailable";
                    try {
                        Toast.MakeText(mMap.Context, MessageText, ToastLength.Short).Show();
                    }
                    catch {
                    }
                    if (gp != null) {
                        gp.SetImageBitmap(gp.dis);
                    }
                }
                else {
                    String MessageText = "GPS Active";
                    Toast.MakeText(mMap.Context, MessageText, ToastLength.Short).Show();
                    if (Status == 1) {
                        if (gp != null) {
                            gp.SetImageBitmap(gp.on);
                        }
                        this.autoFollow = true;
                    }
                    else {
                        if (gp != null) {
                            gp.SetImageBitmap(gp.off);
                        }
                        this.autoFollow = false;
                    }
                    
                }
            }
            catch {
            }
 
            
        }
        
        /// <summary>
        /// Background step that sets ALTABEX.RedrawDue and returns no bitmap, as MysTimerTask does.
        /// </summary>
        public abstract class GeoTimerTask: AsyncTask<object, object, Bitmap> {
            protected abstract Bitmap RunInBackground(object mMap);
            protected  Bitmap DoInBackground(object mMap) {
                if (!((ALTABEX)mMap).RedrawDue) {
                    ((ALTABEX)mMap).RedrawDue = true;
                }
                return null;
            }

            protected void onPostExecute(Bitmap result) {
            }
        }
        private void GeoTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            GeoTimerWork();

        }
        private void GeoTimerWork() {

        }
        /// <summary>
        /// Status is stored for SetLOCStatus. The toast appears only when tst is above 0 and ThreeD
        /// is off, so the double-tap path's call with tst 0 is silent. mMap.gp and this.gp are
        /// updated separately, and either may be null.
        /// </summary>
        public void SetGPSStatus(int Status,int tst) {
            this.Status = Status;
            if (Status == 0) {
                this.autoFollow = false;
                String MessageText = "GPS Tracking OFF";
                if (!ThreeD && tst>0) {
                    Toast.MakeText(this.context, MessageText, ToastLength.Short).Show();
                }
                if (gp != null) {
                    gp.SetImageBitmap(gp.off);
                }
                if (mMap.gp != null) {
                    mMap.gp.SetBackgroundColor(Color.Transparent);
                    // The alpha is applied to the background drawable that SetBackgroundColor has
                    // just installed, so it must come after that call.
                    mMap.gp.Background.SetAlpha(90);
                }
            }
            else {
                this.autoFollow = true;
                String MessageText = "GPS Tracking ON";
                if (mMap.gp != null) {
                    try {
                        mMap.gp.SetBackgroundColor(Color.Violet);
                        mMap.gp.Background.SetAlpha(90);
                    }
                    catch {
                    }
                }
                if (!ThreeD && tst > 0) {
                    Toast.MakeText(context, MessageText, ToastLength.Short).Show();
                }
                
                try {
                    if (gp != null) {
                        gp.SetImageBitmap(gp.on);
                    }
                }
                catch {
                }
                
             }
        }

        /// <summary>
        /// A size known from the constructor wins over the parent's measure specs; -1 in either
        /// dimension falls back to normal measuring.
        /// </summary>
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec) {
            if (this.viewWidth != -1 && this.viewHeight != -1) {
                this.SetMeasuredDimension (viewWidth, viewHeight);
            } else {
                base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
            }
        }

        /// <summary>
        /// fontPaint draws text, circlePaint is a translucent fill for the accuracy circle, and pnt
        /// is a wide white stroke.
        /// </summary>
        private void initPaints () {
            this.fontPaint = new Paint ();
            this.fontPaint.Color = Color.DarkGray;
            this.fontPaint.SetShadowLayer (1, 1, 1, Color.Black);
            this.fontPaint.TextSize = 20;
            this.circlePaint.SetARGB (70, 170, 170, 80);
            this.circlePaint.AntiAlias = true;
            
            pnt = new Paint();
            
            pnt.AntiAlias = true;
            pnt.StrokeWidth = 100;
            pnt.SetStyle(Android.Graphics.Paint.Style.Stroke);
            pnt.Color = Color.White;
        }
        
        
        /// <summary>
        /// lock(this) is the same lock drawTiles holds, so centre and tile requests do not change
        /// in the middle of a frame. The centre must be set before getVisibleRegion, which is
        /// computed from it.
        /// </summary>
        public void fetchTiles () {
            lock(this) {

                this.tileManager.setLocation (this.seekLocation.x, this.seekLocation.y);
                Android.Graphics.Rect rect = this.tileManager.getVisibleRegion ();
                this.tileProvider.fetchTiles (rect, this.tileManager.getZoom ());
            }
        }

        /// <summary>
        /// Web-Mercator position as a 0..1 fraction of the map. Longitude 0 and latitude 0 give
        /// (0.5, 0.5); longitude 90 gives x 0.75. Latitude +90 or -90 makes the log argument 0 or
        /// infinite, so y becomes infinite.
        /// </summary>
        public PointD calcRatio (double longitude, double latitude) {
            double x = (longitude + 180) / 360;
            double tmp = Math.Sin(latitude * Math.PI / 180);
            double y = 0.5 - Math.Log((1 + tmp) / (1 - tmp)) / (Math.PI * 4);
            return new PointD (x, y);
        }

        /// <summary>
        /// In design mode only a label is drawn. Otherwise the centre's pixel position at the
        /// current zoom is found and the top-left pixel of the view is derived from it. Example:
        /// zoom 10 gives mapSize 262144; centre (0,0) maps to 131072; a 480x800 view gives an
        /// upper-left of (130832, 130672).
        /// </summary>
        protected override void OnDraw (Android.Graphics.Canvas canvas) {
            base.OnDraw (canvas);
            
            if (this.IsInEditMode) {
                canvas.DrawARGB (0xff, 0xff, 0xff, 0xff);
                String tmp = "MapView: Design Mode";
                Int32 tmpX = (Int32)((canvas.Width / 2f) - (this.fontPaint.MeasureText (tmp) / 2f));
                Int32 tmpY = (Int32)((canvas.Height / 2) - ((this.fontPaint.Descent () + this.fontPaint.Ascent ()) / 2f));
                canvas.DrawText (tmp, tmpX, tmpY, this.fontPaint);
                return;
            }

            PointD tmpRatio = this.calcRatio (this.seekLocation.x, this.seekLocation.y);
            // 2^zoom times 256 fits in Int32 up to zoom 22; at 23 it reaches 2^31.
            Int32 mapSize = ((int)Math.Pow (2, this.tileManager.getZoom ()) * this.tilesSize);
            Android.Graphics.Point zeroZeroPoint = new Android.Graphics.Point ((int)(tmpRatio.x * mapSize), (int)(tmpRatio.y * mapSize));
            Android.Graphics.Point upperLeftPoint = new Android.Graphics.Point ((int)(zeroZeroPoint.X - (this.viewWidth / 2f)), (int)(zeroZeroPoint.Y - (this.viewHeight / 2f)));
            
            // Lays the grid out in up to 12 by 12 cells from the view origin, skipping cells whose
            // top-left lies beyond the view, and none in ThreeD mode.
            for (int i = 0; i < (scaledGrid.Width * 12); i += scaledGrid.Width) {
                for (int j = 0; j < (scaledGrid.Height * 12); j += scaledGrid.Height) {
                    if (i < viewWidth && j < viewHeight && (!ThreeD)) {
                        canvas.DrawBitmap(scaledGrid, i, j, new Paint());
                    }
                }
            }

            this.drawTiles (canvas, upperLeftPoint);
            int try3d = 0;
            if (try3d != 0) {
                canvas.Save();
                Android.Graphics.Camera cam = new Android.Graphics.Camera();
                Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
                cam.Save();
                cam.RotateX(80);
                cam.RotateY(0);
                cam.RotateZ(0);
                cam.GetMatrix(matrix); // Pass this matrix to the Canvas' transformation or to a path
                matrix.PreTranslate(-1 * this.Width / 2, -1 * this.Height / 2);
                matrix.PostTranslate(this.Width / 2, this.Height / 4);
                cam.Restore();
                String tmpZ = "TilesProvider not set";
                Int32 tmpXZ = (Int32)((canvas.Width / 2f) - (this.fontPaint.MeasureText(tmpZ) / 2f));
                Int32 tmpYZ = (Int32)((canvas.Height / 2) - ((this.fontPaint.Descent() + this.fontPaint.Ascent()) / 2f));
                canvas.DrawText(tmpZ, tmpXZ, tmpYZ, this.fontPaint);
                canvas.Concat(matrix);
                canvas.Restore();
            }
            // Clears the flag that drawTiles may have set on this same frame.
            if (cZoom == 1) { cZoom = 0; }
            // The rotation is kept between Save and Restore so it does not affect later drawing on
            // this canvas.
            canvas.Save();
            canvas.Rotate(-145, canvas.Width / 2, canvas.Height/2);
            Paint pnt = new Paint();  
                    
            pnt.StrokeWidth = 100;
            pnt.SetStyle(Android.Graphics.Paint.Style.Stroke);
            pnt.Color = Color.Blue;
            canvas.DrawRect(200,100,200,100,pnt);
            canvas.Restore();
        }

        /// <summary>
        /// Locks are taken in the order this, then tileProvider.tilesLock, and the tile dictionary
        /// is read while both are held. The step order is: pinch scaling or pinch-end zoom, then
        /// the ThreeD camera, tiles, and last overlays and the selection box.
        /// </summary>
        private void drawTiles (Canvas canvas, Android.Graphics.Point offset) {
            lock(this) {
                if (!this.ShowMap) {
                    return;
                }
                System.Collections.Generic.Dictionary<String, Tile>.ValueCollection tiles=null;
                lock (this.tileProvider.tilesLock) {
                    tiles = this.tileProvider.getTiles ().Values;
                    
                    canvas.Save ();

                    // During a pinch the tiles are scaled live about the gesture focus. The first
                    // overlay is hidden and a message with -1 is sent to the tile handler on every
                    // frame of the gesture.
                    if (this.mScaleDetector.IsInProgress) {
                        if (ThreeD) {
                            canvas.ClipRect (new Android.Graphics.Rect (24, (base.Height / 2) + 8 + 3, this.Width - 24, (this.Height - 8) - 3));
                        }
                        canvas.Scale (this.mScaleFactor, this.mScaleFactor, this.mScaleDetector.FocusX, this.mScaleDetector.FocusY);
                        if (this.overlays != null && this.overlays.Count > 0) {
                            this.overlays[0].setVisible(false);
                        }
                        Android.OS.Message dSMSG = new Android.OS.Message();
                        dSMSG.Obj = (Java.Lang.Object)(-1);
                        this.tileProvider.newTileHandler.SendMessage(dSMSG);

                        DoZOOM = 1;
                    }
                    else {
                        // Runs once, on the first frame after a pinch ends, because DoZOOM is
                        // cleared right away.
                        if (DoZOOM == 1) {
                            DoZOOM = 0;
                            cZoom = 1;
                            canvas.Scale(1, 1, this.mScaleDetector.FocusX, this.mScaleDetector.FocusY);
                            // Focus offset from the centre; a focus at (300,500) in a 480x800 view
                            // gives (60,100).
                            canTsX = (int)((double)this.mScaleDetector.FocusX - (base.Width / 2));
                            canTsY = (int)((double)this.mScaleDetector.FocusY - (base.Height / 2));

                            // The accumulated scale becomes whole zoom steps by halving it
                            // while above 1. For example, 2.5 gives two zoomIn calls and 0.3 gives
                            // 1/0.3 ≈ 3.33, so two zoomOut calls. A scale between 0.5 and 2
                            // still counts one step when it is above 1 or its inverse is above 1.
                            double zm = mScaleFactor;
                            if (zm > 1.0) {
                                for (; zm > 1; zm /= 2) {
                                    this.zoomIn();
                                }
                            }
                            else {
                                if (mScaleFactor < 1) {
                                    zm = 1 / (Double)(mScaleFactor);
                                    for (; zm > 1; zm /= 2) {
                                        this.zoomOut();
                                    }
                                }
                            }
                            // Shows the first overlay again, which was hidden for the pinch.
                            if (this.overlays != null && this.overlays.Count > 0) {
                                this.overlays[0].setVisible(true);
                            }
                            Android.OS.Message dSMSG = new Android.OS.Message();
                            dSMSG.Obj = (Java.Lang.Object)(-1);
                            this.tileProvider.newTileHandler.SendMessage(dSMSG);
                            canScX = 1 + zm;
                            canScY = 1 + zm;
                            canScX = canScY = 1;
                            // Resetting the scale makes later frames draw unscaled and makes the
                            // next pinch start from 1.
                            this.mScaleFactor = 1;
                        }
                    }

                    // Clips to the lower half, inset 24 px at the sides and 11 px at top and
                    // bottom, then tilts the plane 70 degrees about X and turns it by Heading.
                    // PreTranslate moves the view centre to the origin before the camera
                    // transform, and PostTranslate puts it at three quarters of the height; a
                    // 480x800 view has its centre (240,400) drawn at (240,600).
                    if (ThreeD) {
                        canvas.ClipRect(new Android.Graphics.Rect(24, (base.Height / 2) + 8 + 3, this.Width - 24, (this.Height - 8) - 3));
                        Android.Graphics.Camera cam = new Android.Graphics.Camera();
                        Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
                        cam.Save();
                        cam.RotateX(70);
                        cam.RotateY(0);
                        cam.RotateZ((float)this.Heading);
                        cam.GetMatrix(matrix); // Pass this matrix to the Canvas' transformation or to a path
                        matrix.PreTranslate(-1 * this.Width / 2, -1 * this.Height / 2);
                        matrix.PostTranslate(this.Width / 2, (3 * this.Height / 4));
                        canvas.Concat(matrix);
                    }
                    // A tile's screen position is its index times the tile size minus the
                    // upper-left offset; tile x 512 at 256 px gives 131072 - 130832 = 240. An
                    // exception on one tile is swallowed so the rest still draw.
                    for (Int32 i = 0; i < tiles.Count; i++) {
                        try {
                            Tile tile = tiles.ElementAt(i);
                            Int32 tileSize = this.tileManager.getTileSize();

                            Int64 x = tile.x * tileSize;
                            Int64 y = tile.y * tileSize;

                            Int64 tmpX = x - offset.X;
                            Int64 tmpY = y - offset.Y;
                            if (tile.img != null) {
                                canvas.DrawBitmap(tile.img, tmpX, tmpY, this.bitmapPaint);
                            }
                        }
                        catch {
                        }
                    }
            
                    // Overlays get the screen position of the map's pixel origin, which is the
                    // view centre minus the centre's map pixel: with a map 262144 px wide and
                    // centre (0,0) on a 480-wide view, mmpX is 240 - 131072 = -130832.
                    if (!this.mScaleDetector.IsInProgress) {
                        PointD tmpRatio2 = this.calcRatio(this.seekLocation.x, this.seekLocation.y);
                        Double mSize = this.tileManager.ZmapSize();
                        Int64 mmpX = (int)(this.viewWidth / 2f - tmpRatio2.x * mSize * this.tilesSize);
                        Int64 mmpY = (int)(this.viewHeight / 2f - tmpRatio2.y * mSize * this.tilesSize);
                        for (Int32 i = 0; i < this.overlays.Count; i++) {
                            this.overlays[i].draw(canvas, (Int32)mmpX, (Int32)mmpY);
                        }

                        if (ThreeD) {
                            mMap.pViewD.Draw(canvas);
                        }
                        // Two-corner selection: state 1 marks the top-left corner, and state 2
                        // marks both corners and outlines the box. Map pixels from lonLatToPixelXY
                        // become screen pixels by adding mmpX/mmpY.
                        if (mMap.twoCActive) {
                            Paint pnt = new Paint();

                            pnt.StrokeWidth = 5;
                            pnt.SetStyle(Android.Graphics.Paint.Style.Stroke);
                            pnt.Color = Color.Black;
                            if (mMap.twoCState >=1) {
                            canvas.DrawCircle(tileManager.lonLatToPixelXY(mMap.TopLeft.x, mMap.TopLeft.y).X + mmpX,
                                              tileManager.lonLatToPixelXY(mMap.TopLeft.x, mMap.TopLeft.y).Y + mmpY, 10, pnt);
                            }
                            if (mMap.twoCState == 2) {
                            canvas.DrawCircle(tileManager.lonLatToPixelXY(mMap.BottomRight.x, mMap.BottomRight.y).X + mmpX,
                                              tileManager.lonLatToPixelXY(mMap.BottomRight.x, mMap.BottomRight.y).Y + mmpY, 10, pnt);
                            }
                            if (mMap.twoCState == 2) {
                                RectF myRect = new RectF(tileManager.lonLatToPixelXY(mMap.TopLeft.x, mMap.TopLeft.y).X + mmpX,
                                    tileManager.lonLatToPixelXY(mMap.TopLeft.x, mMap.TopLeft.y).Y + mmpY,
                                     tileManager.lonLatToPixelXY(mMap.BottomRight.x, mMap.BottomRight.y).X + mmpX,
                                      tileManager.lonLatToPixelXY(mMap.BottomRight.x, mMap.BottomRight.y).Y + mmpY);
                            canvas.DrawRect(myRect, pnt);
                            }
                        }
                        
                        // Restore undoes the Save made before the pinch scaling, clip and camera,
                        // so the half-height image is drawn flat.
                        if (ThreeD) {
                            canvas.Restore();

                            canvas.DrawBitmap(mMap.mapViewD.bMapMap, 0, this.Height / 2, this.bitmapPaint);
                        }
                        else {
                            mMap.pView.Draw(canvas);
                            canvas.Scale(mMap.mScaleFactorX, mMap.mScaleFactorY);
                            mMap.trkvC.Draw(canvas);
                        }
                    }
                }
            }
        }

        public void OnAccuracyChanged (Sensor sensor, SensorStatus accuracy) {
        }
        /// <summary>
        /// values[0] of the sensor event is taken as the heading in degrees. The views are redrawn
        /// only when the one-second timer task has set RedrawDue, which limits redraws to about one per
        /// second.
        /// </summary>
        public void OnSensorChanged (SensorEvent e) {
            Heading = e.Values[0];
            mMap.bearing = (float)Heading;
            if (mMap.RedrawDue) {
                mMap.mapView.Invalidate();
                mMap.mapViewD.Invalidate();
                // RedrawDue is cleared so further sensor events wait for the next timer tick.
                mMap.RedrawDue = false;
            }
        }

        /// <summary>
        /// Draws the GPS marker centred on its pixel, or a 10 px circle without a bitmap. The
        /// accuracy circle's radius is Accuracy divided by calcGroundResolution at the fix's
        /// latitude, so 30 and 0.15 give 200 px. Four text lines are drawn at y 20, 40, 60 and 80.
        /// </summary>
        private void drawMarker (Canvas canvas, Android.Graphics.Point offset) {
            if (this.gpsLocation != null) {
                Android.Graphics.Point pointXY = this.tileManager.lonLatToPixelXY (this.gpsLocation.Longitude, this.gpsLocation.Latitude);
                Int32 x = pointXY.X - offset.X;
                Int32 y = pointXY.Y - offset.Y;
                if (this.positionMarker != null) {
                    canvas.DrawBitmap (this.positionMarker, x - (this.positionMarker.Width / 2), y - (this.positionMarker.Height / 2), this.bitmapPaint);
                } else {
                    canvas.DrawCircle (x, y, 10, this.bitmapPaint);
                }
                Single groundResolution = (Single)this.tileManager.calcGroundResolution (this.gpsLocation.Latitude);
                Single radiusInPx = this.gpsLocation.Accuracy / groundResolution;
                canvas.DrawCircle (x, y, radiusInPx, this.circlePaint);

                Int32 num = 1;
                canvas.DrawText ("lon:" + this.gpsLocation.Longitude, 0, (num++) * 20, this.fontPaint);
                canvas.DrawText ("lat:" + this.gpsLocation.Latitude, 0, (num++) * 20, this.fontPaint);
                canvas.DrawText ("alt:" + this.gpsLocation.Altitude, 0, (num++) * 20, this.fontPaint);
                canvas.DrawText ("Zoom:" + tileManager.getZoom(), 0, (num++) * 20, this.fontPaint);
            }
        }
        /// <summary>
        /// Both detectors see every event first, and every overlay gets onClick for every event,
        /// including moves. When no pinch is running the method returns true from the pan code, so
        /// the switch below runs only while the scale detector reports a pinch in progress.
        /// </summary>
        public override bool OnTouchEvent (MotionEvent mevent) {
            this.gestureDetector.OnTouchEvent (mevent);
            MotionEventActions action = mevent.Action;
            MotionEvent ev = mevent;
            Invalidate ();
            this.mScaleDetector.OnTouchEvent (ev);
            PointD nPoint = new PointD (mevent.GetX (), mevent.GetY ());
            
            Android.Graphics.Point seekP = this.tileManager.lonLatToPixelXY (this.seekLocation.x, this.seekLocation.y);
            // Touch point to lon/lat: the centre's map pixel minus half the view plus the touch
            // offset. Centre pixel (131072,131072), a 480x800 view and a touch at (100,100) give
            // map pixel (130932,130772).
            PointD tmp = this.tileManager.pixelXYToLonLat (seekP.X - viewWidth / 2 + (int)nPoint.x, seekP.Y - viewHeight / 2 + (int)nPoint.y);
            if (this.overlays != null) {
                for (Int32 i = 0; i < this.overlays.Count; i++) {
                    overlays[i].onClick (tmp.x, tmp.y);
                }
            }
            if (!mScaleDetector.IsInProgress) {
                if (action == MotionEventActions.Down) {
                    lastTouchPos.x = (Int32)mevent.GetX ();
                    lastTouchPos.y = (Int32)mevent.GetY ();

                    return true;
                } else if (action == MotionEventActions.Move) {
                    PointD curTouchPos = new PointD (mevent.GetX (), mevent.GetY ());
                    PointD gap = new PointD (curTouchPos.x - lastTouchPos.x, curTouchPos.y - lastTouchPos.y);
                    Android.Graphics.Point xy = this.tileManager.lonLatToPixelXY (this.seekLocation.x, this.seekLocation.y);
                    
                    // The centre moves against the finger: a drag of 50 px to the right moves the
                    // centre 50 map pixels left, so the map follows the finger.
                    Android.Graphics.Point xy1 = new Android.Graphics.Point (xy.X - (Int32)gap.x, xy.Y - (Int32)gap.y);
                    
                    PointD ll = this.tileManager.pixelXYToLonLat (xy1.X, xy1.Y);
                    this.seekLocation = ll;

                    fetchTiles ();
                    Invalidate ();

                    // Storing the current point makes each Move apply only its own delta.
                    lastTouchPos.x = curTouchPos.x;
                    lastTouchPos.y = curTouchPos.y;

                    return true;
                } else {
                    return true;
                }
            }

            if (this.mScaleDetector.IsInProgress) {
                DoZOOM = 1;
            }
            else {
                if (DoZOOM == 1) {
                    cZoom = 0;
                }
            }
            switch (ev.Action & MotionEventActions.Mask) {
            case MotionEventActions.Down: {
                if (!this.mScaleDetector.IsInProgress) {
                    Single tmpX = ev.GetX ();
                    Single tmpY = ev.GetY ();
                    this.mLastTouchX = tmpX;
                    this.mLastTouchY = tmpY;
                    this.mActivePointerId = ev.GetPointerId (0);
                    Invalidate ();
                }
                break;
            }
            case MotionEventActions.PointerDown: {
                if (this.mScaleDetector.IsInProgress) {
                    Single gx = this.mScaleDetector.FocusX;
                    Single gy = this.mScaleDetector.FocusY;
                    this.mLastGestureX = gx;
                    this.mLastGestureY = gy;
                    Invalidate ();
                }
                break;
            }
            case MotionEventActions.Move: {
                if (!this.mScaleDetector.IsInProgress) {
                    Int32 pointerIndex2 = ev.FindPointerIndex (this.mActivePointerId);
                    Single tmpX = ev.GetX (pointerIndex2);
                    Single tmpY = ev.GetY (pointerIndex2);
                    this.mPosX += tmpX - this.mLastTouchX;
                    this.mPosY += tmpY - this.mLastTouchY;
                    Invalidate ();
                    this.mLastTouchX = tmpX;
                    this.mLastTouchY = tmpY;

                } else {
                    Single gx = this.mScaleDetector.FocusX;
                    Single gy = this.mScaleDetector.FocusY;
                    this.mPosX += gx - this.mLastGestureX;
                    this.mPosY += gy - this.mLastGestureY;
                    Invalidate ();
                    this.mLastGestureX = gx;
                    this.mLastGestureY = gy;
                }
                break;
            }
            case MotionEventActions.Up: {
                this.mActivePointerId = INVALID_POINTER_ID;
                break;
            }
            case MotionEventActions.Cancel: {
                this.mActivePointerId = INVALID_POINTER_ID;
                break;
            }
            case MotionEventActions.PointerUp: {
                // The pointer index sits in bits 8 to 15 of the action. If the lifted pointer was
                // the tracked one, tracking passes to the other of the first two pointers; an
                // IllegalArgumentException for a missing pointer is ignored.
                Int32 pointerIndex2 = ((Int32)ev.Action & 0xff00) >> 8;
                Int32 pointerId = ev.GetPointerId (pointerIndex2);
                if (pointerId == this.mActivePointerId) {
                    Int32 i = (pointerIndex2 == 0 ? 1 : 0);
                    this.mLastTouchX = ev.GetX (i);
                    this.mLastTouchY = ev.GetY (i);
                    this.mActivePointerId = ev.GetPointerId (i);
                } else {
                    Int32 i = ev.FindPointerIndex (this.mActivePointerId);
                    try {
                        this.mLastTouchX = ev.GetX (i);
                        this.mLastTouchY = ev.GetY (i);
                    }
                    catch (Java.Lang.IllegalArgumentException) {

                    }
                }
                Invalidate ();
                break;
            }
            }
            return true;
        }

        /// <summary>
        /// Invalidate must be called on the UI thread; postRefresh uses PostInvalidate, which may
        /// be called from other threads.
        /// </summary>
        public void refresh () {
            this.fetchTiles ();
            this.Invalidate ();
        }

        public void postRefresh () {
            this.fetchTiles ();
            this.PostInvalidate ();
        }

        /// <summary>
        /// Copies the fix into the existing seekLocation object, so callers that got it through
        /// getSeekLocation see the new centre.
        /// </summary>
        public void followMarker () {
            if (this.gpsLocation != null) {
                this.seekLocation.x = this.gpsLocation.Longitude;
                this.seekLocation.y = this.gpsLocation.Latitude;
                this.autoFollow = true;
                this.fetchTiles ();
                this.Invalidate ();
            }
        }

        public void zoomIn () {
            this.tileManager.zoomIn ();
            this.onMapZoomChanged ();
        }

        public void zoomOut () {
            this.tileManager.zoomOut ();
            this.onMapZoomChanged ();
        }

        public void onMapZoomChanged () {
            this.fetchTiles ();
            this.Invalidate ();
        }

        public Location getGpsLocation () {
            return this.gpsLocation;
        }

        /// <summary>
        /// Only moves the centre; tiles and drawing update on a later refresh or postRefresh.
        /// </summary>
        public void setSeekLocation (double lon, double lat) {
            this.seekLocation.x = lon;
            this.seekLocation.y = lat;
        }

        public PointD getSeekLocation () {
            return this.seekLocation;
        }

        public void setGpsLocation (Location location) {
            this.setGpsLocation (location.Longitude, location.Latitude, location.Altitude, location.Accuracy);
        }

        /// <summary>
        /// The Location is created lazily with an empty provider name and then reused, its fields
        /// overwritten on each fix.
        /// </summary>
        public void setGpsLocation (double longitude, double latitude, double altitude, Single accuracy) {
            if (this.gpsLocation == null) {
                this.gpsLocation = new Location ("");
            }
            this.gpsLocation.Longitude = longitude;
            this.gpsLocation.Latitude = latitude;
            this.gpsLocation.Altitude = altitude;
            this.gpsLocation.Accuracy = accuracy;
            
            if (this.autoFollow) {
                this.followMarker ();
            }
        }

        public Int32 getZoom () {
            return this.tileManager.getZoom ();
        }

        /// <summary>
        /// Unlike zoomIn and zoomOut, this also moves the zoom slider to the new level.
        /// </summary>
        public void setZoom (Int32 zoom) {
            this.tileManager.setZoom (zoom);
            mMap.zSlide.SetLev(zoom);
            this.onMapZoomChanged ();
        }

        public TilesProvider getTilesProvider () {
            return this.tileProvider;
        }

        public void setTilesProvider (TilesProvider tilesProviderZ) {
            this.tileProvider = tilesProviderZ;
        }

        public void setEventsListener (IMapViewEventListener listener) {
            this.eventsListener = listener;
        }

        /// <summary>
        /// Multiplies each event's scale into the view's factor and clamps it: 1.2 then 1.3 gives
        /// 1.56, and a product of 11 is held at 10.
        /// </summary>
        private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener {
            public MapView mv;
            public void SetMV(MapView mv) {
                this.mv=mv;
            }
            public override bool OnScale (ScaleGestureDetector detector) {
                mv.mScaleFactor *= detector.ScaleFactor;
                mv.mScaleFactor = Math.Max (0.1f, Math.Min (mv.mScaleFactor, 10.0f));

                return true;
            }
        }
        /// <summary>
        /// Background step that sets ALTABEX.RedrawDue and returns no bitmap.
        /// </summary>
        private abstract class sTimerTask:AsyncTask<object,object,Bitmap> {
            protected abstract Bitmap RunInBackground(object mMap);
            protected  Bitmap DoInBackground(object mMap) {
                if (!((ALTABEX)mMap).RedrawDue) {
                    ((ALTABEX)mMap).RedrawDue = true;
                }
                return null;
            }

            protected void onPostExecute(Bitmap result) {
            }
        }

        /// <summary>
        /// Small task runner on BackgroundWorker: Pre gates the start, Do runs on a worker thread
        /// and Post runs on completion. Running is set only once Do starts, so a second Execute
        /// just before that reaches RunWorkerAsync on a busy worker; the InvalidOperationException
        /// it throws is swallowed by Execute.
        /// </summary>
        public class AsyncTask<Tin, Tout> {
            public delegate Tout DoFunc(Tin input);
            public delegate void PostFunc(Tout output, Exception err);
            public delegate bool PreFunc();
            public PreFunc Pre { get; set; }
            public DoFunc Do { get; set; }
            public PostFunc Post { get; set; }
            public Boolean Running = false;
            BackgroundWorker bw;

            public AsyncTask() {
                Pre = () => true;
                bw = new BackgroundWorker();
                bw.DoWork += bw_DoWork;
                bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            }

            void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
                Running = false;
                Post((Tout)e.Result, e.Error);
            }

            void bw_DoWork(object sender, DoWorkEventArgs e) {
                Running = true;
                Tout result = Do((Tin)e.Argument);
                e.Result = result;
            }
            public void Execute(Tin input) {
                try {
                    if (Pre() && !Running) {
                        bw.RunWorkerAsync(input);
                    }
                }
                catch {
                }
            }
        }
        /// <summary>
        /// Turns view-pixel tap positions into geographic points and routes double tap, single tap
        /// and long press to overlays, the waypoint panel and the corner selection.
        /// </summary>
        public class MyGestureListener:GestureDetector.SimpleOnGestureListener {
            private MapView mv;
            private ALTABEX mMap;
            public void SetMV(MapView mv, ALTABEX mMap) {
                this.mv=mv;
                this.mMap=mMap;
            }

            /// <summary>
            /// Same conversion as in OnTouchEvent: the centre's map pixel minus the offset of the
            /// tap from the view centre. The result is used with x as longitude and y as latitude.
            /// </summary>
            public PointD getGeoPoint (double relX, double relY) {
                Android.Graphics.Point cor = new Android.Graphics.Point (mv.viewWidth / 2, mv.viewHeight / 2);
                Android.Graphics.Point cor1 = new Android.Graphics.Point (cor.X - (Int32)relX, cor.Y - (Int32)relY);
                Android.Graphics.Point relP = mv.tileManager.lonLatToPixelXY (mv.seekLocation.x, mv.seekLocation.y);
                relP.X = relP.X - cor1.X;
                relP.Y = relP.Y - cor1.Y;
                PointD clickGeoPoint = mv.tileManager.pixelXYToLatLong (relP.X, relP.Y);
                return clickGeoPoint;
            }

            /// <summary>
            /// Every overlay is asked, even after one has taken the tap. With none taking it, a
            /// waypoint is created: its id is longitude times latitude (10 and 50 give 500). It is
            /// added to the POI data and to overlays[0] of both views, which must be POIOverlay
            /// instances; tracking is turned off silently and the panel is filled in. A name
            /// starting with "Unknown" is replaced by the date and time.
            /// </summary>
            public override bool OnDoubleTap (MotionEvent e) {
                PointD clickGeoPoint = getGeoPoint (e.GetX (), e.GetY ());
                Int32 size = mv.overlays.Count;
                bool haveCaught = false;
                Int32 i2 = 0;
                bool result2 = false;
                for (i2 = 0; i2 < size; i2++) {
                    result2 = mv.overlays[i2].onLongPress (clickGeoPoint.x, clickGeoPoint.y);
                    if (result2) {
                        haveCaught = result2;
                    }
                }
                if (!haveCaught) {
                    Toast.MakeText(mMap.Context, "Creating New WayPoint", ToastLength.Long).Show();
                    string name = mMap.GetAddFromPoint(clickGeoPoint.x, clickGeoPoint.y);
                    if (name.StartsWith("Unknown")) {
                        name = "WayPoint " + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString();
                    }
                    
                    POI npoi = new POI(clickGeoPoint.x * clickGeoPoint.y,name,clickGeoPoint.x,clickGeoPoint.y,true,"You are near "+name, "", "", "");
                    mMap.poiData.addPOI(npoi.getID(), npoi.getName(), npoi.getLongitude(), npoi.getLatitude(), npoi.visible, "You are near " + name, "", "", "");
                    mMap.mapView.SetGPSStatus(0, 0);
                    ((POIOverlay)mMap.mapView.overlays[0]).addPoint(npoi);
                    mMap.mapView.Invalidate();
                    ((POIOverlay)mMap.mapViewD.overlays[0]).addPoint(npoi);
                    mMap.mapViewD.Invalidate();

                    mMap.wpanel.txInfo.Text = "New WayPoint";
                    mMap.wpanel.edPlace.Text = name;
                    mMap.wpanel.txLongV.Text = clickGeoPoint.x.ToString();
                    mMap.wpanel.txLatV.Text = clickGeoPoint.y.ToString();
                    mMap.wpanel.edNear.Text = "";
                    mMap.wpanel.edPhoneNo.Text = "";
                    mMap.wpanel.Lat = clickGeoPoint.y;
                    mMap.wpanel.Long = clickGeoPoint.x;
                    if (mMap.mapView.gpsLocation != null) {
                        // Shows the distance from the current fix with three decimals, followed by
                        // "km".
                        mMap.wpanel.txDistV.Text = String.Format("{0,2:N3}",Distance.distance(mMap.mapView.gpsLocation.Latitude,
                                                     mMap.mapView.gpsLocation.Longitude,
                                                     clickGeoPoint.y, clickGeoPoint.x)) +" km";
                    }
                    else {
                        mMap.wpanel.txDistV.Text = "GPS Inactive";
                    }
                    mMap.Save3DViewState();
                    mMap.wpanel.Visibility = ViewStates.Visible;
                }
                return true;
            }

            /// <summary>
            /// Every overlay gets onClick with the tapped point; OnTouchEvent also sends onClick
            /// for each raw event.
            /// </summary>
            public override bool OnSingleTapConfirmed (MotionEvent e) {
                PointD clickGeoPoint = getGeoPoint (e.GetX (), e.GetY ());
                Int32 size = mv.overlays.Count;
                Int32 i = 0;
                for (i = 0; i < size; i++) {
                    mv.overlays[i].onClick (clickGeoPoint.x, clickGeoPoint.y);
                }
                return true;
            }

            /// <summary>
            /// The state 1 check comes before the state 0 check, so one long press advances the
            /// selection by one step; in the other order, a single press from state 0 would set
            /// both corners. At state 2 presses change nothing until the selection is ended
            /// elsewhere. Outside the selection, the listener and all overlays are told, and their
            /// results are ignored.
            /// </summary>
            public override void OnLongPress (MotionEvent e) {
                if (mMap.twoCActive) {
                    if (mMap.twoCState == 1) {
                        mMap.BottomRight = getGeoPoint(e.GetX(), e.GetY());
                        mMap.twoCState=2;
                        mMap.mapView.Invalidate();
                        mMap.mpanel.tIns.Text="Press 'Done' to Download Map.";
                    }
                    if (mMap.twoCState == 0) {
                        mMap.TopLeft = getGeoPoint(e.GetX(), e.GetY());
                        mMap.twoCState=1;
                        mMap.mapView.Invalidate();
                        mMap.mpanel.tIns.Text="LongPress on map to selet Bottom-Right corner.";
                    }
                    return;
                }
                PointD clickGeoPoint = getGeoPoint (e.GetX (), e.GetY ());
                if (mv.eventsListener != null) {
                    mv.eventsListener.OnLongPress (clickGeoPoint.x, clickGeoPoint.y, e.GetX (), e.GetY ());
                }
                Int32 size = mv.overlays.Count;
                Int32 i = 0;
                bool result2 = false;
                for (i = 0; i < size; i++) {
                    result2 = mv.overlays[i].onLongPress (clickGeoPoint.x, clickGeoPoint.y);
                }
            }

            /// <summary>
            /// Returning false leaves panning to the manual code in OnTouchEvent.
            /// </summary>
            public override bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) {

                return false;        
            }
        }
    }
}
