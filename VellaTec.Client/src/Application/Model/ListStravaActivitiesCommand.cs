/*
 * Parameterless MediatR request answered with a ListStravaActivitiesResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class ListStravaActivitiesCommand : IRequest<ListStravaActivitiesResponse>
    {
    }
}
