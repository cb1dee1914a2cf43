// Stand-in for the Android host: the Android.OS types the app calls. External storage is the folder
// named by the setting ANDROID_STORAGE (default: android-sdcard in the temp folder).
using System;
using System.IO;
using System.Text;

namespace Android.OS
{
    public static class Environment
    {
        /// <summary>The external storage folder, created if missing.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                string dir = StoragePath;
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        internal static string StoragePath
        {
            get
            {
                string dir = System.Environment.GetEnvironmentVariable("ANDROID_STORAGE");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "android-sdcard");
                return Path.GetFullPath(dir);
            }
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>Only the base the app's timer tasks derive from; none of them is run.</summary>
    public abstract class AsyncTask<TParams, TProgress, TResult> : Java.Lang.Object
    {
    }

    public sealed class Message : Java.Lang.Object
    {
        public Java.Lang.Object Obj { get; set; }
    }

    /// <summary>
    /// SendMessage hands the message to HandleMessage at once, on the sending thread, one message of
    /// this handler at a time.
    /// </summary>
    public class Handler : Java.Lang.Object
    {
        readonly object dispatching = new object();

        public virtual void HandleMessage(Message msg) { }

        public bool SendMessage(Message msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");
            lock (dispatching) HandleMessage(msg);
            return true;
        }
    }

    public enum ParcelableWriteFlags
    {
    }

    public interface IParcelable
    {
        int DescribeContents();

        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source);

        Java.Lang.Object[] NewArray(int size);
    }

    /// <summary>
    /// A data buffer laid out as Android's: 32-bit little-endian ints; a string is its length in
    /// UTF-16 units (-1 for null), then the units and a 0 unit, padded to 4 bytes.
    /// </summary>
    public sealed class Parcel : Java.Lang.Object
    {
        readonly MemoryStream data = new MemoryStream();

        Parcel() { }

        public static Parcel Obtain() { return new Parcel(); }

        public void SetDataPosition(int pos) { data.Position = pos; }

        public void WriteInt(int val)
        {
            data.Write(BitConverter.GetBytes(val), 0, 4);
        }

        public void WriteString(string val)
        {
            if (val == null) { WriteInt(-1); return; }
            WriteInt(val.Length);
            byte[] units = Encoding.Unicode.GetBytes(val + "\0");
            data.Write(units, 0, units.Length);
            for (int pad = (4 - units.Length % 4) % 4; pad > 0; pad--) data.WriteByte(0);
        }

        /// <summary>Past the end of the data it reads 0, as Android does.</summary>
        public int ReadInt()
        {
            var b = new byte[4];
            int n = data.Read(b, 0, 4);
            return n < 4 ? 0 : BitConverter.ToInt32(b, 0);
        }

        public string ReadString()
        {
            int len = ReadInt();
            if (len < 0) return null;
            int size = (len + 1) * 2;
            if (data.Length - data.Position < size) return null;
            var b = new byte[size];
            data.Read(b, 0, size);
            data.Position += (4 - size % 4) % 4;
            return Encoding.Unicode.GetString(b, 0, len * 2);
        }
    }
}
