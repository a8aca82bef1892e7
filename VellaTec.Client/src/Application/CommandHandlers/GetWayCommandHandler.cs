/*
 * A MediatR handler that fetches a way's details by way ID and partition ID through the way
 * service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetWayCommandHandler : IRequestHandler<GetWayCommand, WayDetails>
    {
        private readonly IMeltevelWayService wayService;

        public GetWayCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<WayDetails> Handle(GetWayCommand request, CancellationToken cancellationToken)
        {
            // The WayDetails reply is returned as is, with nothing added here.
            return await wayService.GetWayAsync(request.WayID, request.PartitionId);
        }
    }
}
