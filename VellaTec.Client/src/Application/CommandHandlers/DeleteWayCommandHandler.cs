/*
 * A MediatR handler that deletes a way by its ID through the way service and returns that
 * service's reply.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class DeleteWayCommandHandler : IRequestHandler<DeleteWayCommand, DeleteWayReponse>
    {
        private readonly IMeltevelWayService wayService;

        public DeleteWayCommandHandler(IMeltevelWayService wayService)
        {
            this.wayService = wayService;
        }

        public async Task<DeleteWayReponse> Handle(DeleteWayCommand request, CancellationToken cancellationToken)
        {
            // No partition ID is sent, unlike the way lookup.
            return await wayService.DeleteWayAsync(request.WayID);
        }
    }
}
