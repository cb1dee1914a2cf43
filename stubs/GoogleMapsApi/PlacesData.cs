// Stand-in for the data behind the online places, geocoding and directions services (Google Places,
// the geocoders of Lucuma and CtpGglGeo): the places file places.csv shipped beside the stubs
// (name, address, latitude, longitude, type keys separated by '|', phone, web site), plus the
// distance and matching rules the GoogleMapsApi, Lucuma and CtpGglGeo stand-ins share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MapServices
{
    internal class Place
    {
        internal string Reference;
        internal string Name;
        internal string Address;
        internal double Latitude;
        internal double Longitude;
        internal string[] Types;
        internal string Phone;
        internal string Website;
    }

    internal static class PlacesData
    {
        static List<Place> places;
        static readonly object sync = new object();

        /// <summary>The places of places.csv in the program's folder, read once.</summary>
        internal static List<Place> All
        {
            get
            {
                lock (sync)
                {
                    if (places == null)
                        places = Load(Path.Combine(AppContext.BaseDirectory, "places.csv"));
                    return places;
                }
            }
        }

        static List<Place> Load(string file)
        {
            List<Place> list = new List<Place>();
            string[] lines = File.ReadAllLines(file, Encoding.UTF8);
            // The first line names the columns.
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                    continue;
                List<string> f = SplitCsv(lines[i]);
                if (f.Count < 7)
                    throw new InvalidDataException("places.csv line " + (i + 1) + ": 7 fields expected");
                list.Add(new Place
                {
                    Reference = "place-" + i,
                    Name = f[0],
                    Address = f[1],
                    Latitude = double.Parse(f[2], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(f[3], CultureInfo.InvariantCulture),
                    Types = f[4].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(TypeKey).ToArray(),
                    Phone = f[5],
                    Website = f[6]
                });
            }
            return list;
        }

        /// <summary>Splits one CSV line; fields in double quotes may hold commas ("" is a quote).</summary>
        static List<string> SplitCsv(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else sb.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { fields.Add(sb.ToString().Trim()); sb.Clear(); }
                else sb.Append(c);
            }
            fields.Add(sb.ToString().Trim());
            return fields;
        }

        /// <summary>
        /// A type given as key or as label becomes the key: "Grocery or Supermarket" and
        /// "grocery_or_supermarket" both give "grocery_or_supermarket".
        /// </summary>
        internal static string TypeKey(string type)
        {
            return string.Join("_", type.Trim().ToLowerInvariant().Split(new[] { ' ', '_' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>True when no types are asked for, or the place has one of them ('|' separates several).</summary>
        internal static bool HasType(Place p, string types)
        {
            if (string.IsNullOrWhiteSpace(types))
                return true;
            return types.Split('|').Select(TypeKey).Where(t => t.Length > 0).Any(t => p.Types.Contains(t));
        }

        /// <summary>True when every word of the terms occurs, in any case, in the text.</summary>
        internal static bool HasTerms(string text, string terms)
        {
            string[] words = (terms ?? "").Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > 0 && words.All(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>Great-circle distance in metres.</summary>
        internal static double Metres(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180;
            double dLat = (lat2 - lat1) * r;
            double dLng = (lng2 - lng1) * r;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * Geo.EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }

    internal static class Geo
    {
        internal const double EarthRadius = 6371000;
        /// <summary>Metres along one degree of a meridian.</summary>
        internal const double MetresPerDegree = EarthRadius * Math.PI / 180;
    }
}
