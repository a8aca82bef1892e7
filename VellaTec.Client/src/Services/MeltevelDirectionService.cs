/*
 * Requests route directions from the API, adding the user's stored distance unit to the way mode
 * and points taken from the command.
 */
using VellaTec.Client.Application.Model;
using Microsoft.Extensions.Options;
using System.Net.Http;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public class MeltevelDirectionService : MeltevelApiServiceBase, IMeltevelDirectionService
    {
        private readonly IPreferenceService preferenceService;

        public MeltevelDirectionService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IPreferenceService preferenceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
            this.preferenceService = preferenceService;
        }

        public async Task<DirectionsResponse> GetDirectionAsync(ComputeDirectionsCommand request)
        {
            // Read on every call, so a changed preference applies to the next request without any
            // cache to clear.
            DistanceUnit distanceUnit = await preferenceService.GetDistanceUnitAsync();

            // WayMode and Points take their JSON names from the member access; DistanceUnit is
            // named explicitly.
            var payload = new
            {
                request.WayMode,
                request.Points,
                DistanceUnit = distanceUnit
            };

            // No cache key is passed, so offline this always returns NO_INTERNET_ACCESS.
            DirectionsResponse response = await SendAsync<DirectionsResponse>(HttpMethod.Post, "direction", payload);
            return response;
        }
    }
}
