/*
 * Converts the edited way fields into the form the way service takes and sends them in one call.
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
    public class UpdateWayCommandHandler : IRequestHandler<UpdateWayCommand, UpdateWayResponse>
    {
        private readonly IMeltevelWayService wayService;

        public UpdateWayCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<UpdateWayResponse> Handle(UpdateWayCommand request, CancellationToken cancellationToken)
        {
            // The int cast truncates TotalSeconds, so 5400.9 seconds is sent as 5400;
            // ToCronExpression folds the date, the recurrence flag and the days into one string.
            return await wayService.UpdateWayInfosAsync(request.WayID, request.WayName, request.WayDescription,
                request.WayDate.ToCronExpression(request.IsRecurrent, request.WayRecurrenceDays), (int)request.WayDuration.TotalSeconds,
                request.WayVisibility, request.DepartureDistancePrivacy, request.ArrivalDistancePrivacy, request.IsActive);
        }
    }
}
