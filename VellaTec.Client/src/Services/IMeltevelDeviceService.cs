/*
 * Declares device registration calls: registering a handle, and updating an existing
 * registration's handle and platform by its id.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelDeviceService : IMeltevelApiService
    {
        Task<RegisterDeviceResponse> RegisterDeviceAsync(string handle);

        Task<UpdateDeviceResponse> UpdateDeviceAsync(string registrationId, string handle, MobilePlatform platform);
    }
}
