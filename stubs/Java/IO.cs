// Stand-in for the Android host: the Java.IO types the app calls, on System.IO. The object streams
// write and read Java's serialization stream: its header, then primitive data in big-endian block-data records.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Java.IO
{
    /// <summary>
    /// Provides the file, stream and exception types for the app: ObjectOutputStream buffers
    /// primitive writes into block-data records of at most 1024 bytes, and ObjectInputStream reads
    /// them back one byte at a time across record boundaries, skipping resets.
    /// </summary>
    public interface ISerializable
    {
    }

    public class IOException : System.Exception
    {
        public IOException() { }

        public IOException(string message) : base(message) { }
    }

    public class EOFException : IOException
    {
        public EOFException() { }
    }

    /// <summary>A path name, normalized as Java does (no repeated or trailing separators).</summary>
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname)
        {
            if (pathname == null) throw new ArgumentNullException("pathname");
            path = Normalize(pathname);
        }

        public File(string parent, string child)
        {
            if (child == null) throw new ArgumentNullException("child");
            path = parent == null ? Normalize(child) : Normalize(Normalize(parent) + "/" + child);
        }

        static string Normalize(string p)
        {
            var sb = new StringBuilder(p.Length);
            foreach (char c in p)
                if (c != '/' || sb.Length == 0 || sb[sb.Length - 1] != '/')
                    sb.Append(c);
            if (sb.Length > 1 && sb[sb.Length - 1] == '/') sb.Length--;
            return sb.ToString();
        }

        public string Name
        {
            get { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }
        }

        public bool Exists()
        {
            return System.IO.File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>Creates this folder and missing parents; false if it already exists or can't be made.</summary>
        public bool Mkdirs()
        {
            if (Exists()) return false;
            try { Directory.CreateDirectory(path); return true; }
            catch (System.Exception) { return false; }
        }

        /// <summary>Deletes a file or an empty folder; false if there is none or it can't be deleted.</summary>
        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); return true; }
                if (Directory.Exists(path)) { Directory.Delete(path, false); return true; }
            }
            catch (System.Exception) { }
            return false;
        }

        /// <summary>Creates an empty file; false if it exists, IOException if its folder is missing.</summary>
        public bool CreateNewFile()
        {
            try
            {
                using (new FileStream(path, FileMode.CreateNew, FileAccess.Write)) { }
                return true;
            }
            catch (DirectoryNotFoundException) { throw new IOException("No such file or directory"); }
            catch (System.IO.IOException)
            {
                if (Exists()) return false;
                throw new IOException("Cannot create " + path);
            }
        }

        /// <summary>The folder's entries, or null if this is not a readable folder.</summary>
        public File[] ListFiles()
        {
            if (!Directory.Exists(path)) return null;
            try
            {
                var names = new List<string>(Directory.EnumerateFileSystemEntries(path));
                // Entries come out sorted by ordinal name here, while Java's listFiles promises no
                // order.
                names.Sort(StringComparer.Ordinal);
                var files = new File[names.Count];
                for (int i = 0; i < files.Length; i++)
                    files[i] = new File(path, System.IO.Path.GetFileName(names[i]));
                return files;
            }
            catch (System.Exception) { return null; }
        }

        public override string ToString() { return path; }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly FileStream stream;

        public FileOutputStream(string name)
        {
            try { stream = new FileStream(name, FileMode.Create, FileAccess.Write); }
            catch (System.Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                // Any failure to open gives a plain IOException here, where Java throws
                // FileNotFoundException, a subclass of IOException.
                throw new IOException(name + ": " + e.Message);
            }
        }

        public void Write(byte[] buffer, int byteOffset, int byteCount)
        {
            stream.Write(buffer, byteOffset, byteCount);
        }

        public void Close()
        {
            stream.Dispose();
        }
    }

    public class ByteArrayOutputStream : Java.Lang.Object
    {
        readonly MemoryStream buffer = new MemoryStream();

        public void Write(byte[] buffer, int offset, int len)
        {
            lock (this.buffer) this.buffer.Write(buffer, offset, len);
        }

        public void Flush() { }

        public byte[] ToByteArray()
        {
            lock (buffer) return buffer.ToArray();
        }

        /// <summary>As in Java, closing has no effect: the bytes stay readable.</summary>
        public void Close() { }
    }

    /// <summary>Writes Java's object stream: the header, then primitive data in block-data records.</summary>
    public class ObjectOutputStream : Java.Lang.Object
    {
        const int MaxBlockSize = 1024;
        readonly Stream output;
        readonly MemoryStream block = new MemoryStream();

        public ObjectOutputStream(Stream output)
        {
            this.output = output;
            // STREAM_MAGIC, STREAM_VERSION
            output.Write(new byte[] { 0xAC, 0xED, 0x00, 0x05 }, 0, 4);
        }

        void Put(byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                if (block.Length == MaxBlockSize) Drain();
                block.WriteByte(b);
            }
        }

        /// <summary>Writes the buffered data as one TC_BLOCKDATA (up to 255 bytes) or TC_BLOCKDATALONG record.</summary>
        void Drain()
        {
            int len = (int)block.Length;
            if (len == 0) return;
            if (len <= 0xFF)
            {
                output.WriteByte(0x77);
                output.WriteByte((byte)len);
            }
            else
            {
                output.WriteByte(0x7A);
                output.Write(BigEndian(len), 0, 4);
            }
            output.Write(block.GetBuffer(), 0, len);
            block.SetLength(0);
        }

        static byte[] BigEndian(int v)
        {
            return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        public void WriteInt(int val)
        {
            Put(BigEndian(val));
        }

        public void WriteDouble(double val)
        {
            long bits = BitConverter.DoubleToInt64Bits(double.IsNaN(val) ? double.NaN : val);
            Put(BigEndian((int)(bits >> 32)));
            Put(BigEndian((int)bits));
        }

        public void WriteBoolean(bool val)
        {
            Put(new byte[] { (byte)(val ? 1 : 0) });
        }

        /// <summary>Java's modified UTF-8 with a two-byte length; more than 65535 bytes is refused.</summary>
        public void WriteUTF(string str)
        {
            if (str == null) throw new NullReferenceException("WriteUTF of null");
            var bytes = new List<byte>(str.Length + 2);
            foreach (char c in str)
            {
                if (c >= 0x0001 && c <= 0x007F)
                    bytes.Add((byte)c);
                else if (c <= 0x07FF)
                {
                    bytes.Add((byte)(0xC0 | (c >> 6)));
                    bytes.Add((byte)(0x80 | (c & 0x3F)));
                }
                else
                {
                    bytes.Add((byte)(0xE0 | (c >> 12)));
                    bytes.Add((byte)(0x80 | ((c >> 6) & 0x3F)));
                    bytes.Add((byte)(0x80 | (c & 0x3F)));
                }
            }
            if (bytes.Count > 0xFFFF) throw new IOException("encoded string too long: " + bytes.Count + " bytes");
            Put(new byte[] { (byte)(bytes.Count >> 8), (byte)bytes.Count });
            Put(bytes.ToArray());
        }

        public void Flush()
        {
            Drain();
            output.Flush();
        }

        public void Close()
        {
            Flush();
            output.Dispose();
        }
    }

    /// <summary>Reads what ObjectOutputStream wrote; reading past the data throws EOFException.</summary>
    public class ObjectInputStream : Java.Lang.Object
    {
        readonly Stream input;
        int blockLeft;

        public ObjectInputStream(Stream input)
        {
            this.input = input;
            byte[] header = ReadRaw(4);
            // A wrong header gives a plain IOException here, where Java throws
            // StreamCorruptedException.
            if (header[0] != 0xAC || header[1] != 0xED || header[2] != 0x00 || header[3] != 0x05)
                throw new IOException("invalid stream header");
        }

        int RawByte()
        {
            int b = input.ReadByte();
            if (b < 0) throw new EOFException();
            return b;
        }

        byte[] ReadRaw(int n)
        {
            var bytes = new byte[n];
            for (int i = 0; i < n; i++) bytes[i] = (byte)RawByte();
            return bytes;
        }

        /// <summary>The next byte of primitive data, opening the next block-data record when one ends.</summary>
        int DataByte()
        {
            while (blockLeft == 0)
            {
                int tc = RawByte();
                if (tc == 0x77) blockLeft = RawByte();
                else if (tc == 0x7A)
                {
                    byte[] l = ReadRaw(4);
                    blockLeft = (l[0] << 24) | (l[1] << 16) | (l[2] << 8) | l[3];
                }
                else if (tc == 0x79) continue; // TC_RESET
                else throw new EOFException(); // an object, not primitive data
            }
            blockLeft--;
            return RawByte();
        }

        public int ReadInt()
        {
            int v = 0;
            for (int i = 0; i < 4; i++) v = (v << 8) | DataByte();
            return v;
        }

        public double ReadDouble()
        {
            long hi = (uint)ReadInt();
            long lo = (uint)ReadInt();
            return BitConverter.Int64BitsToDouble((hi << 32) | lo);
        }

        public bool ReadBoolean()
        {
            return DataByte() != 0;
        }

        public string ReadUTF()
        {
            int len = (DataByte() << 8) | DataByte();
            var bytes = new byte[len];
            for (int i = 0; i < len; i++) bytes[i] = (byte)DataByte();
            var sb = new StringBuilder(len);
            int p = 0;
            while (p < len)
            {
                int a = bytes[p];
                if (a < 0x80) { sb.Append((char)a); p += 1; }
                else if ((a & 0xE0) == 0xC0)
                {
                    // Malformed bytes give a plain IOException here, where Java's readUTF throws
                    // UTFDataFormatException.
                    if (p + 1 >= len || (bytes[p + 1] & 0xC0) != 0x80) throw new IOException("malformed input around byte " + p);
                    sb.Append((char)(((a & 0x1F) << 6) | (bytes[p + 1] & 0x3F)));
                    p += 2;
                }
                else if ((a & 0xF0) == 0xE0)
                {
                    if (p + 2 >= len || (bytes[p + 1] & 0xC0) != 0x80 || (bytes[p + 2] & 0xC0) != 0x80)
                        throw new IOException("malformed input around byte " + p);
                    sb.Append((char)(((a & 0x0F) << 12) | ((bytes[p + 1] & 0x3F) << 6) | (bytes[p + 2] & 0x3F)));
                    p += 3;
                }
                else throw new IOException("malformed input around byte " + p);
            }
            return sb.ToString();
        }

        public void Close()
        {
            input.Dispose();
        }
    }
}
