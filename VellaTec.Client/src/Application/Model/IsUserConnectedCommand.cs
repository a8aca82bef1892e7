/*
 * MediatR request with no data, answered with an IsUserConnectedResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class IsUserConnectedCommand : IRequest<IsUserConnectedResponse>
    {
    }
}
