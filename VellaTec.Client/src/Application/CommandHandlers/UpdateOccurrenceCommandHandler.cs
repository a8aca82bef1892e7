/*
 * Sends a new date for one occurrence of a way to the occurrence service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class UpdateOccurrenceCommandHandler : IRequestHandler<UpdateOccurrenceCommand, UpdateOccurrenceResponse>
    {
        private readonly IMeltevelOccurrenceService occurrenceService;

        public UpdateOccurrenceCommandHandler(IMeltevelOccurrenceService occurrenceService)
        {
            this.occurrenceService = occurrenceService;
        }

        public async Task<UpdateOccurrenceResponse> Handle(UpdateOccurrenceCommand request, CancellationToken cancellationToken)
        {
            // The occurrence id and date go as given and the service's response is returned
            // unchanged, so any error code comes from the service.
            return await occurrenceService.UpdateOccurrenceAsync(request.OccurrenceID, request.OccurrenceDate);
        }
    }
}
