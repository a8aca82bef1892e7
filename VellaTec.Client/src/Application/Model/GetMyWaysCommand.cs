/*
 * Parameterless request whose handler answers with a MyWaysResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GetMyWaysCommand : IRequest<MyWaysResponse>
    {
        public GetMyWaysCommand()
        {
        }
    }
}
