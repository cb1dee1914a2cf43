// Stand-in for the Android host: Android.Net.Uri, a URI reference kept as the text it was parsed from.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString)
        {
            if (uriString == null) throw new System.ArgumentNullException("uriString");
            return new Uri(uriString);
        }

        public override string ToString() { return text; }
    }
}
