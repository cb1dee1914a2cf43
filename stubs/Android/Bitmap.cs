// Stand-in for the Android host: Android.Graphics.Bitmap and BitmapFactory. A bitmap keeps its width,
// height and config but no pixels; BitmapFactory reads the size from PNG or JPEG data and gives null
// for data it can't read, as Android does.
using System;
using System.IO;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        readonly Config config;

        Bitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            if (config == null)
                throw new ArgumentNullException("config");
            Width = width;
            Height = height;
            this.config = config;
        }

        internal static Bitmap Decoded(int width, int height) { return new Bitmap(width, height, Config.Argb8888); }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) { return new Bitmap(width, height, config); }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (src == null)
                throw new NullReferenceException("src is null");
            if (src.Width == dstWidth && src.Height == dstHeight)
                return src;
            return new Bitmap(dstWidth, dstHeight, src.config);
        }

        public override string ToString() { return "Bitmap(" + Width + "x" + Height + ", " + config + ")"; }

        public sealed class Config : Java.Lang.Object
        {
            readonly string name;
            Config(string name) { this.name = name; }
            /// <summary>
            /// Only ARGB_8888 exists in this stub; Android's Bitmap.Config also offers other
            /// configs, such as RGB_565 and ALPHA_8.
            /// </summary>
            public static Config Argb8888 { get; } = new Config("ARGB_8888");
            public override string ToString() { return name; }
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
            /// <summary>Values above 1 shrink each side by the largest power of two not above it.</summary>
            public int InSampleSize { get; set; }
        }

        public static Bitmap DecodeStream(Stream stream) { return DecodeStream(stream, null, null); }

        /// <summary>
        /// outPadding is ignored in this stub; Android fills a non-null Rect with a nine-patch's
        /// padding, or with -1 on each side when there is none.
        /// </summary>
        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
                return null;
            byte[] data;
            try
            {
                MemoryStream ms = new MemoryStream();
                stream.CopyTo(ms);
                data = ms.ToArray();
            }
            catch (IOException)
            {
                return null;
            }
            return Decode(data, 0, data.Length, opts);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || offset < 0 || length < 0 || offset + length > data.Length)
                throw new IndexOutOfRangeException();
            return Decode(data, offset, length, null);
        }

        static Bitmap Decode(byte[] data, int offset, int length, Options opts)
        {
            int width, height;
            // Only PNG and JPEG are sized here, so GIF, BMP or WebP data gives null in this stub,
            // while Android decodes those formats.
            if (!PngSize(data, offset, length, out width, out height) && !JpegSize(data, offset, length, out width, out height))
                return null;
            int sample = 1;
            if (opts != null)
                while (sample * 2 <= opts.InSampleSize)
                    sample *= 2;
            return Bitmap.Decoded(Math.Max(1, width / sample), Math.Max(1, height / sample));
        }

        static int BigEndian32(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        /// <summary>A PNG: the signature, an IHDR chunk first and whole chunks up to IEND.</summary>
        static bool PngSize(byte[] d, int start, int length, out int width, out int height)
        {
            width = height = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            int end = start + length;
            if (length < 8 + 25)
                return false;
            for (int k = 0; k < 8; k++)
                if (d[start + k] != signature[k])
                    return false;
            int i = start + 8;
            if (BigEndian32(d, i) != 13 || d[i + 4] != 'I' || d[i + 5] != 'H' || d[i + 6] != 'D' || d[i + 7] != 'R')
                return false;
            int w = BigEndian32(d, i + 8), h = BigEndian32(d, i + 12);
            if (w <= 0 || h <= 0)
                return false;
            while (i + 12 <= end)
            {
                int chunk = BigEndian32(d, i);
                if (chunk < 0 || (long)i + 12 + chunk > end)
                    return false;
                if (d[i + 4] == 'I' && d[i + 5] == 'E' && d[i + 6] == 'N' && d[i + 7] == 'D')
                {
                    width = w;
                    height = h;
                    return true;
                }
                i += 12 + chunk;
            }
            return false;
        }

        /// <summary>A JPEG: SOI, then marker segments up to a start-of-frame holding the size.</summary>
        static bool JpegSize(byte[] d, int start, int length, out int width, out int height)
        {
            width = height = 0;
            int end = start + length;
            if (length < 4 || d[start] != 0xFF || d[start + 1] != 0xD8)
                return false;
            int i = start + 2;
            while (i + 4 <= end)
            {
                if (d[i] != 0xFF)
                    return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) { i += 2; continue; }
                if (marker == 0xD9 || marker == 0xDA)
                    return false;
                int segment = (d[i + 2] << 8) | d[i + 3];
                if (segment < 2 || i + 2 + segment > end)
                    return false;
                bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (frame)
                {
                    if (segment < 7)
                        return false;
                    height = (d[i + 5] << 8) | d[i + 6];
                    width = (d[i + 7] << 8) | d[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + segment;
            }
            return false;
        }
    }
}
