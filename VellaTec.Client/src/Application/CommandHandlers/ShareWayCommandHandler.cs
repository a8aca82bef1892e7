/*
 * Shares one way with a set of friend relationships through the way service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class ShareWayCommandHandler : IRequestHandler<ShareWayCommand, UpdateWayResponse>
    {
        private readonly IMeltevelWayService wayService;

        public ShareWayCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<UpdateWayResponse> Handle(ShareWayCommand request, CancellationToken cancellationToken)
        {
            // The way id and relationship ids go as given, and the service's UpdateWayResponse is
            // returned unchanged, the same reply type UpdateWayCommandHandler gives.
            return await wayService.ShareWayAsync(request.WayID, request.MemberRelationshipIds);
        }
    }
}
