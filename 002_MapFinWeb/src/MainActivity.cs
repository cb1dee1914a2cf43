using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using Android.Views;

namespace MapFinWeb
{
    /// <summary>
    /// The launcher. It builds the ALTABEX screen for the display, prepares the storage folders and
    /// the world tile database on first run, and sets the maps, speech and timers going.
    /// </summary>
    [Activity(Label = "MapFinWeb", MainLauncher = true)]
    public class MainActivity : Activity
    {
        private ALTABEX mMap;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IWindowManager window = BaseContext.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = window.DefaultDisplay;

            mMap = new ALTABEX(this, this);
            // The flat map fills the display; the rest is laid out for 1280x800 and scaled.
            mMap.ScreenWidth = mMap.MyWidth = display.Width;
            mMap.ScreenHeight = mMap.MyHeight = display.Height;
            mMap.mScaleFactorX = mMap.dScaleFactorX = display.Width / 1280f;
            mMap.mScaleFactorY = mMap.dScaleFactorY = display.Height / 800f;

            // A trip is checked every 5 s: it starts after more than 3 checks above 15 km/h and
            // ends after more than 6 checks below 5 km/h.
            mMap.TripCheckSec = 5;
            mMap.TripStartTh = 3;
            mMap.TripEndTh = 6;
            mMap.TripStartSp = 15;
            mMap.TripEndSp = 5;
            // Starts on the first online source, which the map panel lists first.
            mMap.mapType = 1;

            mMap.mTts = new TextToSpeech(this, mMap);

            String root = Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay";
            if (!File.Exists(root + "/Maps/world.sqlitedb"))
            {
                Directory.CreateDirectory(root + "/Maps");
                Directory.CreateDirectory(root + "/Trips");
                using (Stream asset = Assets.Open("World.sqlitedb"))
                using (FileStream world = File.Create(root + "/Maps/world.sqlitedb"))
                {
                    asset.CopyTo(world);
                }
            }

            mMap.CreateControls();
            mMap.LoadMap();
            SetContentView(mMap);
            mMap.BeginTimers();
            mMap.mapView.StartSTimer();
        }
    }
}
