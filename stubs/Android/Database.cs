// Stand-in for the Android host: Android.Database(.Sqlite) and ContentValues on Microsoft.Data.Sqlite.
// An app's private databases live in "<ANDROID_STORAGE>.appdata/databases", beside its external storage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Android.Content;
using Android.Database;
using Microsoft.Data.Sqlite;

namespace Android.Content
{
    /// <summary>Column values for an insert, kept in the order they were put.</summary>
    public sealed class ContentValues : Java.Lang.Object
    {
        /// <summary>
        /// Put order is kept in this stub and becomes the column order of Insert; Android's
        /// ContentValues is backed by a hash map and keeps no order.
        /// </summary>
        internal readonly List<KeyValuePair<string, object>> Values = new List<KeyValuePair<string, object>>();

        void Set(string key, object value)
        {
            for (int i = 0; i < Values.Count; i++)
                if (Values[i].Key == key) { Values[i] = new KeyValuePair<string, object>(key, value); return; }
            Values.Add(new KeyValuePair<string, object>(key, value));
        }

        public void Put(string key, string value) { Set(key, value); }

        public void Put(string key, int value) { Set(key, value); }

        public void Put(string key, double value) { Set(key, value); }

        public void Put(string key, byte[] value) { Set(key, value); }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();

        bool MoveToNext();

        double GetDouble(int columnIndex);

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        byte[] GetBlob(int columnIndex);

        void Close();
    }
}

namespace Android.Database.Sqlite
{
    [Flags]
    public enum DatabaseOpenFlags
    {
        OpenReadwrite = 0x00000000,
        CreateIfNecessary = 0x10000000,
    }

    /// <summary>
    /// This derives from System.Exception in this stub, so a catch of Java.Lang.RuntimeException
    /// misses it; on Android it derives from SQLException and so from RuntimeException.
    /// </summary>
    public class SQLiteException : System.Exception
    {
        public SQLiteException(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>A database file; every call holds the connection's lock, so threads may share it as on Android.</summary>
    public sealed class SQLiteDatabase : Java.Lang.Object
    {
        public interface ICursorFactory
        {
        }

        readonly SqliteConnection connection;

        SQLiteDatabase(SqliteConnection connection) { this.connection = connection; }

        /// <summary>OpenReadwrite needs an existing database file; CreateIfNecessary makes a missing one.</summary>
        public static SQLiteDatabase OpenDatabase(string path, ICursorFactory factory, DatabaseOpenFlags flags)
        {
            // The factory argument is ignored in this stub; Android uses a non-null factory to
            // build the cursors that queries return.
            var csb = new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Mode = (flags & DatabaseOpenFlags.CreateIfNecessary) != 0 ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                // Close really closes the file, as on Android.
                Pooling = false,
            };
            var connection = new SqliteConnection(csb.ToString());
            try
            {
                connection.Open();
                // Android reads the file when it opens it, so a file that is not a database fails here.
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA schema_version";
                    cmd.ExecuteScalar();
                }
            }
            catch (SqliteException e)
            {
                connection.Dispose();
                throw new SQLiteException("cannot open database " + path + ": " + e.Message, e);
            }
            return new SQLiteDatabase(connection);
        }

        public bool IsOpen { get { lock (connection) return connection.State == System.Data.ConnectionState.Open; } }

        /// <summary>PRAGMA user_version, the version SQLiteOpenHelper keeps.</summary>
        internal int Version
        {
            get { lock (connection) using (var cmd = Command("PRAGMA user_version", null)) return Convert.ToInt32(cmd.ExecuteScalar()); }
            set { lock (connection) using (var cmd = Command("PRAGMA user_version = " + value.ToString(CultureInfo.InvariantCulture), null)) cmd.ExecuteNonQuery(); }
        }

        /// <summary>A command with its '?' placeholders numbered and bound, in order, to args.</summary>
        SqliteCommand Command(string sql, object[] args)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = args == null ? sql : NumberPlaceholders(sql);
            if (args != null)
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("?" + (i + 1).ToString(CultureInfo.InvariantCulture), args[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>Turns each bare '?' outside quotes and comments into ?N, numbering as SQLite does.</summary>
        static string NumberPlaceholders(string sql)
        {
            var sb = new StringBuilder(sql.Length + 8);
            int next = 1;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '`' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    int end = sql.IndexOf(close, i + 1);
                    if (end < 0) end = sql.Length - 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    if (end < 0) end = sql.Length - 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length - 1 : end + 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == '?')
                {
                    int j = i + 1;
                    while (j < sql.Length && char.IsAsciiDigit(sql[j])) j++;
                    if (j > i + 1)
                    {
                        int n = int.Parse(sql.Substring(i + 1, j - i - 1), CultureInfo.InvariantCulture);
                        next = Math.Max(next, n + 1);
                        sb.Append(sql, i, j - i);
                        i = j - 1;
                    }
                    else
                        sb.Append('?').Append((next++).ToString(CultureInfo.InvariantCulture));
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        static object[] Unbox(Java.Lang.Object[] bindArgs)
        {
            var args = new object[bindArgs.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = bindArgs[i] == null ? null : bindArgs[i].Value ?? bindArgs[i].ToString();
            return args;
        }

        static SQLiteException Wrap(SqliteException e)
        {
            return new SQLiteException(e.Message, e);
        }

        public void ExecSQL(string sql)
        {
            // Microsoft.Data.Sqlite runs every statement of the text here, while Android's ExecSQL
            // does not support several statements separated by semicolons.
            lock (connection)
                try { using (var cmd = Command(sql, null)) cmd.ExecuteNonQuery(); }
                catch (SqliteException e) { throw Wrap(e); }
        }

        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs)
        {
            // A null bindArgs throws ArgumentNullException in this stub; Android throws
            // IllegalArgumentException.
            if (bindArgs == null) throw new ArgumentNullException("bindArgs");
            lock (connection)
                try { using (var cmd = Command(sql, Unbox(bindArgs))) cmd.ExecuteNonQuery(); }
                catch (SqliteException e) { throw Wrap(e); }
        }

        /// <summary>The new row's id, or -1 when the insert fails (e.g. a constraint), as Android's Insert.</summary>
        public long Insert(string table, string nullColumnHack, ContentValues values)
        {
            var sql = new StringBuilder("INSERT INTO ").Append(table).Append('(');
            object[] args;
            if (values == null || values.Values.Count == 0)
            {
                sql.Append(nullColumnHack).Append(") VALUES (NULL)");
                args = new object[0];
            }
            else
            {
                args = new object[values.Values.Count];
                for (int i = 0; i < args.Length; i++)
                {
                    sql.Append(i > 0 ? "," : "").Append(values.Values[i].Key);
                    args[i] = values.Values[i].Value;
                }
                sql.Append(") VALUES (");
                for (int i = 0; i < args.Length; i++) sql.Append(i > 0 ? ",?" : "?");
                sql.Append(')');
            }
            lock (connection)
            {
                try
                {
                    using (var cmd = Command(sql.ToString(), args)) cmd.ExecuteNonQuery();
                    using (var cmd = Command("SELECT last_insert_rowid()", null)) return (long)cmd.ExecuteScalar();
                }
                catch (SqliteException e)
                {
                    Console.Error.WriteLine("SQLiteDatabase: Error inserting into " + table + ": " + e.Message);
                    return -1;
                }
            }
        }

        /// <summary>The number of rows removed.</summary>
        public int Delete(string table, string whereClause, string[] whereArgs)
        {
            string sql = "DELETE FROM " + table + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            lock (connection)
                try { using (var cmd = Command(sql, whereArgs)) return cmd.ExecuteNonQuery(); }
                catch (SqliteException e) { throw Wrap(e); }
        }

        /// <summary>Runs the query and gives its rows as a cursor (read in full, so it holds no lock).</summary>
        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            var rows = new List<object[]>();
            lock (connection)
            {
                try
                {
                    using (var cmd = Command(sql, selectionArgs))
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            rows.Add(row);
                        }
                }
                catch (SqliteException e) { throw Wrap(e); }
            }
            return new RowsCursor(rows);
        }

        public void Close()
        {
            lock (connection) connection.Dispose();
        }

        /// <summary>Rows in memory; reading a column converts its value as SQLite does.</summary>
        sealed class RowsCursor : Java.Lang.Object, ICursor
        {
            readonly List<object[]> rows;
            int position = -1;

            public RowsCursor(List<object[]> rows) { this.rows = rows; }

            public bool MoveToFirst()
            {
                position = 0;
                return rows.Count > 0;
            }

            public bool MoveToNext()
            {
                if (position < rows.Count) position++;
                return position < rows.Count;
            }

            object Cell(int columnIndex)
            {
                // This stub throws InvalidOperationException with Android's message; Android
                // throws CursorIndexOutOfBoundsException.
                if (position < 0 || position >= rows.Count)
                    throw new InvalidOperationException("Index " + position + " requested, with a size of " + rows.Count);
                return rows[position][columnIndex];
            }

            public string GetString(int columnIndex)
            {
                object v = Cell(columnIndex);
                if (v == null) return null;
                if (v is string s) return s;
                // A BLOB is decoded as UTF-8 text in this stub; Android's cursor throws
                // SQLiteException when a BLOB is read as a string.
                if (v is byte[] b) return Encoding.UTF8.GetString(b);
                if (v is double d) return RealText(d);
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }

            public double GetDouble(int columnIndex)
            {
                object v = Cell(columnIndex);
                if (v == null) return 0;
                if (v is double d) return d;
                if (v is long l) return l;
                // Blob bytes are parsed as a number's text here and in GetInt; Android's cursor
                // throws SQLiteException when a BLOB is read as a number.
                return NumericPrefix(v is byte[] b ? Encoding.UTF8.GetString(b) : v.ToString());
            }

            public int GetInt(int columnIndex)
            {
                object v = Cell(columnIndex);
                if (v == null) return 0;
                if (v is long l) return (int)l;
                if (v is double d) return (int)(long)d;
                return (int)(long)NumericPrefix(v is byte[] b ? Encoding.UTF8.GetString(b) : v.ToString());
            }

            public byte[] GetBlob(int columnIndex)
            {
                object v = Cell(columnIndex);
                if (v == null) return null;
                if (v is byte[] b) return b;
                // An INTEGER or REAL comes back as the bytes of its text in this stub; Android's
                // cursor throws SQLiteException when those types are read as a blob.
                return Encoding.UTF8.GetBytes(GetString(columnIndex));
            }

            public void Close() { rows.Clear(); position = -1; }

            /// <summary>SQLite's "%!.15g" text of a REAL: 15 significant digits, always with a decimal point.</summary>
            static string RealText(double d)
            {
                if (double.IsPositiveInfinity(d)) return "Inf";
                if (double.IsNegativeInfinity(d)) return "-Inf";
                string e = d.ToString("E14", CultureInfo.InvariantCulture);
                int ePos = e.IndexOf('E');
                int exp = int.Parse(e.Substring(ePos + 1), CultureInfo.InvariantCulture);
                if (d != 0 && (exp < -4 || exp >= 15))
                {
                    string mant = WithPoint(e.Substring(0, ePos));
                    return mant + "e" + (exp < 0 ? "-" : "+") + Math.Abs(exp).ToString("00", CultureInfo.InvariantCulture);
                }
                return WithPoint(d.ToString("F" + Math.Max(0, 14 - (d == 0 ? 0 : exp)), CultureInfo.InvariantCulture));
            }

            static string WithPoint(string digits)
            {
                if (digits.Contains(".")) digits = digits.TrimEnd('0');
                return digits.EndsWith(".") ? digits + "0" : digits.Contains(".") ? digits : digits + ".0";
            }

            /// <summary>The longest leading number of the text, as SQLite reads text as a number (0 if none).</summary>
            static double NumericPrefix(string text)
            {
                text = text.Trim();
                for (int len = text.Length; len > 0; len--)
                {
                    double d;
                    if (double.TryParse(text.Substring(0, len), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// Keeps one app database in the app's private data folder; the first WritableDatabase runs OnCreate
    /// (no stored version) or OnUpgrade (an older one) in a transaction, then stores the new version.
    /// </summary>
    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        readonly string name;
        readonly SQLiteDatabase.ICursorFactory factory;
        readonly int version;
        SQLiteDatabase database;

        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            if (version < 1) throw new Java.Lang.IllegalArgumentException("Version must be >= 1, was " + version);
            this.name = name;
            this.factory = factory;
            this.version = version;
        }

        public abstract void OnCreate(SQLiteDatabase db);

        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);

        /// <summary>The app's private database folder, isolated per ANDROID_STORAGE.</summary>
        internal static string DatabasesFolder
        {
            get { return Path.Combine(Android.OS.Environment.StoragePath.TrimEnd('/', '\\') + ".appdata", "databases"); }
        }

        public SQLiteDatabase WritableDatabase
        {
            get
            {
                lock (this)
                {
                    if (database != null && database.IsOpen) return database;
                    Directory.CreateDirectory(DatabasesFolder);
                    // The context plays no part in the path in this stub, and a null name fails in
                    // Path.Combine, whereas Android opens an in-memory database for a null name.
                    var db = SQLiteDatabase.OpenDatabase(Path.Combine(DatabasesFolder, name), factory, DatabaseOpenFlags.CreateIfNecessary);
                    try
                    {
                        int stored = db.Version;
                        if (stored != version)
                        {
                            if (stored > version)
                                throw new SQLiteException("Can't downgrade database from version " + stored + " to " + version, null);
                            db.ExecSQL("BEGIN EXCLUSIVE");
                            try
                            {
                                if (stored == 0) OnCreate(db);
                                else OnUpgrade(db, stored, version);
                                db.Version = version;
                                db.ExecSQL("COMMIT");
                            }
                            catch
                            {
                                db.ExecSQL("ROLLBACK");
                                throw;
                            }
                        }
                    }
                    catch
                    {
                        db.Close();
                        throw;
                    }
                    database = db;
                    return db;
                }
            }
        }
    }
}
