/*
 * Carries the token of a friend request to accept, for a MediatR handler that returns
 * AcceptFriendRequestResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class AcceptFriendRequestCommand : IRequest<AcceptFriendRequestResponse>
    {
        public AcceptFriendRequestCommand(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }
}
