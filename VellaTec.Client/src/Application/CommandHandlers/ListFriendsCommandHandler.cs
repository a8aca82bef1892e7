/*
 * A MediatR handler that returns the friend service's list of friends unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class ListFriendsCommandHandler : IRequestHandler<ListFriendsCommand, ListFriendsResponse>
    {
        private readonly IMeltevelFriendService friendService;

        public ListFriendsCommandHandler(IMeltevelFriendService friendService)
        {
            this.friendService = friendService;
        }

        public async Task<ListFriendsResponse> Handle(ListFriendsCommand request, CancellationToken cancellationToken)
        {
            // No field of the command is passed; the service call takes no arguments.
            return await friendService.ListFriendsAsync();
        }
    }
}
