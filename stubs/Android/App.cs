// Stand-in for the Android host: Android.App (Activity, Application, ProgressDialog, Notification,
// NotificationManager, PendingIntent). The host entry (Host.cs) creates the activity and drives its
// life cycle; notifications are recorded where the host example and tests read them.
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    /// <summary>The application object of a launch, what ApplicationContext gives.</summary>
    public class Application : ContextWrapper
    {
        public Application() : base(null) { }
    }

    public class Activity : ContextWrapper
    {
        public Activity() : base(null) { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        internal void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }

        internal void PerformStart() { OnStart(); }

        internal void PerformResume() { OnResume(); }

        public virtual void SetContentView(View view)
        {
            SetContentView(view, null);
        }

        /// <summary>Makes the view the window's root; it fills the display whatever its params say.</summary>
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            if (@params != null)
                view.LayoutParameters = @params;
            Host.Current.SetRoot(view);
        }

        /// <summary>Runs the action now on the UI thread, or queues it for the UI thread from any other.</summary>
        public void RunOnUiThread(Action action)
        {
            Host.Current.Post(action);
        }
    }

    public class ProgressDialog : Java.Lang.Object
    {
        public ProgressDialog(Context context) { }
    }

    public enum PendingIntentFlags
    {
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent() { }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent();
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal readonly string TickerText;
        internal string ContentTitle;
        internal string ContentText;

        public Notification(int icon, string tickerText, long when)
        {
            TickerText = tickerText;
        }

        public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
        {
            ContentTitle = contentTitle;
            ContentText = contentText;
        }
    }

    /// <summary>The status bar: each notification is recorded as "notification" with its title and text.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager() { }

        public void Notify(string tag, int id, Notification notification)
        {
            string text = notification.ContentText ?? notification.TickerText;
            Host.Record("notification", notification.ContentTitle != null ? notification.ContentTitle + ": " + text : text);
        }
    }
}
