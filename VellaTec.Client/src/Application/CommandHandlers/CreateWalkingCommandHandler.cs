/*
 * A MediatR handler that creates a walking way from the command's points, name, description,
 * schedule, duration and mode through the way service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using VellaTec.Client.Extensions;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// The duration is sent in whole seconds, the date and days as a cron expression.
    /// </summary>
    public class CreateWalkingCommandHandler : IRequestHandler<CreateWalkingCommand, CreateWayResponse>
    {
        private readonly IMeltevelWayService wayService;

        public CreateWalkingCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<CreateWayResponse> Handle(CreateWalkingCommand request, CancellationToken cancellationToken)
        {
            // No visibility or privacy values are sent here; the int cast truncates, so 59.9
            // seconds become 59.
            return await wayService.CreateWalkingAsync(request.WayName, request.WayDescription, request.Points,
                request.WayDate.ToCronExpression(request.IsRecurrent, request.WayRecurrenceDays), request.IsRecurrent, (int)request.WayDuration.TotalSeconds, request.WayMode);
        }
    }
}
