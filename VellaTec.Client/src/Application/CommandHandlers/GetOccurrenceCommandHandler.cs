/*
 * A MediatR handler that fetches one occurrence's details by occurrence ID and partition ID
 * through the occurrence service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetOccurrenceCommandHandler : IRequestHandler<GetOccurrenceCommand, WayOccurrenceDetails>
    {
        private readonly IMeltevelOccurrenceService occurrenceService;

        public GetOccurrenceCommandHandler(IMeltevelOccurrenceService occurrenceService)
        {
            this.occurrenceService = occurrenceService;
        }

        public async Task<WayOccurrenceDetails> Handle(GetOccurrenceCommand request, CancellationToken cancellationToken)
        {
            // The WayOccurrenceDetails reply is returned as is, with nothing added here.
            return await occurrenceService.GetOccurrenceAsync(request.OccurrenceID, request.PartitionID);
        }
    }
}
