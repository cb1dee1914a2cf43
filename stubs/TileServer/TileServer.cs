// Stand-in for the online tile services (ArcGIS, Bing, Google, OpenStreetMap, Ovi, WikiMapia,
// Yahoo, Yandex) that GMap.NET's providers fetch from: a plain HTTP server on 127.0.0.1
// (System.Net.HttpListener). GET /{provider}/{zoom}/{x}/{y}.png answers a blank 256x256 PNG when
// the provider is one of GMapProviders and the tile lies inside the world at that zoom
// (0 <= x, y < 2^zoom), and 404 otherwise. The setting GMAP_TILE_SERVER names its base URL for the
// providers (default http://127.0.0.1:8089). Run(args) serves on the port given in args[0].
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GMap.NET.MapProviders;

namespace GMap.NET
{
    public class TileServer
    {
        internal const string DefaultBaseUrl = "http://127.0.0.1:8089";

        /// <summary>The base URL the providers use: GMAP_TILE_SERVER, or the default.</summary>
        internal static string BaseUrlSetting
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GMAP_TILE_SERVER");
                return (string.IsNullOrWhiteSpace(url) ? DefaultBaseUrl : url.Trim()).TrimEnd('/');
            }
        }

        HttpListener listener;
        Thread loop;

        /// <summary>"http://127.0.0.1:port" while running.</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Starts serving on 127.0.0.1:port (0 picks a free port) and returns the base URL.</summary>
        public string Start(int port)
        {
            if (listener != null)
                throw new InvalidOperationException("The tile server is already running at " + BaseUrl);
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                HttpListener l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException)
                {
                    l.Close();
                    // A picked port may be taken between picking and listening; pick again.
                    if (port != 0 || attempt >= 5)
                        throw;
                    continue;
                }
                listener = l;
                BaseUrl = "http://127.0.0.1:" + p;
                break;
            }
            HttpListener running = listener;
            loop = new Thread(() => Serve(running)) { IsBackground = true, Name = "TileServer" };
            loop.Start();
            return BaseUrl;
        }

        public void Stop()
        {
            HttpListener l = listener;
            listener = null;
            BaseUrl = null;
            if (l == null)
                return;
            l.Close();
            loop.Join();
        }

        /// <summary>Serves on the port given in args[0] until the process is killed.</summary>
        public static void Run(string[] args)
        {
            if (args == null || args.Length < 1 || !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int port) || port < 0 || port > 65535)
                throw new ArgumentException("usage: tile server PORT (0 picks a free port)");
            TileServer server = new TileServer();
            Console.WriteLine("Tile server at " + server.Start(port));
            Thread.Sleep(Timeout.Infinite);
        }

        static int FreePort()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        static void Serve(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        static void Answer(HttpListenerContext ctx)
        {
            try
            {
                bool found = IsTile(ctx.Request.Url.AbsolutePath);
                ctx.Response.StatusCode = found ? 200 : 404;
                byte[] body = found ? BlankTile.Value : Encoding.UTF8.GetBytes("no such tile\n");
                ctx.Response.ContentType = found ? "image/png" : "text/plain";
                ctx.Response.ContentLength64 = body.Length;
                if (ctx.Request.HttpMethod != "HEAD")
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        /// <summary>True for /{provider}/{zoom}/{x}/{y}.png inside the world at that zoom.</summary>
        internal static bool IsTile(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length != 4 || !parts[3].EndsWith(".png", StringComparison.Ordinal))
                return false;
            if (!GMapProviders.Names.Contains(parts[0]))
                return false;
            if (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int zoom) ||
                !long.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out long x) ||
                !long.TryParse(parts[3].Substring(0, parts[3].Length - 4), NumberStyles.None, CultureInfo.InvariantCulture, out long y))
                return false;
            if (zoom > 62)
                return false;
            long size = 1L << zoom;
            return x < size && y < size;
        }

        static readonly Lazy<byte[]> BlankTile = new Lazy<byte[]>(() => Png(256, 256, 0xF2, 0xEF, 0xE9));

        /// <summary>A PNG of one colour: signature, IHDR, IDAT (zlib), IEND, each chunk with its CRC-32.</summary>
        static byte[] Png(int width, int height, byte r, byte g, byte b)
        {
            byte[] raw = new byte[height * (1 + width * 3)];
            for (int row = 0; row < height; row++)
            {
                int o = row * (1 + width * 3);
                raw[o] = 0; // filter: none
                for (int col = 0; col < width; col++)
                {
                    raw[o + 1 + col * 3] = r;
                    raw[o + 2 + col * 3] = g;
                    raw[o + 3 + col * 3] = b;
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
                zs.Write(raw, 0, raw.Length);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;  // bit depth
            ihdr[9] = 2;  // colour type: RGB
            ihdr[10] = 0; // compression
            ihdr[11] = 0; // filter method
            ihdr[12] = 0; // no interlace
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc32(Crc32(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            BigEndian(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        static void BigEndian(byte[] buf, int offset, uint v)
        {
            buf[offset] = (byte)(v >> 24);
            buf[offset + 1] = (byte)(v >> 16);
            buf[offset + 2] = (byte)(v >> 8);
            buf[offset + 3] = (byte)v;
        }

        /// <summary>CRC-32 (polynomial 0xEDB88320) over buf[offset..offset+count), continuing from crc.</summary>
        static uint Crc32(uint crc, byte[] buf, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return crc;
        }
    }
}
