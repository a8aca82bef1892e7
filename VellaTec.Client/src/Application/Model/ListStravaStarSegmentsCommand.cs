/*
 * Parameterless MediatR request answered with a ListStravaStarSegmentsResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class ListStravaStarSegmentsCommand : IRequest<ListStravaStarSegmentsResponse>
    {
    }
}
