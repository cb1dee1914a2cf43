// Stand-in for the Android host: Org.Apache.Http.Conn.Util.InetAddressUtils, as shipped in Android's Apache HTTP classes.
using System.Text.RegularExpressions;

namespace Org.Apache.Http.Conn.Util
{
    public sealed class InetAddressUtils
    {
        static readonly Regex IPv4 = new Regex(
            @"^(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]?[0-9])(\.(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]?[0-9])){3}\z", RegexOptions.CultureInvariant);

        InetAddressUtils() { }

        /// <summary>True for four dotted decimal parts of 0 to 255 each.</summary>
        public static bool IsIPv4Address(string input)
        {
            return input != null && IPv4.IsMatch(input);
        }
    }
}
