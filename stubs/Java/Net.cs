// Stand-in for the Android host: the Java.Net types the app calls. URL connections do a real HTTP
// request through System.Net.Http; NetworkInterface and InetAddress list this machine's real addresses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Java.IO;
using Java.Util;

namespace Java.Net
{
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message) { }
    }

    public class SocketTimeoutException : Java.IO.IOException
    {
        public SocketTimeoutException(string message) : base(message) { }
    }

    /// <summary>
    /// Only NotFound is named here, unlike Android's HttpStatus, which names the common status
    /// codes; ResponseCode still yields any other code, as an unnamed enum value.
    /// </summary>
    public enum HttpStatus
    {
        NotFound = 404,
    }

    public class URL : Java.Lang.Object
    {
        readonly Uri uri;

        /// <summary>Throws MalformedURLException without a protocol or for one Java has no handler for.</summary>
        public URL(string spec)
        {
            if (spec == null) throw new MalformedURLException("null spec");
            Uri u;
            if (!Uri.TryCreate(spec.Trim(), UriKind.Absolute, out u))
                throw new MalformedURLException((spec.Contains(":") ? "invalid URL: " : "no protocol: ") + spec);
            switch (u.Scheme)
            {
                case "http": case "https": case "ftp": case "file": case "jar": break;
                default: throw new MalformedURLException("unknown protocol: " + u.Scheme);
            }
            uri = u;
        }

        public URLConnection OpenConnection()
        {
            // A file, ftp or jar URL throws IOException here, unlike Java, whose openConnection
            // returns a connection for each of these schemes.
            if (uri.Scheme != "http" && uri.Scheme != "https")
                throw new Java.IO.IOException("protocol not served here: " + uri.Scheme);
            return new HttpURLConnection(uri);
        }

        public override string ToString() { return uri.OriginalString; }
    }

    public abstract class URLConnection : Java.Lang.Object
    {
        /// <summary>Milliseconds; 0 waits forever.</summary>
        public int ConnectTimeout { get; set; }

        /// <summary>Milliseconds allowed for each read; 0 waits forever.</summary>
        public int ReadTimeout { get; set; }

        public abstract void Connect();

        public abstract Stream InputStream { get; }
    }

    public class HttpURLConnection : URLConnection
    {
        static readonly Dictionary<int, HttpClient> clients = new Dictionary<int, HttpClient>();

        readonly Uri uri;
        HttpResponseMessage response;

        internal HttpURLConnection(Uri uri)
        {
            this.uri = uri;
            RequestMethod = "GET";
        }

        /// <summary>
        /// Any string is accepted here, and a value set after Connect has no effect because Connect
        /// returns early; Java's setRequestMethod throws ProtocolException for a method it doesn't
        /// know or once connected.
        /// </summary>
        public string RequestMethod { get; set; }

        /// <summary>One client per connect timeout, so connections are pooled as Android pools them.</summary>
        static HttpClient ClientFor(int connectTimeout)
        {
            lock (clients)
            {
                HttpClient c;
                if (!clients.TryGetValue(connectTimeout, out c))
                {
                    var handler = new SocketsHttpHandler();
                    if (connectTimeout > 0) handler.ConnectTimeout = TimeSpan.FromMilliseconds(connectTimeout);
                    c = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
                    clients[connectTimeout] = c;
                }
                return c;
            }
        }

        /// <summary>Sends the request and waits for the status line and headers.</summary>
        public override void Connect()
        {
            if (response != null) return;
            var request = new HttpRequestMessage(new HttpMethod(RequestMethod), uri);
            // The wait for the answer is bounded by both timeouts, as connecting and then reading are in Java.
            int limit = ConnectTimeout > 0 && ReadTimeout > 0 ? ConnectTimeout + ReadTimeout : 0;
            // When only ReadTimeout is set, limit is 0 and the wait for the status line and
            // headers has no bound, whereas in Java the read timeout alone already bounds that
            // wait.
            using (var cts = limit > 0 ? new CancellationTokenSource(limit) : new CancellationTokenSource())
            {
                try
                {
                    response = ClientFor(ConnectTimeout)
                        .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    throw new SocketTimeoutException("timeout");
                }
                catch (HttpRequestException e) when (e.InnerException is TimeoutException || e.InnerException is OperationCanceledException)
                {
                    throw new SocketTimeoutException("connect timed out");
                }
                catch (HttpRequestException e)
                {
                    throw new Java.IO.IOException(e.Message);
                }
            }
        }

        public HttpStatus ResponseCode
        {
            get { Connect(); return (HttpStatus)(int)response.StatusCode; }
        }

        /// <summary>The body; for an error status (400 and up) it throws, as Java does.</summary>
        public override Stream InputStream
        {
            get
            {
                Connect();
                int code = (int)response.StatusCode;
                // Android throws FileNotFoundException for any status of 400 or more; this stub
                // throws a plain IOException that names the code and the URL.
                if (code >= 400) throw new Java.IO.IOException("HTTP " + code + ": " + uri);
                return new ReadTimeoutStream(response, ReadTimeout);
            }
        }

        /// <summary>Applies the read timeout to every read, throwing SocketTimeoutException when it passes.</summary>
        sealed class ReadTimeoutStream : Stream
        {
            readonly HttpResponseMessage response;
            readonly Stream body;
            readonly int timeout;

            public ReadTimeoutStream(HttpResponseMessage response, int timeout)
            {
                this.response = response;
                this.timeout = timeout;
                body = response.Content.ReadAsStream();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                using (var cts = timeout > 0 ? new CancellationTokenSource(timeout) : new CancellationTokenSource())
                {
                    try { return body.ReadAsync(buffer, offset, count, cts.Token).GetAwaiter().GetResult(); }
                    catch (OperationCanceledException) { throw new SocketTimeoutException("Read timed out"); }
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing) { body.Dispose(); response.Dispose(); }
                base.Dispose(disposing);
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }

    /// <summary>A network interface of this machine.</summary>
    public sealed class NetworkInterface : Java.Lang.Object
    {
        readonly System.Net.NetworkInformation.NetworkInterface nic;

        NetworkInterface(System.Net.NetworkInformation.NetworkInterface nic) { this.nic = nic; }

        public static IEnumeration NetworkInterfaces
        {
            get
            {
                var list = new List<Java.Lang.Object>();
                foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                    list.Add(new NetworkInterface(nic));
                return new ListEnumeration(list);
            }
        }

        public IEnumeration InetAddresses
        {
            get
            {
                var list = new List<Java.Lang.Object>();
                foreach (var a in nic.GetIPProperties().UnicastAddresses)
                    list.Add(new InetAddress(a.Address, nic.Name));
                return new ListEnumeration(list);
            }
        }
    }

    public class InetAddress : Java.Lang.Object
    {
        readonly System.Net.IPAddress address;
        readonly string interfaceName;

        internal InetAddress(System.Net.IPAddress address, string interfaceName)
        {
            this.address = address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address;
            this.interfaceName = interfaceName;
        }

        public bool IsLoopbackAddress
        {
            get { return System.Net.IPAddress.IsLoopback(address); }
        }

        /// <summary>Java's text form: dotted IPv4, or eight uncompressed hex groups for IPv6 with "%interface" when scoped.</summary>
        public string HostAddress
        {
            get
            {
                if (address.AddressFamily != AddressFamily.InterNetworkV6) return address.ToString();
                byte[] b = address.GetAddressBytes();
                var groups = new string[8];
                for (int i = 0; i < 8; i++) groups[i] = ((b[2 * i] << 8) | b[2 * i + 1]).ToString("x");
                string text = string.Join(":", groups);
                return address.ScopeId != 0 ? text + "%" + interfaceName : text;
            }
        }

        public override string ToString() { return "/" + HostAddress; }
    }

    sealed class ListEnumeration : Java.Lang.Object, IEnumeration
    {
        readonly List<Java.Lang.Object> items;
        int next;

        public ListEnumeration(List<Java.Lang.Object> items) { this.items = items; }

        public bool HasMoreElements { get { return next < items.Count; } }

        public Java.Lang.Object NextElement()
        {
            // Java's nextElement throws NoSuchElementException at the end; this stub throws
            // InvalidOperationException.
            if (next >= items.Count) throw new InvalidOperationException("no more elements");
            return items[next++];
        }
    }
}
