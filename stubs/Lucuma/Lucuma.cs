// Stand-in for the Lucuma geocoding library (Lucuma.GeoCoder and the providers in Lucuma.Libs).
// The geocoding services can't be reached here; every provider answers from the places data file:
// the places whose name or address contains the text, in any case. GeoCoder asks its providers in
// the order added and returns the first answer that has a value.
using System;
using System.Collections.Generic;
using System.Linq;
using MapServices;

namespace Lucuma
{
    public interface IGeoCodeResult
    {
        bool HasValue { get; }
        IList<GeoLocation> Locations { get; }
    }

    public interface IGeoCodeProvider
    {
        IGeoCodeResult GetCoordinates(string address);
    }

    public class GeoLocation
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeoCoder
    {
        readonly List<IGeoCodeProvider> providers = new List<IGeoCodeProvider>();

        public void AddProvider(IGeoCodeProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            providers.Add(provider);
        }

        public IGeoCodeResult GetCoordinates(string address)
        {
            IGeoCodeResult last = new GeoCodeResult(new List<GeoLocation>());
            foreach (IGeoCodeProvider p in providers)
            {
                last = p.GetCoordinates(address);
                if (last.HasValue)
                    break;
            }
            return last;
        }
    }

    internal class GeoCodeResult : IGeoCodeResult
    {
        internal GeoCodeResult(IList<GeoLocation> locations)
        {
            Locations = locations;
        }

        public bool HasValue
        {
            get { return Locations.Count > 0; }
        }

        public IList<GeoLocation> Locations { get; }

        /// <summary>The places whose name or address contains the text; none for empty text.</summary>
        internal static IGeoCodeResult Lookup(string text)
        {
            string t = (text ?? "").Trim();
            List<GeoLocation> found = new List<GeoLocation>();
            if (t.Length > 0)
                found = PlacesData.All
                    .Where(p => p.Name.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0 ||
                                p.Address.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(p => new GeoLocation { Name = p.Name, Address = p.Address, Latitude = p.Latitude, Longitude = p.Longitude })
                    .ToList();
            return new GeoCodeResult(found);
        }
    }
}

namespace Lucuma.Libs
{
    /// <summary>What every provider does here: it answers from the places data file.</summary>
    public abstract class PlacesProvider : IGeoCodeProvider
    {
        public IGeoCodeResult GetCoordinates(string address) { return GeoCodeResult.Lookup(address); }
    }

    public class GoogleGmap : PlacesProvider { }

    public class BingMap : PlacesProvider { }

    public class CloudMade : PlacesProvider { }

    public class YahooPlaceFinder : PlacesProvider { }

    public class MapQuestMap : PlacesProvider { }

    public class OpenStreetMap : PlacesProvider { }
}
