/*
 * Registers and updates this device's push handle with the API through SendAsync, sending JSON
 * bodies with no cache key.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using System;
using Microsoft.Extensions.Options;
using System.Net.Http;

namespace VellaTec.Client.Services
{
    public class MeltevelDeviceService : MeltevelApiServiceBase, IMeltevelDeviceService
    {
        public MeltevelDeviceService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
        }

        public async Task<RegisterDeviceResponse> RegisterDeviceAsync(string handle)
        {
            // Sent as {"handle":…}; the response is returned to the caller exactly as SendAsync
            // built it.
            var request = new
            {
                handle
            };

            var response = await SendAsync<RegisterDeviceResponse>(HttpMethod.Post, "device", request);
            return response;
        }

        public async Task<UpdateDeviceResponse> UpdateDeviceAsync(string registrationId, string handle, MobilePlatform platform)
        {
            // The platform enum goes through Newtonsoft.Json, which writes enums as numbers unless
            // a string converter is configured for that type.
            var payload = new
            {
                registrationId,
                handle,
                platform
            };

            // Uses PUT on the same "device" path that registration reaches with POST.
            return await SendAsync<UpdateDeviceResponse>(HttpMethod.Put, "device", payload);
        }
    }
}
