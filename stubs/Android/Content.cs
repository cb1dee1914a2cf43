// Stand-in for the Android host: Android.Content (Context, ContextWrapper, Intent) and
// Android.Content.Res (AssetManager). Every context of a launch is the same device, Host.Current:
// its system services, its assets (the Assets folder beside the running assembly) and its record
// of started activities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.App;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string LocationService = "location";
        public const string SensorService = "sensor";
        public const string NotificationService = "notification";

        /// <summary>The window manager, location manager, sensor manager or notification manager of
        /// the running launch (one of each per launch), or null for any other name.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return Host.Current.GetService(name);
        }

        public virtual Android.Content.Res.AssetManager Assets
        {
            get { return Host.Current.Assets; }
        }

        public virtual Context ApplicationContext
        {
            get { return Host.Current.Application; }
        }

        /// <summary>No other app runs here: the host records the intent (action, data, extras).</summary>
        public virtual void StartActivity(Intent intent)
        {
            Host.Record("intent", intent.Describe());
        }
    }

    public class ContextWrapper : Context
    {
        Context mBase;

        public ContextWrapper(Context @base)
        {
            mBase = @base;
        }

        /// <summary>Set once by the host, as Android's attachBaseContext.</summary>
        internal void AttachBaseContext(Context @base)
        {
            if (mBase == null)
                mBase = @base;
        }

        public Context BaseContext
        {
            get { return mBase; }
        }
    }

    /// <summary>The device itself, the context every wrapper of a launch ends in.</summary>
    internal sealed class DeviceContext : Context
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        const string ActionChooser = "android.intent.action.CHOOSER";
        const string ExtraIntent = "android.intent.extra.INTENT";
        const string ExtraTitle = "android.intent.extra.TITLE";

        string action;
        Android.Net.Uri data;
        string type;
        Type component;
        readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        public Intent() { }

        public Intent(string action, Android.Net.Uri uri)
        {
            this.action = action;
            this.data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            this.component = type;
        }

        public Intent SetAction(string action)
        {
            this.action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            this.type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.RemoveAll(e => e.Key == name);
            extras.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            Intent chooser = new Intent().SetAction(ActionChooser);
            chooser.extras.Add(new KeyValuePair<string, object>(ExtraIntent, target));
            chooser.extras.Add(new KeyValuePair<string, object>(ExtraTitle, title));
            return chooser;
        }

        /// <summary>What the host records: action, data, type, target class and extras.</summary>
        internal string Describe()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(action ?? "");
            if (data != null)
                sb.Append(" data=").Append(data.ToString());
            if (type != null)
                sb.Append(" type=").Append(type);
            if (component != null)
                sb.Append(" class=").Append(component.FullName);
            foreach (KeyValuePair<string, object> e in extras)
            {
                Intent inner = e.Value as Intent;
                sb.Append(' ').Append(e.Key).Append('=').Append(inner != null ? "[" + inner.Describe() + "]" : Convert.ToString(e.Value));
            }
            return sb.ToString();
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets: files of the "Assets" folder beside the running assembly.</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager() { }

        internal static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        /// <summary>Opens an asset for reading; a missing asset throws FileNotFoundException, as on Android.</summary>
        public Stream Open(string fileName)
        {
            string path = Path.Combine(Folder, fileName.Replace('/', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
                throw new FileNotFoundException("Asset not found: " + fileName, fileName);
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
