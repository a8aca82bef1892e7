/*
 * A MediatR handler that searches public ways by mode, visibility, centre location and radius
 * through the way service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetPublicWaysCommandHandler : IRequestHandler<GetPublicWaysCommand, GetPublicWaysResponse>
    {
        private readonly IMeltevelWayService wayService;

        public GetPublicWaysCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<GetPublicWaysResponse> Handle(GetPublicWaysCommand request, CancellationToken cancellationToken)
        {
            // All four values go to the service as given, with the radius in meters.
            return await wayService.GetPublicWaysAsync(request.WayMode, request.WayVisibility, request.Location, request.RadiusInMeter);
        }
    }
}
