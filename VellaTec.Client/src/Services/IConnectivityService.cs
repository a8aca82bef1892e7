/*
 * A single service contract that answers whether network access is available.
 */
namespace VellaTec.Client.Services
{
    public interface IConnectivityService : IService
    {
        bool HasNetworkAccess();
    }
}
