/*
 * Saves a recorded trip as a KML file and reads its track points back. WriteKML uses SharpKml to
 * build a folder with start and end placemarks and one LineString through every point. It saves
 * that folder under TripEveryDay/Trips on external storage and returns only the file name. ReadKML
 * and ReadKMLZ take such a name, relative to the same folder, and return the LineString vertices
 * as TrackPoints. ReadKML does this through XPath on the raw XML, and ReadKMLZ through the
 * SharpKml parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Util;
using Android.OS;
using Android.Locations;

using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;

using System.IO;
using System.Xml;

namespace MapFinWeb
{
	public class KMLIO
	{
		public KMLIO(){
		}

		public void MyTracksTest(){
		}

		/// <summary>
		/// Pts must hold at least one point, since the first and last are indexed directly; with a
		/// single point both placemarks share it.
		/// </summary>
		public string WriteKML(List<TrackPoint> Pts, string start, string end, DateTime dtime, int TripNo) {
			Folder folder = new Folder();
			folder.Id = "f0";
			folder.Name = "Folder 0";
			int npts = Pts.Count();

			LineString lineString = new LineString();
			Placemark p1 = new Placemark();
			p1.Id = "pm start";
			p1.Name = "Placemark";
			p1.Name = start;
			p1.Geometry = new Point { Coordinate = new Vector(Pts[0].getLatitude(), Pts[0].getLongitude()) };
			folder.AddFeature(p1);
			p1 = new Placemark();
			p1.Id = "pm end";
			p1.Name = end;
			p1.Geometry = new Point { Coordinate = new Vector(Pts[npts-1].getLatitude(), Pts[npts-1].getLongitude()) };
			folder.AddFeature(p1);
			Placemark placemarkLS1 = new Placemark();
			placemarkLS1.Id = "pm Route";
			CoordinateCollection coords = new CoordinateCollection();
			for (int counter = 0; counter < npts; counter++)
			{
				coords.Add(new Vector(Pts[counter].getLatitude(), Pts[counter].getLongitude()));
			}
			lineString.Coordinates = coords;
			placemarkLS1.Name = "Trip No. "+TripNo.ToString();
			placemarkLS1.Geometry = lineString;
			folder.AddFeature(placemarkLS1);

			Kml kml = new Kml();
			kml.Feature = folder;

			KmlFile kmlFile = KmlFile.Create(kml, false);
			// Creates the folder, with any missing parents, before the file is opened for writing.
			Java.IO.File SDcard =new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Trips");
			if (!SDcard.Exists()) {
				SDcard.Mkdirs();
			}
			// Day, month name and year use the invariant culture. The time uses the current
			// culture's short pattern with colons turned into spaces, followed by the trip number
			// and the start and end names.
			string filename = dtime.ToString("d MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture)+" - "+dtime.ToShortTimeString().Replace(":"," ")+" Trip - "+TripNo.ToString()+" From "+start+" To "+end+".kml";
			
			using (System.IO.StreamWriter file = new System.IO.StreamWriter (Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Trips/"+filename))
				kmlFile.Save(file.BaseStream);
			return filename;
		}

		public void ReadKML(out List<TrackPoint> Pts, string file) {

			XmlDocument doc = new XmlDocument();
			// With no resolver, no external entities or DTDs named in the file are fetched.
			doc.XmlResolver = null;
			doc.Load(Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Trips/"+file);
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("k", "http://www.opengis.net/kml/2.2");
			// Only LineStrings directly under a Placemark in the top Folder, in the KML 2.2
			// namespace, match; this is the layout WriteKML produces. Points from several lines
			// are appended in document order.
			XmlNodeList nodes = doc.SelectNodes("k:kml/k:Folder/k:Placemark/k:LineString", ns);
			Pts = new List<TrackPoint> ();
			foreach (XmlNode node in nodes) {
				if (node["coordinates"] != null) {
					// Each "longitude,latitude" tuple, separated by white space, is one point.
					foreach (string coord in node["coordinates"].InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) {
						Location tpl = new Location("");
						// Parsed with the invariant culture because KML decimals use a dot; a
						// third altitude value, if present, is ignored.
						tpl.Longitude = double.Parse(coord.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
						tpl.Latitude = double.Parse(coord.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture);
						TrackPoint tp = new TrackPoint(tpl);
						Pts.Add(tp);
					}
				}
			}
		}

		public void ReadKMLZ(out List<TrackPoint> Pts, string file) {
			KmlFile kmlFile;
			using (StreamReader sr = new StreamReader(Android.OS.Environment.ExternalStorageDirectory + "/TripEveryDay/Trips/"+file))
				kmlFile = KmlFile.Load(sr.BaseStream);
			Kml kml1 = kmlFile.Root as Kml;

			Pts = new List<TrackPoint> ();
			if (kml1 != null)
			{
				// Recurse down through features
				var lines =
						kml1.Flatten().OfType<LineString>();
				// Flatten visits elements at any depth, so LineStrings outside a Folder are found
				// too. A root other than Kml leaves Pts empty.
				foreach (LineString line in lines)
				{
					foreach (Vector v in line.Coordinates){
						Location tpl = new Location("");
						tpl.Longitude = v.Longitude;
						tpl.Latitude = v.Latitude;
						TrackPoint tp = new TrackPoint(tpl);
						Pts.Add(tp);					
					}
				}
			}
		}
	}
	
}
