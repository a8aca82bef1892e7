/*
 * Keeps the push-notification handle and the server registration id together in one settings
 * object, stored as JSON in preferences, and registers or updates the device with the server.
 * RegisterTokenAsync saves a new handle and tries to register it. UpdateDeviceAsync needs a saved
 * handle and network access; it registers first when no registration id is held, then sends the
 * device update with the platform.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public class NotificationService : INotificationService
    {
        private readonly IMeltevelDeviceService deviceService;
        private readonly IStorageService storageService;
        private readonly IConnectivityService connectivityService;
        public NotificationService(IMeltevelDeviceService deviceService, IStorageService storageService, IConnectivityService connectivityService)
        {
            this.deviceService = deviceService;
            this.storageService = storageService;
            this.connectivityService = connectivityService;
        }
        public async Task RegisterTokenAsync(string handle)
        {
            var notificationSettings = await GetGlobalSettingsAsync();
            // A null result means nothing was stored yet, so a new settings object is created that
            // holds only the handle.
            if (notificationSettings == null)
            {
                notificationSettings = new NotificationGlobalSettings() { Handle = handle };
            }
            else
            {
                notificationSettings.Handle = handle;
            }
            // When offline, the registration id is cleared so that the next UpdateDeviceAsync
            // registers again. When online but registration fails, the old id is kept alongside
            // the new handle.
            if (connectivityService.HasNetworkAccess() == true)
            {
                var response = await deviceService.RegisterDeviceAsync(handle);
                if (response.Success)
                {
                    notificationSettings.RegistrationId = response.RegistrationId;
                }
            }
            else
            {
                notificationSettings.RegistrationId = null;
            }
            // The settings are saved on every path, so the new handle persists even when no
            // registration took place.
            await SaveGlobalSettingsAsync(notificationSettings);
        }

        public async Task UpdateDeviceAsync(MobilePlatform platform)
        {
            var notificationSettings = await GetGlobalSettingsAsync();
            // Without a saved handle nothing can be registered, so the method returns quietly and
            // stores nothing.
            if (notificationSettings == null || string.IsNullOrEmpty(notificationSettings.Handle))
            {
                return;
            }
            if (connectivityService.HasNetworkAccess() == false)
            {
                return;
            }
            // With no id yet, the device is registered first. The id is saved only if that
            // succeeds, and on failure the update is skipped entirely.
            if (string.IsNullOrEmpty(notificationSettings.RegistrationId))
            {
                var response = await deviceService.RegisterDeviceAsync(notificationSettings.Handle);
                if (response.Success)
                {
                    notificationSettings.RegistrationId = response.RegistrationId;
                    await SaveGlobalSettingsAsync(notificationSettings);
                }
                else
                {
                    return;
                }
            }
            await deviceService.UpdateDeviceAsync(notificationSettings.RegistrationId, notificationSettings.Handle, platform);
        }

        private async Task<NotificationGlobalSettings> GetGlobalSettingsAsync()
        {
            // Returns null when nothing is stored under this key, which both callers test for.
            var settings = await storageService.GetPreferenceAsync<NotificationGlobalSettings>("PREFERENCE_NOTIFICATION_GLOBAL_SETTINGS");
            return settings;
        }

        private async Task SaveGlobalSettingsAsync(NotificationGlobalSettings settings)
        {
            await storageService.SetPreferenceAsync("PREFERENCE_NOTIFICATION_GLOBAL_SETTINGS", settings);
        }
    }
}
