/*
 * Parameterless MediatR request answered with a ListFriendsResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class ListFriendsCommand : IRequest<ListFriendsResponse>
    {
    }
}
