/*
 * Forwards an unfollow request for one way to the way service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class UnfollowWayCommandHandler : IRequestHandler<UnfollowWayCommand, UnfollowWayResponse>
    {
        private readonly IMeltevelWayService wayService;

        public UnfollowWayCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<UnfollowWayResponse> Handle(UnfollowWayCommand request, CancellationToken cancellationToken)
        {
            // Only the way id is sent; the service's response, with its success flag and error
            // code, is returned as is.
            return await wayService.UnfollowWayAsync(request.WayID);
        }
    }
}
