/*
 * Updates the device registration for a mobile platform through the notification service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class UpdateDeviceCommandHandler : IRequestHandler<UpdateDeviceCommand, UpdateDeviceResponse>
    {
        private readonly INotificationService notificationService;

        public UpdateDeviceCommandHandler(INotificationService notificationService)
        {
            this.notificationService = notificationService;
        }

        public async Task<UpdateDeviceResponse> Handle(UpdateDeviceCommand request, CancellationToken cancellationToken)
        {
            // The reply is always an empty response once the call completes; unlike
            // RegisterDeviceCommandHandler, nothing is read back to report success.
            await notificationService.UpdateDeviceAsync(request.Platform);
            return new UpdateDeviceResponse();
        }
    }
}
