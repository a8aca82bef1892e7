// Stand-in for Android.Locations: the geocoder looks names up in the gazetteer file Data/gazetteer.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Android.Locations
{
    public class Address : Java.Lang.Object
    {
        readonly string line;

        internal Address(string name, string countryCode, double latitude, double longitude)
        {
            FeatureName = Locality = name;
            CountryCode = countryCode;
            Latitude = latitude;
            Longitude = longitude;
            line = name + ", " + countryCode;
        }

        public string FeatureName { get; }
        public string Locality { get; }
        public string CountryCode { get; }
        public bool HasLatitude => true;
        public bool HasLongitude => true;
        public double Latitude { get; }
        public double Longitude { get; }

        public string GetAddressLine(int index) => index == 0 ? line : null;

        public override string ToString() => line;
    }

    public class Geocoder : Java.Lang.Object
    {
        static List<Address> places;

        public Geocoder(Content.Context context) { }

        static List<Address> Places()
        {
            if (places != null) return places;
            using var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "gazetteer.json")));
            return places = json.RootElement.EnumerateArray().Select(e => new Address(e.GetProperty("name").GetString(),
                e.GetProperty("countryCode").GetString(), e.GetProperty("lat").GetDouble(), e.GetProperty("lon").GetDouble())).ToList();
        }

        // Places whose name holds the text (case and accents ignored), those starting with it first.
        public IList<Address> GetFromLocationName(string locationName, int maxResults)
        {
            // Android's Geocoder asks a platform service; here the lookup is local, and the
            // connectivity check only imitates the IOException Android throws when that service
            // cannot be reached.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                throw new IOException("Service not Available");
            var compare = CultureInfo.InvariantCulture.CompareInfo;
            const CompareOptions options = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
            var text = locationName.Trim();
            return Places().Select(p => (p, at: compare.IndexOf(p.FeatureName, text, options)))
                .Where(m => m.at >= 0).OrderBy(m => m.at > 0).Select(m => m.p).Take(maxResults).ToList();
        }
    }
}
