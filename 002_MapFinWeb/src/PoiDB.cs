/*
 * Stores points of interest in one SQLite table, POI, on top of DBAdapter, which supplies db and
 * uses the schema built in makeSchema. Rows are written by insert and changed column by column in
 * updatePOI and setPOIVisible. getPOI and getPOIList read rows back by column position, so the I_
 * constants must follow the column order in makeSchema. Visibility is kept as the text "True" or
 * "False".
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Database;

namespace MapFinWeb
{
	public class PoiDB : DBAdapter
	{
		public int I_ID = 0;
		public int I_NAME = 1;
		public int I_LON = 2;
		public int I_LAT = 3;
		public int I_VISIBLE = 4;
		public int I_ALIN = 5;
		public int I_ALOUT = 6;
		public int I_PHONE = 7;
		public int I_WEB = 8;

		public string TABLE_NAME = "POI";
		public string K_ID = "_id";
		public string K_NAME = "name";
		public string K_LON = "lon";
		public string K_LAT = "lat";
		public string K_ALIN = "alin";
		public string K_ALOUT = "alout";
		public string K_PHONE = "phone";
		public string K_WEB = "web";
		public string K_VISIBLE = "visible";

		protected override void makeSchema ()
		{
			// The id column is REAL, so ids are doubles, such as the longitude-times-latitude
			// value that updatePOI writes.
			DBColumn[] columns =
			{
				new DBColumn(K_ID, DBColumn.DataType.REAL, new DBFieldFlags(false, true, false)),
				new DBColumn(K_NAME, DBColumn.DataType.TEXT, null),
				new DBColumn(K_LON, DBColumn.DataType.REAL, null),
				new DBColumn(K_LAT, DBColumn.DataType.REAL, null),
				new DBColumn(K_VISIBLE, DBColumn.DataType.TEXT, null),
				new DBColumn(K_ALIN, DBColumn.DataType.TEXT, null),
				new DBColumn(K_ALOUT, DBColumn.DataType.TEXT, null),
				new DBColumn(K_PHONE, DBColumn.DataType.TEXT, null),
				new DBColumn(K_WEB, DBColumn.DataType.TEXT, null)
			};
			schema = new DBSchema(this.TABLE_NAME, columns);		
		}

		public PoiDB(Context context) : base(context){
		}

		// insert point
		public long insert(POI point){
			return insert(point.getID(), point.getName(), point.getLongitude(), point.getLatitude(), point.isVisible(), point.alin, point.alout, point.Phone, point.Web);
		}
		
		public long insert(double id, string name, double longitude, double latitude, bool visible, string alin, string alout, string Phone, string Web){
			ContentValues initialValues = new ContentValues();
			initialValues.Put(K_ID, id);
			initialValues.Put(K_NAME, name);
			initialValues.Put(K_LON, longitude);
			initialValues.Put(K_LAT, latitude);
			// bool.ToString gives "True" or "False", the text that the readers compare against.
			initialValues.Put(K_VISIBLE, visible.ToString());
			initialValues.Put(K_ALIN, alin);
			initialValues.Put(K_ALOUT, alout);
			initialValues.Put(K_PHONE, Phone);
			initialValues.Put(K_WEB, Web);
			// Returns the new row id from SQLiteDatabase.Insert, or -1 when the insert fails.
			return db.Insert(TABLE_NAME, null, initialValues);
		}

		// delete point
		public bool delete(double id){
			// True when at least one row with that id was removed.
			return db.Delete(TABLE_NAME, K_ID + "=" + id, null) > 0;
		}

		public ICursor selectByID(double id){
			return db.RawQuery("SELECT * FROM " + TABLE_NAME + " WHERE " + K_ID + " = " + id, null);
		}

		public ICursor getAll(){
			return db.RawQuery("SELECT * FROM " + TABLE_NAME, null);
		}

		public POI getPOI(double id){
			ICursor cr = selectByID(id);
			// Only the first matching row is used; with no row, the cursor is closed and null is
			// returned.
			if (cr.MoveToFirst()){
				double idp = cr.GetDouble(I_ID);
				string np = cr.GetString(I_NAME);
				double lp = cr.GetDouble(I_LON);
				double tp = cr.GetDouble(I_LAT);
				string alin = cr.GetString(I_ALIN);
				string alout = cr.GetString(I_ALOUT);
				string Phone = cr.GetString(I_PHONE);
				string Web = cr.GetString(I_WEB);

				// Any stored text other than exactly "False", including "false" or an empty
				// string, counts as visible.
				POI p = new POI(idp, np, lp, tp, cr.GetString(I_VISIBLE).CompareTo("False")!=0, alin, alout, Phone, Web);
				cr.Close();
				return p;
			}
			cr.Close();
			return null;
		}

		/// <summary>
		/// Each text column is written by its own UPDATE, and a null argument stores an empty string
		/// rather than NULL. The position goes last, with the id it gives (longitude times latitude),
		/// unless another point holds that id.
		/// </summary>
		public void updatePOI(double id, string name, double longitude, double latitude, string alin, string alout, string Phone, string Web){
			string q = "UPDATE " + TABLE_NAME + " SET " + K_NAME + " = ? WHERE "
				+ K_ID + " = " + id;
			db.ExecSQL(q, new Java.Lang.Object[] { name ?? "" });
			q = "UPDATE " + TABLE_NAME + " SET " + K_ALIN + " = ? WHERE "
				+ K_ID + " = " + id;
			db.ExecSQL(q, new Java.Lang.Object[] { alin ?? "" });
			q = "UPDATE " + TABLE_NAME + " SET " + K_ALOUT + " = ? WHERE "
				+ K_ID + " = " + id;
			db.ExecSQL(q, new Java.Lang.Object[] { alout ?? "" });
			q = "UPDATE " + TABLE_NAME + " SET " + K_PHONE + " = ? WHERE "
				+ K_ID + " = " + id;
			db.ExecSQL(q, new Java.Lang.Object[] { Phone ?? "" });
			q = "UPDATE " + TABLE_NAME + " SET " + K_WEB + " = ? WHERE "
				+ K_ID + " = " + id;
			db.ExecSQL(q, new Java.Lang.Object[] { Web ?? "" });
			q = "UPDATE OR IGNORE " + TABLE_NAME + " SET " + K_LON + " = ?, " + K_LAT + " = ?, " + K_ID + " = ? WHERE "
				+ K_ID + " = " + id;
			// The new id is longitude * latitude, e.g. 72.37 * 23.02 = 1665.9574. If this update
			// would break a constraint, OR IGNORE leaves position and id unchanged while the text
			// updates above stay applied.
			db.ExecSQL(q, new Java.Lang.Object[] { longitude, latitude, longitude * latitude });
		}
		
		public void setPOIVisible(double id, bool visible){
			string q = "UPDATE " + TABLE_NAME + " SET " + K_VISIBLE + " = '" + visible.ToString() + "' WHERE "
				+ K_ID + " = " + id;
			// Quotes "True" or "False" into the SQL, the same text that insert writes.
			db.ExecSQL(q);
		}

		public List<POI> getPOIList(){
			return getPOIList(false);
		}

		/// <summary>
		/// With onlyVisible false, every row is returned; with true, rows whose visible text is
		/// exactly "False" are skipped.
		/// </summary>
		public List<POI> getPOIList(bool onlyVisible){
			List<POI> PL = new List<POI>();
			ICursor cr = this.getAll();
			// MoveToFirst is false on an empty table, which gives an empty list; the cursor is
			// closed in either case.
			if (cr.MoveToFirst()) {
				do {
					double idp = cr.GetDouble(I_ID);
					string np = cr.GetString(I_NAME);
					double lp = cr.GetDouble(I_LON);
					double tp = cr.GetDouble(I_LAT);
					string tmpv = cr.GetString(I_VISIBLE);
					bool visiblep = tmpv.CompareTo("False")!=0;
					string alin = cr.GetString(I_ALIN);
					string alout = cr.GetString(I_ALOUT);
					string Phone = cr.GetString(I_PHONE);
					string Web = cr.GetString(I_WEB);
					if (!onlyVisible || (onlyVisible && visiblep!=false)){
						POI p = new POI(idp, np, lp, tp, visiblep, alin, alout, Phone, Web);
						PL.Add(p);
					}
				} while(cr.MoveToNext());
			}
			cr.Close();
			return PL;					
		}
	}

}
