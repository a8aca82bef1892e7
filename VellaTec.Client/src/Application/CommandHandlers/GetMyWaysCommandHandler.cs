/*
 * A MediatR handler that returns the way service's MyWaysResponse unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetMyWaysCommandHandler : IRequestHandler<GetMyWaysCommand, MyWaysResponse>
    {
        private readonly IMeltevelWayService wayService;

        public GetMyWaysCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<MyWaysResponse> Handle(GetMyWaysCommand request, CancellationToken cancellationToken)
        {
            // No field of the command is passed; the service call takes no arguments, so the
            // service alone decides which ways come back.
            return await wayService.GetMyWaysAsync();
        }
    }
}
