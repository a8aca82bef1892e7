/*
 * Parameterless request whose handler answers with a GetPlaceResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetPlaceCommand : IRequest<GetPlaceResponse>
    {
        public GetPlaceCommand()
        {

        }
    }
}
