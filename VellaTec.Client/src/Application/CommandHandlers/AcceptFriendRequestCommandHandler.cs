/*
 * A MediatR handler that passes the command's token to the friend service and returns the
 * service's reply unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class AcceptFriendRequestCommandHandler : IRequestHandler<AcceptFriendRequestCommand, AcceptFriendRequestResponse>
    {
        private readonly IMeltevelFriendService friendService;

        public AcceptFriendRequestCommandHandler(IMeltevelFriendService friendService)
        {
            this.friendService = friendService;
        }

        public async Task<AcceptFriendRequestResponse> Handle(AcceptFriendRequestCommand request, CancellationToken cancellationToken)
        {
            // Nothing is stored locally; the caller reads the outcome from the returned response.
            return await friendService.AcceptFriendRequestAsync(request.Token);
        }
    }
}
