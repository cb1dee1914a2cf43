/*
 * Runs the schema's CREATE TABLE when the database, named after the schema, is first created. On a
 * version change it drops the table and creates it again, so its rows are lost.
 */
using Android.Content;
using Android.Database.Sqlite;

namespace MapFinWeb
{
	public class MySQLiteOpenHelper:SQLiteOpenHelper
	{
		private DBSchema sch;
		
		public MySQLiteOpenHelper (Context context, DBSchema sch, int version)
			:base(context, sch.getName(), null, version)
		{
			this.sch = sch;
		}
		
		public override void OnCreate (SQLiteDatabase db)
		{
			db.ExecSQL (sch.getCreateString());
		}

		public override void OnUpgrade (SQLiteDatabase db, int oldVersion, int newVersion)
		{
			db.ExecSQL("DROP TABLE IF EXISTS "+ sch.getName());
			OnCreate(db);
		}
	}
}
