/*
 * Forwards a revoke request for one friend relationship to the friend service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class RevokeFriendCommandHandler : IRequestHandler<RevokeFriendCommand, RevokeFriendResponse>
    {
        private readonly IMeltevelFriendService friendService;

        public RevokeFriendCommandHandler(IMeltevelFriendService friendService)
        {
            this.friendService = friendService;
        }

        public async Task<RevokeFriendResponse> Handle(RevokeFriendCommand request, CancellationToken cancellationToken)
        {
            // Only the relationship id is sent; the friend service's response, success flag and
            // error code included, is returned as is.
            return await friendService.RevokeFriendAsync(request.RelationshipId);
        }
    }
}
