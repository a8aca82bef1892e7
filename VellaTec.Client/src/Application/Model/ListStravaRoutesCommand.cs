/*
 * Parameterless MediatR request answered with a ListStravaRoutesResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class ListStravaRoutesCommand : IRequest<ListStravaRoutesResponse>
    {
    }
}
