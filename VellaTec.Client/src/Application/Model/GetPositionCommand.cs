/*
 * Parameterless request whose handler answers with a GetPositionResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetPositionCommand : IRequest<GetPositionResponse>
    {
        public GetPositionCommand()
        {

        }
    }
}
