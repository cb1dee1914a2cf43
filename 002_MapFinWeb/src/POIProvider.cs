/*
 * Keeps points of interest either in a list in memory (POIProviderB) or in a SQLite table reached
 * through PoiDB (POIProvider), with matching add, get, update, delete, visibility and listing
 * methods. POIRecord is the mutable row kept by the in-memory store, and it is turned into a new
 * POI on each read. Both stores can write every point to a binary file through Java's
 * ObjectOutputStream and read it back in the same field order. POIProvider also rewrites a fixed
 * file on external storage after each change. Every lookup compares the double ids by exact
 * equality.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using Java.Lang;
using Java.Net;
using Console = System.Console;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using String = System.String;

namespace MapFinWeb
{
    /// <summary>
    /// Mutable form of a point for the in-memory store. Its defaults (id 1, zero coordinates,
    /// visible, empty strings) are also what that store returns when an id is not found or is
    /// refused.
    /// </summary>
    public class POIRecord
    {
        public double id;
        public String name;
        public double longitude;
        public double latitude;
        public bool visible;
        public string alin;
        public string alout;
        public string Phone;
        public string Web;

        public POIRecord()
        {//begin
            this.id = 1;
            this.name = "";
            this.longitude = 0;
            this.latitude = 0;
            this.visible = true;
            this.alin = "";
            this.alout = "";
            this.Phone = "";
            this.Web = "";
        }//end

        /// <summary>
        /// Builds a new POI from the field values at the time of the call.
        /// </summary>
        public POI getPOI()//begin
        {
            return new POI(this.id, this.name, this.longitude, this.latitude, this.visible, this.alin, this.alout, this.Phone, this.Web);
        }//end
    }//end

    /// <summary>
    /// poic holds the last record built by addPOI or importPoints, and each call overwrites it.
    /// </summary>
    public class POIProviderB {
        public Context context;
        public List<POIRecord> poiColl;
        public POIRecord poic;

        public POIProviderB(Context context){
            this.context = context;
            poiColl = new List<POIRecord>();
        }

        /// <summary>
        /// The record is built and stored in poic before the duplicate scan, so poic changes even
        /// when the add is refused. A duplicate id leaves the list unchanged and returns the
        /// default POI with id 1, not the stored one. For example, adding id 5 twice returns a POI
        /// with id 5 and then a POI with id 1.
        /// </summary>
        public POI addPOI(double id, String name, double longitude, double latitude, bool visible, string alin, string alout, string Phone, string Web)//begin
        {
            poic = new POIRecord();
            poic.id = id;
            poic.name = name;
            poic.longitude = longitude;
            poic.latitude = latitude;
            poic.visible = visible;
            poic.alin = alin;
            poic.alout = alout;
            poic.Phone = Phone;
            poic.Web = Web;
            for (int i=0;i<this.poiColl.Count;i++)
            {
                if (this.poiColl[i].id == id)
                {
                    return new POIRecord().getPOI();
                }
            }
            poiColl.Add(poic);
            return new POI(id, name, longitude, latitude, visible, alin, alout, Phone, Web);
        }//end

        /// <summary>
        /// Scans the whole list without stopping, so when an id occurs more than once (import
        /// allows that) the last match wins. No match gives the default POI with id 1, which looks
        /// the same as a stored default point with id 1.
        /// </summary>
        public POI getPOI(double id)//begin
        {
            POI poi = new POIRecord().getPOI();            
            for (int i=0;i<this.poiColl.Count;i++)
            {
                if (this.poiColl[i].id == id)
                {
                    poi = this.poiColl[i].getPOI();
                }
            }
            return poi;
        }//end

        /// <summary>
        /// Only the first record with the id is changed; coordinates and visibility stay as they
        /// were, and an unknown id does nothing.
        /// </summary>
        public void updatePOI(double id, String newName, string alin, string alout, string Phone, string Web)//begin
        {
            for (int i = 0; i < this.poiColl.Count; i++)
            {
                if (this.poiColl[i].id == id)
                {
                    this.poiColl[i].name = newName;
                    this.poiColl[i].alin = alin;
                    this.poiColl[i].alout = alout;
                    this.poiColl[i].Phone = Phone;
                    this.poiColl[i].Web = Web;                    
                    return;
                }
            }
        }//end

        /// <summary>
        /// Removes only the first match. Returning right after RemoveAt also means the element that
        /// shifts into index i is never skipped.
        /// </summary>
        public void deletePOI(double id)//begin
        {
            for (int i = 0; i < this.poiColl.Count; i++)
            {
                if (this.poiColl[i].id == id)
                {
                    this.poiColl.RemoveAt(i);
                    return;
                }
            }
        }//end

        /// <summary>
        /// Unlike update and delete, this sets every entry with the id, not only the first.
        /// </summary>
        public void setPointVisible(double id, bool visible)//begin
        {
            for (int i = 0; i < this.poiColl.Count; i++)
            {
                if (this.poiColl[i].id == id)
                {
                    this.poiColl[i].visible = visible;
                }
            }
        }//end

        /// <summary>
        /// Returns new POI objects in list order. With onlyVisible false, every record is included.
        /// </summary>
        public List<POI> getAllPoints(bool onlyVisible)//begin
        {
            List<POI> poiList = new List<POI>();
            for (int i = 0; i < this.poiColl.Count; i++)
            {
                if (onlyVisible)
                {
                    if (this.poiColl[i].visible)
                    {
                        poiList.Add(this.poiColl[i].getPOI());                        
                    }                    
                }
                else
                {
                    poiList.Add(this.poiColl[i].getPOI()); 
                }
            }
            return poiList;
        }//end

        /// <summary>
        /// File layout: the Java stream header, an int count, then for each point: double id, UTF
        /// name, double longitude, double latitude, boolean visible, and UTF alin, alout, Phone and
        /// Web. importPoints reads exactly this order.
        /// </summary>
        public int exportPoints(String path, Context context)//begin
        {
            List<POI> poiList = getAllPoints(false);
            File file = new File(path);
            file.CreateNewFile();
            // The StreamWriter opens the path for writing from the start, so an existing file's
            // contents are replaced.
            StreamWriter fileWriter = new StreamWriter(path);
            using System.IO.Stream fileStream = fileWriter.BaseStream;
            // The Java stream wraps the writer's underlying byte stream, so its data does not pass
            // through the StreamWriter's text encoding. Its constructor writes the stream header
            // before the count.
            ObjectOutputStream objOS = new ObjectOutputStream(fileWriter.BaseStream);
            int i = 0;
            objOS.WriteInt(poiList.Count);
            objOS.Flush();
            for (int j = 0; j < poiList.Count; j++)
            {
                objOS.WriteDouble(poiList[j].getID());
                // WriteUTF writes a two-byte length and then modified UTF-8, so a string longer
                // than 65535 encoded bytes throws.
                objOS.WriteUTF(poiList[j].getName().ToString());
                objOS.WriteDouble(poiList[j].getLongitude());
                objOS.WriteDouble(poiList[j].getLatitude());
                objOS.WriteBoolean(poiList[j].isVisible());
                objOS.WriteUTF(poiList[j].alin);
                objOS.WriteUTF(poiList[j].alout);
                objOS.WriteUTF(poiList[j].Phone);
                objOS.WriteUTF(poiList[j].Web);
                objOS.Flush();
                i++;
            }
            objOS.Close();

            // Equals the number of points written, which is the list size when no write throws.
            return i;
        }//end

        /// <summary>
        /// Replaces the whole in-memory list with the file contents; the list is cleared once the
        /// file's header and count are read.
        /// </summary>
        public int importPoints(String path, Context context)//begin
        {
            File file = new File(path);
            using StreamReader fileReader = new StreamReader(path);
            System.IO.Stream ois = fileReader.BaseStream;
            // The ObjectInputStream constructor reads the Java stream header and throws if the
            // file does not start with one.
            ObjectInputStream objIS = new ObjectInputStream(ois);
            int i = 0;
            // The count is read outside the try, so a file too short to hold it throws instead of
            // returning 0, and leaves the list as it was.
            int count = objIS.ReadInt();
            this.poiColl.Clear();
            try
            {
                // An EOF in the middle of a record ends the loop and keeps the records added so
                // far. For example, a header count of 3 with only two complete records returns 2.
                // Ids are not checked here, so duplicates from the file are kept, unlike in
                // addPOI.
                while (i < count)
                {
                    double id = objIS.ReadDouble();
                    String name = objIS.ReadUTF();
                    double longitude = objIS.ReadDouble();
                    double latitude = objIS.ReadDouble();
                    bool visible = objIS.ReadBoolean();
                    string alin = objIS.ReadUTF();
                    string alout = objIS.ReadUTF();
                    string Phone = objIS.ReadUTF();
                    string Web = objIS.ReadUTF();
                    poic = new POIRecord();
                    poic.id = id;
                    poic.name = name;
                    poic.longitude = longitude;
                    poic.latitude = latitude;
                    poic.visible = visible;
                    poic.alin = alin;
                    poic.alout = alout;
                    poic.Phone = Phone;
                    poic.Web = Web;
                    poiColl.Add(poic);
                    i++;
                }
            }
            catch (EOFException)
            {
            }
            objIS.Close();

            return i;
        }//end

    }//end

    /// <summary>
    /// Store backed by the database: each call opens its own PoiDB, does one operation and closes
    /// it, so no connection stays open between calls.
    /// </summary>
    public class POIProvider
    {
        public Context context;

        public POIProvider(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// The returned POI is built from the arguments, not read back from the table. The export
        /// runs after the insert, so the file includes the new point.
        /// </summary>
        public POI addPOI(double id, String name, double longitude, double latitude, bool visible, string alin, string alout, string Phone, string Web)//begin
        {
            PoiDB db = new PoiDB(context);
            db.open();
            db.insert(id, name, longitude, latitude, visible, alin,alout, Phone, Web);
            db.close();
            POI poi = new POI(id, name, longitude, latitude, visible, alin, alout, Phone, Web);
            // The TripEveryDay directory must already exist, because File.CreateNewFile in
            // exportPoints does not create parent directories.
            exportPoints(Environment.ExternalStorageDirectory + "/TripEveryDay/WayPoints.dat", context);
            return poi;
        }//end

        public POI getPOI(double id)//begin
        {
            PoiDB db = new PoiDB(context);
            db.open();
            
            POI poi = db.getPOI(id);            
            db.close();
            return poi;
        }//end

        /// <summary>
        /// Unlike the in-memory version, this passes new coordinates to PoiDB as well. Visibility
        /// is changed only through setPointVisible.
        /// </summary>
        public void updatePOI(double id, String newName, double longitude, double latitude, string alin, string alout, string Phone, string Web)//begin
        {
            PoiDB db = new PoiDB(context);
            db.open();
            db.updatePOI(id, newName, longitude, latitude, alin, alout, Phone, Web);
            db.close();
            exportPoints(Environment.ExternalStorageDirectory + "/TripEveryDay/WayPoints.dat", context);
        }//end

        public void deletePOI(double id)//begin
        {
            PoiDB db = new PoiDB(context);
            db.open();
            db.delete(id);
            db.close();
            exportPoints(Environment.ExternalStorageDirectory + "/TripEveryDay/WayPoints.dat", context);
        }//end

        public void setPointVisible(double id, bool visible)//begin
        {
            PoiDB db = new PoiDB(context);
            db.open();
            db.setPOIVisible(id, visible);
            db.close();
            exportPoints(Environment.ExternalStorageDirectory + "/TripEveryDay/WayPoints.dat", context);
        }//end

        /// <summary>
        /// The visible-only filtering is left to PoiDB.getPOIList.
        /// </summary>
        public List<POI> getAllPoints(bool onlyVisible)//begin
        {
            PoiDB db = new PoiDB(context);
            db.open();//retrieve
            List<POI> poiList = db.getPOIList(onlyVisible);
            db.close();
            return poiList;
        }//end

        /// <summary>
        /// Same layout as POIProviderB.exportPoints, so a file from either store can be imported by
        /// the other. The points are read from the table with hidden ones included.
        /// </summary>
        public int exportPoints(String path, Context context)//begin
        {
            List<POI> poiList = getAllPoints(false);
            File file = new File(path);
            file.CreateNewFile();
            StreamWriter fileWriter = new StreamWriter(path);
            using System.IO.Stream fileStream = fileWriter.BaseStream;
            ObjectOutputStream objOS = new ObjectOutputStream(fileWriter.BaseStream);
            int i = 0;
            objOS.WriteInt(poiList.Count);
            objOS.Flush();
            for (int j = 0; j < poiList.Count; j++)
            {
                objOS.WriteDouble(poiList[j].getID());
                objOS.WriteUTF(poiList[j].getName().ToString());
                objOS.WriteDouble(poiList[j].getLongitude());
                objOS.WriteDouble(poiList[j].getLatitude());
                objOS.WriteBoolean(poiList[j].isVisible());
                objOS.WriteUTF(poiList[j].alin);
                objOS.WriteUTF(poiList[j].alout);
                objOS.WriteUTF(poiList[j].Phone);
                objOS.WriteUTF(poiList[j].Web);
                objOS.Flush();
                i++;
            }
            objOS.Close();

            poiList.Clear();

            return i;
        }//end

        /// <summary>
        /// Inserts each complete record into the table without clearing it first, unlike the
        /// in-memory import, which replaces its whole list.
        /// </summary>
        public int importPoints(String path, Context context)//begin
        {            
            File file = new File(path);
            using StreamReader fileReader = new StreamReader(path);
            System.IO.Stream ois = fileReader.BaseStream;
            ObjectInputStream objIS = new ObjectInputStream(ois);
            int i = 0;
            // The count is read before the try, so a file too short for the header throws here,
            // before the database is opened.
            int count = objIS.ReadInt();
            // The database is opened only after the count is read, so a file too short to hold the
            // count never opens it.
            PoiDB db = new PoiDB(context);
            db.open();
            try
            {
                while (i < count)
                {
                    double id = objIS.ReadDouble();
                    String name = objIS.ReadUTF();
                    double longitude = objIS.ReadDouble();
                    double latitude = objIS.ReadDouble();
                    bool visible = objIS.ReadBoolean();
                    string alin = objIS.ReadUTF();
                    string alout = objIS.ReadUTF();
                    string Phone = objIS.ReadUTF();
                    string Web = objIS.ReadUTF();
                    POI poi = new POI(id, name, longitude, latitude, visible, alin,alout, Phone, Web);
                    db.insert(poi);
                    i++;
                }
            }
            catch (EOFException)
            {
            }
            objIS.Close();
            // Reached after a normal end or an EOF, so the connection is closed in both cases.
            db.close();            

            return i;
        }//end

    }
}
