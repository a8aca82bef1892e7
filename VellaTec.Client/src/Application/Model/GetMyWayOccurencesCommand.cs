/*
 * Parameterless request whose handler answers with a MyOccurrencesResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetMyWayOccurencesCommand : IRequest<MyOccurrencesResponse>
    {
        public GetMyWayOccurencesCommand()
        {
        }
    }
}
