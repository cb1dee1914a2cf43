/*
 * Base for table adapters. A subclass's makeSchema must set the protected schema field, because
 * the constructor calls it before it builds the helper from that schema. open must run before
 * close, because close uses the db that open assigns.
 */
using Android.Database;
using Android.Content;
using Android.Database.Sqlite;

namespace MapFinWeb
{
    public abstract class DBAdapter
    {

        protected DBSchema schema;
        protected MySQLiteOpenHelper helper;
        protected SQLiteDatabase db;

        protected abstract void makeSchema();

        public DBAdapter(Context context)
        {
            makeSchema();
            helper = new MySQLiteOpenHelper(context, schema, 1);
        }
        public SQLiteDatabase open()
        {
            db = helper.WritableDatabase;
            return db;
        }
        public void close()
        {
            db.Close();
        }
    }
}
