/*
 * A MediatR handler that creates a direction-based way through the way service, passing the route,
 * schedule, mode, visibility and departure and arrival privacy from the command.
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
    public class CreateDirectionCommandHandler : IRequestHandler<CreateDirectionCommand, CreateWayResponse>
    {
        private readonly IMeltevelWayService wayService;

        public CreateDirectionCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<CreateWayResponse> Handle(CreateDirectionCommand request, CancellationToken cancellationToken)
        {
            // The int cast drops the fraction, so a duration of 90.7 seconds is sent as 90;
            // IsRecurrent is used both for the cron conversion and as its own argument.
            return await wayService.CreateDirectionAsync(request.WayName, request.WayDescription, request.StartLocation, request.Steps, request.EncodedPoints, request.TotalDistance,
                request.WayDate.ToCronExpression(request.IsRecurrent, request.WayRecurrenceDays), request.IsRecurrent, (int)request.WayDuration.TotalSeconds,
                request.WayMode, request.WayVisibility, request.DepartureDistancePrivacy, request.ArrivalDistancePrivacy);
        }
    }
}
