/*
 * Reads and saves the user's notification settings at the "notification" endpoint through
 * SendAsync; no cache key is passed, so neither call works offline.
 */
using VellaTec.Client.Application.Model;
using Microsoft.Extensions.Options;
using System.Net.Http;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public class MeltevelNotificationService : MeltevelApiServiceBase, IMeltevelNotificationService
    {
        public MeltevelNotificationService(IOptions<VellaTecConfiguration> configuration, IConnectivityService connectivityService, IDeviceService deviceService, IAccountTokenService accountTokenService, IStorageService storageService) : base(configuration, connectivityService, deviceService, accountTokenService, storageService)
        {
        }

        public async Task<GetNotificationSettingsResponse> GetNotificationSettingsAsync()
        {
            // A plain GET; the bearer token identifies whose settings come back.
            GetNotificationSettingsResponse response = await SendAsync<GetNotificationSettingsResponse>(HttpMethod.Get, "notification");
            return response;
        }

        public async Task<SaveNotificationSettingsResponse> SaveNotificationSettingsAsync(UserNotificationSettings notificationSettings)
        {
            // The settings are nested under a "notificationSettings" key instead of forming the
            // top-level body.
            var payload = new
            {
                notificationSettings
            };
            // Saving uses POST on the same path that reading uses with GET.
            SaveNotificationSettingsResponse response = await SendAsync<SaveNotificationSettingsResponse>(HttpMethod.Post, "notification", payload);
            return response;
        }
    }
}
