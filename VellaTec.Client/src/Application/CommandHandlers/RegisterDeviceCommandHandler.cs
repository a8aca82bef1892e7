/*
 * Registers the push handle with the notification service, then reports success from the
 * registration id read back from the global notification settings preference.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// Goes through the notification service so the handle is kept for later device updates.
    /// </summary>
    public class RegisterDeviceCommandHandler : IRequestHandler<RegisterDeviceCommand, RegisterDeviceResponse>
    {
        private readonly INotificationService notificationService;
        private readonly IStorageService storageService;

        public RegisterDeviceCommandHandler(INotificationService notificationService, IStorageService storageService)
        {
            this.notificationService = notificationService;
            this.storageService = storageService;
        }

        public async Task<RegisterDeviceResponse> Handle(RegisterDeviceCommand request, CancellationToken cancellationToken)
        {
            await notificationService.RegisterTokenAsync(request.Handle);

            // The result comes from the stored settings, not from the registration call, so
            // success means a non-empty registration id is stored after the call; a missing
            // settings entry gives failure with a null id.
            var settings = await storageService.GetPreferenceAsync<NotificationGlobalSettings>("PREFERENCE_NOTIFICATION_GLOBAL_SETTINGS");
            return new RegisterDeviceResponse() { Success = !string.IsNullOrEmpty(settings?.RegistrationId), RegistrationId = settings?.RegistrationId };
        }
    }
}
