// Stand-in for SharpKml (SharpKml.Base, SharpKml.Dom, SharpKml.Engine): the KML elements the app
// builds (Kml, Folder, Placemark, Point, LineString, CoordinateCollection), KmlFile to write them
// as real KML 2.2 and read them back, and Flatten. Coordinates are written "longitude,latitude",
// so a file written here reads back with the same points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SharpKml.Base;
using SharpKml.Dom;

namespace SharpKml.Base
{
    public class Vector
    {
        public Vector(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace SharpKml.Dom
{
    public abstract class Element
    {
        /// <summary>The elements directly inside this one, in document order.</summary>
        internal virtual IEnumerable<Element> Children
        {
            get { return Enumerable.Empty<Element>(); }
        }
    }

    public abstract class KmlObject : Element
    {
        public string Id { get; set; }
    }

    public abstract class Feature : KmlObject
    {
        public string Name { get; set; }
    }

    public class Folder : Feature
    {
        readonly List<Feature> features = new List<Feature>();

        public void AddFeature(Feature feature)
        {
            if (feature == null)
                throw new ArgumentNullException(nameof(feature));
            features.Add(feature);
        }

        internal override IEnumerable<Element> Children
        {
            get { return features; }
        }
    }

    public class Placemark : Feature
    {
        public Geometry Geometry { get; set; }

        internal override IEnumerable<Element> Children
        {
            get { return Geometry == null ? Enumerable.Empty<Element>() : new Element[] { Geometry }; }
        }
    }

    public abstract class Geometry : KmlObject
    {
    }

    public class Point : Geometry
    {
        public Vector Coordinate { get; set; }
    }

    public class LineString : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }

        internal override IEnumerable<Element> Children
        {
            get { return Coordinates == null ? Enumerable.Empty<Element>() : new Element[] { Coordinates }; }
        }
    }

    /// <summary>
    /// Only Add and enumeration are offered here, unlike SharpKml's CoordinateCollection, which is
    /// a full ICollection&lt;Vector&gt; with Count, Remove and Clear.
    /// </summary>
    public class CoordinateCollection : Element, IEnumerable<Vector>
    {
        readonly List<Vector> points = new List<Vector>();

        public void Add(Vector item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            points.Add(item);
        }

        public IEnumerator<Vector> GetEnumerator()
        {
            return points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Kml : Element
    {
        public Feature Feature { get; set; }

        internal override IEnumerable<Element> Children
        {
            get { return Feature == null ? Enumerable.Empty<Element>() : new Element[] { Feature }; }
        }
    }
}

namespace SharpKml.Engine
{
    public static class ElementExtensions
    {
        /// <summary>The element and every element inside it, depth first in document order.</summary>
        public static IEnumerable<Element> Flatten(this Element element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            Stack<Element> stack = new Stack<Element>();
            stack.Push(element);
            while (stack.Count > 0)
            {
                Element e = stack.Pop();
                yield return e;
                foreach (Element child in e.Children.Reverse())
                    stack.Push(child);
            }
        }
    }

    public class KmlFile
    {
        const string Namespace = "http://www.opengis.net/kml/2.2";

        KmlFile(Element root)
        {
            Root = root;
        }

        public Element Root { get; }

        /// <summary>Wraps root; unless duplicates is true, two objects with the same Id are refused.</summary>
        public static KmlFile Create(Element root, bool duplicates)
        {
            if (root == null)
                throw new ArgumentNullException(nameof(root));
            if (!duplicates)
            {
                string twice = root.Flatten().OfType<KmlObject>().Where(o => o.Id != null)
                    .GroupBy(o => o.Id).Where(g => g.Count() > 1).Select(g => g.Key).FirstOrDefault();
                if (twice != null)
                    throw new InvalidOperationException("Duplicate Id: " + twice);
            }
            return new KmlFile(root);
        }

        /// <summary>Writes the KML 2.2 document (UTF-8) to the stream and leaves the stream open.</summary>
        public void Save(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = true,
                CloseOutput = false
            };
            using (XmlWriter w = XmlWriter.Create(stream, settings))
            {
                w.WriteStartDocument();
                Write(w, Root);
                w.WriteEndDocument();
            }
            stream.Flush();
        }

        static void Write(XmlWriter w, Element e)
        {
            if (e is Kml kml)
            {
                w.WriteStartElement("kml", Namespace);
                if (kml.Feature != null)
                    Write(w, kml.Feature);
                w.WriteEndElement();
            }
            else if (e is Folder || e is Placemark)
            {
                Feature f = (Feature)e;
                w.WriteStartElement(e is Folder ? "Folder" : "Placemark", Namespace);
                if (f.Id != null)
                    w.WriteAttributeString("id", f.Id);
                if (f.Name != null)
                    w.WriteElementString("name", Namespace, f.Name);
                foreach (Element child in f.Children)
                    Write(w, child);
                w.WriteEndElement();
            }
            else if (e is Point point)
            {
                w.WriteStartElement("Point", Namespace);
                if (point.Id != null)
                    w.WriteAttributeString("id", point.Id);
                if (point.Coordinate != null)
                    w.WriteElementString("coordinates", Namespace, Tuple(point.Coordinate));
                w.WriteEndElement();
            }
            else if (e is LineString line)
            {
                w.WriteStartElement("LineString", Namespace);
                if (line.Id != null)
                    w.WriteAttributeString("id", line.Id);
                if (line.Coordinates != null)
                    w.WriteElementString("coordinates", Namespace, string.Join(" ", line.Coordinates.Select(Tuple)));
                w.WriteEndElement();
            }
        }

        static string Tuple(Vector v)
        {
            return v.Longitude.ToString("R", CultureInfo.InvariantCulture) + "," + v.Latitude.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a KML document; elements other than those above are skipped.</summary>
        public static KmlFile Load(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null,
                CloseInput = false,
                IgnoreComments = true
            };
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (XmlReader r = XmlReader.Create(stream, settings))
                doc.Load(r);
            Element root = doc.DocumentElement == null ? null : Read(doc.DocumentElement);
            if (root == null)
                throw new InvalidDataException("Not a KML document");
            return new KmlFile(root);
        }

        static Element Read(XmlElement x)
        {
            switch (x.LocalName)
            {
                case "kml":
                {
                    Kml kml = new Kml();
                    kml.Feature = ChildElements(x).Select(Read).OfType<Feature>().FirstOrDefault();
                    return kml;
                }
                case "Folder":
                {
                    Folder folder = new Folder();
                    ReadFeature(folder, x);
                    foreach (Feature f in ChildElements(x).Select(Read).OfType<Feature>())
                        folder.AddFeature(f);
                    return folder;
                }
                case "Placemark":
                {
                    Placemark placemark = new Placemark();
                    ReadFeature(placemark, x);
                    placemark.Geometry = ChildElements(x).Select(Read).OfType<Geometry>().FirstOrDefault();
                    return placemark;
                }
                case "Point":
                {
                    Point point = new Point();
                    point.Id = Attribute(x, "id");
                    point.Coordinate = ParseCoordinates(Text(x, "coordinates")).FirstOrDefault();
                    return point;
                }
                case "LineString":
                {
                    LineString line = new LineString();
                    line.Id = Attribute(x, "id");
                    CoordinateCollection coords = new CoordinateCollection();
                    foreach (Vector v in ParseCoordinates(Text(x, "coordinates")))
                        coords.Add(v);
                    line.Coordinates = coords;
                    return line;
                }
                default:
                    // Every other element reads as null and is dropped with all it holds, so a kml
                    // whose child is a Document loads as a Kml with a null Feature; SharpKml
                    // parses Document, styles, descriptions and the rest of the schema.
                    return null;
            }
        }

        static void ReadFeature(Feature f, XmlElement x)
        {
            f.Id = Attribute(x, "id");
            f.Name = Text(x, "name");
        }

        static IEnumerable<XmlElement> ChildElements(XmlElement x)
        {
            return x.ChildNodes.OfType<XmlElement>();
        }

        static string Attribute(XmlElement x, string name)
        {
            return x.HasAttribute(name) ? x.GetAttribute(name) : null;
        }

        static string Text(XmlElement x, string name)
        {
            XmlElement c = ChildElements(x).FirstOrDefault(e => e.LocalName == name);
            return c == null ? null : c.InnerText;
        }

        /// <summary>"longitude,latitude[,altitude]" tuples separated by white space.</summary>
        static IEnumerable<Vector> ParseCoordinates(string text)
        {
            if (text == null)
                yield break;
            foreach (string tuple in text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = tuple.Split(',');
                if (p.Length < 2)
                    throw new InvalidDataException("Bad KML coordinate: " + tuple);
                double lng = double.Parse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture);
                double lat = double.Parse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                // Any altitude after the second comma is dropped, and none is ever written, since
                // this Vector has no Altitude, unlike SharpKml's, which keeps it.
                yield return new Vector(lat, lng);
            }
        }
    }
}
