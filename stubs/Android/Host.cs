// Stand-in for the Android host: the host entry that launches an activity on a 1280x800 display,
// hands it the user's input and keeps what the device showed or said. For the host example and tests only.
// A launch gets a new Host (Host.Current): its services (window, location, sensor, notification),
// its clock (milliseconds of uptime, which the touches' event times and the gesture timeouts run
// on), the work posted to its UI thread (the thread that launched), the last frame drawn and the records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Hardware;
using Android.Locations;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Host
    {
        public const int DisplayWidth = 1280;
        public const int DisplayHeight = 800;

        /// <summary>The device of the running launch.</summary>
        public static Host Current = new Host();

        /// <summary>What the device showed or said, in order: kind ("toast", "speech", "notification", "intent") and text.</summary>
        public readonly List<KeyValuePair<string, string>> Records = new List<KeyValuePair<string, string>>();

        public static void Record(string kind, string text)
        {
            lock (Current.Records)
                Current.Records.Add(new KeyValuePair<string, string>(kind, text));
        }

        sealed class Timer
        {
            internal long Due;
            internal long Seq;
            internal Action Action;
        }

        readonly object sync = new object();
        readonly List<Timer> timers = new List<Timer>();
        readonly Queue<Action> posted = new Queue<Action>();
        long timerSeq;
        long now = 1000;
        Thread uiThread = Thread.CurrentThread;
        volatile bool layoutRequested = true, drawRequested = true;
        View root;
        Canvas lastFrame;
        readonly AssetManager assets = new AssetManager();
        Application application;
        Java.Lang.Object windowManager, notificationManager, locationManager, sensorManager;

        // ---- what the contexts and views of the launch use ----

        internal Java.Lang.Object GetService(string name)
        {
            lock (sync)
            {
                switch (name)
                {
                    case Context.WindowService: return windowManager ?? (windowManager = new WindowManager());
                    case Context.NotificationService: return notificationManager ?? (notificationManager = new NotificationManager());
                    case Context.LocationService: return locationManager ?? (locationManager = new LocationManager());
                    case Context.SensorService: return sensorManager ?? (sensorManager = new SensorManager());
                    default: return null;
                }
            }
        }

        internal AssetManager Assets
        {
            get { return assets; }
        }

        internal Application Application
        {
            get
            {
                lock (sync)
                {
                    if (application == null)
                    {
                        application = new Application();
                        application.AttachBaseContext(new DeviceContext());
                    }
                    return application;
                }
            }
        }

        internal void RequestDraw() { drawRequested = true; }

        internal void RequestLayout() { layoutRequested = true; }

        internal void SetRoot(View view)
        {
            root = view;
            layoutRequested = drawRequested = true;
        }

        /// <summary>Runs the action at once on the UI thread; from another thread, queues it for the UI thread.</summary>
        internal void Post(Action action)
        {
            if (Thread.CurrentThread == uiThread)
                action();
            else
                lock (posted) posted.Enqueue(action);
        }

        /// <summary>Queues the action to run on the UI thread after the current layout.</summary>
        internal void PostAfterLayout(Action action)
        {
            lock (posted) posted.Enqueue(action);
        }

        /// <summary>Runs the action when the clock reaches the time; gives a token to cancel it.</summary>
        internal object Schedule(long at, Action action)
        {
            Timer t = new Timer { Due = at, Action = action };
            lock (timers)
            {
                t.Seq = timerSeq++;
                timers.Add(t);
            }
            return t;
        }

        internal void Cancel(object token)
        {
            if (token == null)
                return;
            lock (timers) timers.Remove((Timer)token);
        }

        // ---- the host entry ----

        /// <summary>Launches the activity class on a new device: Host.Current is reset, the activity is
        /// created and gets OnCreate(null), OnStart and OnResume, and its root is laid out and drawn.</summary>
        public static Host Launch(Type activityType)
        {
            Host host = new Host();
            Current = host;
            Activity a = (Activity)Activator.CreateInstance(activityType);
            a.AttachBaseContext(new DeviceContext());
            a.PerformCreate(null);
            a.PerformStart();
            a.PerformResume();
            host.Frame();
            return host;
        }

        public static Host Launch<T>() where T : Activity
        {
            return Launch(typeof(T));
        }

        /// <summary>The root view (what the activity gave SetContentView).</summary>
        public View Root
        {
            get { return root; }
        }

        /// <summary>The last frame drawn: its Calls hold what was drawn.</summary>
        public Canvas LastFrame
        {
            get { return lastFrame; }
        }

        /// <summary>Runs the work posted to the UI thread, lays the root out on the display if asked
        /// (measure, then OnLayout down the tree) and draws it if anything changed. Gives the frame.</summary>
        public Canvas Frame()
        {
            RunPosted();
            for (int pass = 0; pass < 4 && layoutRequested; pass++)
            {
                layoutRequested = false;
                LayoutRoot();
                drawRequested = true;
                RunPosted();
            }
            if (root != null && (drawRequested || lastFrame == null))
            {
                drawRequested = false;
                Canvas canvas = new Canvas(Bitmap.CreateBitmap(DisplayWidth, DisplayHeight, Bitmap.Config.Argb8888));
                root.Draw(canvas);
                lastFrame = canvas;
            }
            return lastFrame;
        }

        void LayoutRoot()
        {
            if (root == null)
                return;
            ViewGroup.LayoutParams lp = root.LayoutParameters;
            int w = MeasureSpecs.Child(MeasureSpecs.Make(DisplayWidth, MeasureSpecs.Exactly), lp != null ? lp.Width : ViewGroup.LayoutParams.MatchParent);
            int h = MeasureSpecs.Child(MeasureSpecs.Make(DisplayHeight, MeasureSpecs.Exactly), lp != null ? lp.Height : ViewGroup.LayoutParams.MatchParent);
            root.Measure(w, h);
            root.Layout(0, 0, root.MeasuredWidthInternal, root.MeasuredHeightInternal);
        }

        void RunPosted()
        {
            while (true)
            {
                Action a;
                lock (posted)
                {
                    if (posted.Count == 0)
                        return;
                    a = posted.Dequeue();
                }
                a();
            }
        }

        /// <summary>Moves the clock to the time, running the gesture timeouts that fall due on the way.</summary>
        void AdvanceTo(long time)
        {
            while (true)
            {
                Timer next;
                lock (timers)
                {
                    next = timers.Where(t => t.Due <= time).OrderBy(t => t.Due).ThenBy(t => t.Seq).FirstOrDefault();
                    if (next != null)
                        timers.Remove(next);
                }
                if (next == null)
                    break;
                if (next.Due > now)
                    now = next.Due;
                next.Action();
                Frame();
            }
            if (time > now)
                now = time;
        }

        /// <summary>Lets the time pass, on the device's clock and in real time, while the UI thread
        /// runs what is posted to it and draws.</summary>
        public void Wait(int milliseconds)
        {
            long end = now + milliseconds;
            DateTime realEnd = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (true)
            {
                AdvanceTo(Math.Min(end, now + 20));
                Frame();
                TimeSpan left = realEnd - DateTime.UtcNow;
                if (now >= end && left <= TimeSpan.Zero)
                    break;
                if (left > TimeSpan.Zero)
                    Thread.Sleep(left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
            }
        }

        bool Touch(MotionEvent e)
        {
            AdvanceTo(e.EventTime);
            Frame();
            bool taken = root != null && root.DispatchTouchEvent(e);
            Frame();
            return taken;
        }

        MotionEvent Event(long downTime, MotionEventActions action, params float[] xy)
        {
            int n = xy.Length / 2;
            int[] ids = new int[n];
            float[] xs = new float[n], ys = new float[n];
            for (int i = 0; i < n; i++)
            {
                ids[i] = i;
                xs[i] = xy[2 * i];
                ys[i] = xy[2 * i + 1];
            }
            return new MotionEvent(downTime, now, (int)action, ids, xs, ys);
        }

        void At(long time)
        {
            AdvanceTo(time);
        }

        /// <summary>A finger down and up (50 ms) at x,y; then the double-tap timeout passes, so a single tap is confirmed.</summary>
        public void Tap(float x, float y)
        {
            DownUp(x, y);
            At(now + GestureDetector.DoubleTapTimeout + 50);
            Frame();
        }

        /// <summary>Two taps at x,y, the second 150 ms after the first.</summary>
        public void DoubleTap(float x, float y)
        {
            long first = now;
            DownUp(x, y);
            At(first + 150);
            Tap(x, y);
        }

        /// <summary>A finger down at x,y and up 50 ms later.</summary>
        void DownUp(float x, float y)
        {
            long down = now;
            Touch(Event(down, MotionEventActions.Down, x, y));
            At(down + 50);
            Touch(Event(down, MotionEventActions.Up, x, y));
        }

        /// <summary>A finger held still at x,y for a second, then lifted.</summary>
        public void LongPress(float x, float y)
        {
            long down = now;
            Touch(Event(down, MotionEventActions.Down, x, y));
            At(down + 1000);
            Touch(Event(down, MotionEventActions.Up, x, y));
            Frame();
        }

        /// <summary>A finger down at x1,y1, moved in steps (16 ms apart) to x2,y2, and lifted there.</summary>
        public void Drag(float x1, float y1, float x2, float y2, int steps = 10)
        {
            long down = now;
            Touch(Event(down, MotionEventActions.Down, x1, y1));
            for (int i = 1; i <= steps; i++)
            {
                At(now + 16);
                float f = (float)i / steps;
                Touch(Event(down, MotionEventActions.Move, x1 + (x2 - x1) * f, y1 + (y2 - y1) * f));
            }
            At(now + 16);
            Touch(Event(down, MotionEventActions.Up, x2, y2));
            Frame();
        }

        /// <summary>Two fingers, level with each other about cx,cy, spread from one span to another
        /// in steps (16 ms apart): a span that grows zooms in, one that shrinks zooms out.</summary>
        public void Pinch(float cx, float cy, float fromSpan, float toSpan, int steps = 10)
        {
            long down = now;
            float h = fromSpan / 2;
            Touch(Event(down, MotionEventActions.Down, cx - h, cy));
            At(now + 10);
            Touch(Event(down, MotionEventActions.PointerDown + (1 << 8), cx - h, cy, cx + h, cy));
            for (int i = 1; i <= steps; i++)
            {
                At(now + 16);
                h = (fromSpan + (toSpan - fromSpan) * i / steps) / 2;
                Touch(Event(down, MotionEventActions.Move, cx - h, cy, cx + h, cy));
            }
            At(now + 16);
            Touch(Event(down, MotionEventActions.PointerUp + (1 << 8), cx - h, cy, cx + h, cy));
            At(now + 16);
            Touch(Event(down, MotionEventActions.Up, cx - h, cy));
            Frame();
        }

        /// <summary>Types the text into the text view shown at x,y (it replaces the text there), as the
        /// keyboard does. Gives false when no text view is shown there.</summary>
        public bool Type(float x, float y, string text)
        {
            ShownView v = At<TextView>(x, y);
            if (v == null)
                return false;
            Type((TextView)v.View, text);
            return true;
        }

        /// <summary>Types the text into the view (it replaces the text there), as the keyboard does.</summary>
        public void Type(TextView view, string text)
        {
            view.Text = text;
            Frame();
        }

        /// <summary>Picks the item with the text in the spinner shown at x,y, as the user does in its
        /// drop-down list. Gives false when there is no spinner there or no such item.</summary>
        public bool Choose(float x, float y, string item)
        {
            ShownView v = At<Spinner>(x, y);
            if (v == null)
                return false;
            Spinner s = (Spinner)v.View;
            IAdapter a = s.Adapter;
            for (int i = 0; a != null && i < a.Count; i++)
            {
                if (a.GetItem(i).ToString() == item)
                {
                    s.SetSelection(i);
                    Frame();
                    return true;
                }
            }
            return false;
        }

        ShownView At<T>(float x, float y) where T : View
        {
            return Shown().LastOrDefault(v => v.View is T && x >= v.Left && x < v.Left + v.Width && y >= v.Top && y < v.Top + v.Height);
        }

        /// <summary>The device's location service (the app's LocationManager).</summary>
        public LocationManager LocationManager
        {
            get { return (LocationManager)GetService(Context.LocationService); }
        }

        /// <summary>The device's sensor service (the app's SensorManager).</summary>
        public SensorManager SensorManager
        {
            get { return (SensorManager)GetService(Context.SensorService); }
        }

        /// <summary>A GPS fix (speed in m/s, bearing in degrees), handed to the app's location
        /// listeners through the location service; then the UI thread runs and draws.</summary>
        public void Gps(double latitude, double longitude, float speed = 0, float bearing = 0, double altitude = 0, float accuracy = 5)
        {
            Location fix = new Location(LocationManager.GpsProvider);
            fix.Latitude = latitude;
            fix.Longitude = longitude;
            fix.Speed = speed;
            fix.Bearing = bearing;
            fix.Altitude = altitude;
            fix.Accuracy = accuracy;
            LocationManager.SetTestProviderLocation(LocationManager.GpsProvider, fix);
            Frame();
        }

        /// <summary>Switches the GPS provider off or on (the listeners hear of it).</summary>
        public void GpsEnabled(bool enabled)
        {
            LocationManager.SetTestProviderEnabled(LocationManager.GpsProvider, enabled);
            Frame();
        }

        /// <summary>Orientation sensor values in degrees (azimuth, pitch, roll), handed to the app's
        /// sensor listeners through the sensor service.</summary>
        public void Orientation(float azimuth, float pitch = 0, float roll = 0)
        {
            SensorManager.SetTestSensorValues(SensorType.Orientation, azimuth, pitch, roll);
            Frame();
        }

        /// <summary>The records of one kind ("toast", "speech", "notification", "intent"), in order.</summary>
        public List<string> Recorded(string kind)
        {
            lock (Records)
                return Records.Where(r => r.Key == kind).Select(r => r.Value).ToList();
        }

        /// <summary>A view shown on the screen: its type, its text (for text views) and the part of the
        /// screen it shows in.</summary>
        public sealed class ShownView
        {
            public readonly View View;
            public readonly string Type;
            public readonly string Text;
            public readonly int Left, Top, Width, Height;
            public readonly int Depth;

            internal ShownView(View view, string text, int left, int top, int width, int height, int depth)
            {
                View = view;
                Type = view.GetType().Name;
                Text = text;
                Left = left;
                Top = top;
                Width = width;
                Height = height;
                Depth = depth;
            }

            public float CenterX { get { return Left + Width / 2f; } }
            public float CenterY { get { return Top + Height / 2f; } }

            public override string ToString()
            {
                return new string(' ', 2 * Depth) + Type + (Text != null ? " \"" + Text + "\"" : "") + " at " + Left + "," + Top + " " + Width + "x" + Height;
            }
        }

        /// <summary>The views shown on the display, in drawing order (parents before children): visible,
        /// with visible parents, and with some part inside their parents and the screen.</summary>
        public List<ShownView> Shown()
        {
            Frame();
            List<ShownView> list = new List<ShownView>();
            if (root != null)
                Collect(root, 0, 0, 0, 0, DisplayWidth, DisplayHeight, 0, list);
            return list;
        }

        static void Collect(View v, int x, int y, int clipL, int clipT, int clipR, int clipB, int depth, List<ShownView> list)
        {
            if (v.Visibility != ViewStates.Visible)
                return;
            int l = Math.Max(clipL, x), t = Math.Max(clipT, y);
            int r = Math.Min(clipR, x + v.Width), b = Math.Min(clipB, y + v.Height);
            if (r <= l || b <= t)
                return;
            TextView tv = v as TextView;
            list.Add(new ShownView(v, tv != null ? tv.ShownText : null, l, t, r - l, b - t, depth));
            ViewGroup g = v as ViewGroup;
            if (g == null)
                return;
            foreach (View child in g.Children)
                Collect(child, x + child.Left, y + child.Top - v.ScrollYInternal, l, t, r, b, depth + 1, list);
        }
    }
}
