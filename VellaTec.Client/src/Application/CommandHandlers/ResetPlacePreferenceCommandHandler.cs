/*
 * Removes the place preference that SetPlacePreferenceCommandHandler stores under the same key.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class ResetPlacePreferenceCommandHandler : IRequestHandler<ResetPlacePreferenceCommand, ResetPlacePreferenceResponse>
    {
        private readonly IStorageService storageService;

        public ResetPlacePreferenceCommandHandler(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        public async Task<ResetPlacePreferenceResponse> Handle(ResetPlacePreferenceCommand request, CancellationToken cancellationToken)
        {
            // The method awaits nothing: the removal call is synchronous and the reply is always
            // an empty response, whether or not a place was kept.
            storageService.RemovePreference("PREFERENCE_PLACE");
            return new ResetPlacePreferenceResponse();
        }
    }
}
