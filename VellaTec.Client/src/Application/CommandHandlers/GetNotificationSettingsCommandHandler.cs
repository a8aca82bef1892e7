/*
 * A MediatR handler that fetches notification settings from the notification service and returns
 * the GetNotificationSettingsResponse unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetNotificationSettingsCommandHandler : IRequestHandler<GetNotificationSettingsCommand, GetNotificationSettingsResponse>
    {
        private readonly IMeltevelNotificationService notificationService;

        public GetNotificationSettingsCommandHandler(IMeltevelNotificationService notificationService)
        {
            this.notificationService = notificationService;
        }

        public async Task<GetNotificationSettingsResponse> Handle(GetNotificationSettingsCommand request, CancellationToken cancellationToken)
        {
            // No field of the command is read, and the service call takes no arguments.
            return await notificationService.GetNotificationSettingsAsync();
        }
    }
}
