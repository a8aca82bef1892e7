/*
 * Reports network access only when Xamarin.Essentials sees full internet access; local or
 * constrained connections count as none.
 */
using Xamarin.Essentials;

namespace VellaTec.Client.Services
{
    public class XamarinEssentialsConnectivityService : IConnectivityService
    {
        public bool HasNetworkAccess()
        {
            return Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
        }
    }
}
