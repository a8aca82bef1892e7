/*
 * Parameterless request answered with a CreateFriendRequestResponse; it carries no data.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class CreateFriendRequestCommand : IRequest<CreateFriendRequestResponse>
    {
        public CreateFriendRequestCommand()
        {
        }
    }
}
