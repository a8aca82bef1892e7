// Stand-in for Xamarin.Essentials.Connectivity: Internet unless the device is set offline.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        // Device setting.
        public static void SetNetworkAccess(NetworkAccess access) => NetworkAccess = access;
    }
}
