// Stand-in for Xamarin.Essentials.Geolocation: answers the device's location; none set gives null.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public static class Geolocation
    {
        static Location location;

        // Device setting; null clears the location.
        public static void SetLocation(Location value) => location = value;

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(location);
        public static Task<Location> GetLocationAsync() => Task.FromResult(location);
    }
}
