/*
 * A MediatR handler that asks the friend service to create a friend request and returns the
 * service's reply.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class CreateFriendRequestCommandHandler : IRequestHandler<CreateFriendRequestCommand, CreateFriendRequestResponse>
    {
        private readonly IMeltevelFriendService friendService;

        public CreateFriendRequestCommandHandler(IMeltevelFriendService friendService)
        {
            this.friendService = friendService;
        }

        public async Task<CreateFriendRequestResponse> Handle(CreateFriendRequestCommand request, CancellationToken cancellationToken)
        {
            // No field of the command is passed; the service call takes no arguments.
            return await friendService.CreateFriendRequestAsync();
        }
    }
}
