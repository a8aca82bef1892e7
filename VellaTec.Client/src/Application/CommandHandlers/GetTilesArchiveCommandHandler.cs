/*
 * A MediatR handler that requests a tiles archive for a position, layer and zoom from the imagery
 * service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetTilesArchiveCommandHandler : IRequestHandler<GetTilesArchiveCommand, GetTilesArchiveResponse>
    {
        private readonly IMeltevelImageryService imageryService;

        public GetTilesArchiveCommandHandler(IMeltevelImageryService imageryService)
        {
            this.imageryService = imageryService;
        }

        public async Task<GetTilesArchiveResponse> Handle(GetTilesArchiveCommand request, CancellationToken cancellationToken)
        {
            // The position is split into longitude then latitude; layer and zoom pass through
            // unchanged.
            return await imageryService.GetTilesArchiveAsync(request.Position.Longitude, request.Position.Latitude, request.Layer, request.Zoom);
        }
    }
}
