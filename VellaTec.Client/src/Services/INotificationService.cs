/*
 * Asynchronously registers a token handle and updates the device for a mobile platform.
 */
using VellaTec.Client.Application.Model;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public interface INotificationService : IService
    {
        Task RegisterTokenAsync(string handle);

        Task UpdateDeviceAsync(MobilePlatform platform);
    }
}
