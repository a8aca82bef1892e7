/*
 * Sends the notification settings carried by the command to the notification service and returns
 * that service's response.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class SaveNotificationSettingsCommandHandler : IRequestHandler<SaveNotificationSettingsCommand, SaveNotificationSettingsResponse>
    {
        private readonly IMeltevelNotificationService notificationService;

        public SaveNotificationSettingsCommandHandler(IMeltevelNotificationService notificationService)
        {
            this.notificationService = notificationService;
        }

        public async Task<SaveNotificationSettingsResponse> Handle(SaveNotificationSettingsCommand request, CancellationToken cancellationToken)
        {
            // Nothing is stored locally here; the service's reply, with its success flag and error
            // code, reaches the caller unchanged.
            return await notificationService.SaveNotificationSettingsAsync(request.NotificationSettings);
        }
    }
}
