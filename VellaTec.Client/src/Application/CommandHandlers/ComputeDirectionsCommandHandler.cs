/*
 * A MediatR handler that passes the whole ComputeDirectionsCommand to the direction service and
 * returns its DirectionsResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class ComputeDirectionsCommandHandler : IRequestHandler<ComputeDirectionsCommand, DirectionsResponse>
    {
        private readonly IMeltevelDirectionService directionService;

        public ComputeDirectionsCommandHandler(IMeltevelDirectionService directionService)
        {
            this.directionService = directionService;
        }

        public async Task<DirectionsResponse> Handle(ComputeDirectionsCommand request, CancellationToken cancellationToken)
        {
            // The command object itself is the request, so new command fields reach the service
            // without changes here.
            return await directionService.GetDirectionAsync(request);
        }
    }
}
