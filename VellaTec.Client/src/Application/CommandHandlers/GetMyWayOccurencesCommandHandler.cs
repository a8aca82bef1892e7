/*
 * A MediatR handler that asks the occurrence service for its own-occurrence list and returns the
 * MyOccurrencesResponse unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class GetMyWayOccurencesCommandHandler : IRequestHandler<GetMyWayOccurencesCommand, MyOccurrencesResponse>
    {
        private readonly IMeltevelOccurrenceService occurrenceService;

        public GetMyWayOccurencesCommandHandler(IMeltevelOccurrenceService occurrenceService)
        {
            this.occurrenceService = occurrenceService;
        }

        public async Task<MyOccurrencesResponse> Handle(GetMyWayOccurencesCommand request, CancellationToken cancellationToken)
        {
            // No field of the command and no user ID is passed; the service call takes no
            // arguments.
            return await occurrenceService.GetMyOccurrencesAsync();
        }
    }
}
