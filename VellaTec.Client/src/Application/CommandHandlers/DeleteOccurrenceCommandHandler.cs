/*
 * A MediatR handler that deletes one occurrence by its ID through the occurrence service and
 * returns that service's reply.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class DeleteOccurrenceCommandHandler : IRequestHandler<DeleteOccurrenceCommand, DeleteOccurenceResponse>
    {
        private readonly IMeltevelOccurrenceService occurrenceService;

        public DeleteOccurrenceCommandHandler(IMeltevelOccurrenceService occurrenceService)
        {
            this.occurrenceService = occurrenceService;
        }

        public async Task<DeleteOccurenceResponse> Handle(DeleteOccurrenceCommand request, CancellationToken cancellationToken)
        {
            // Only OccurrenceID is sent; no partition is passed, unlike the occurrence lookup.
            return await occurrenceService.DeleteOccurrenceAsync(request.OccurrenceID);
        }
    }
}
