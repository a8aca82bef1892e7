/*
 * Handles the command that lists the user's starred Strava segments: a kept Strava token exchange
 * must be found in secure storage before the Strava provider service is asked for the segments.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// Without a stored Strava code the reply asks for the Strava sign-in.
    /// </summary>
    public class ListStravaStarSegmentsCommandHandler : IRequestHandler<ListStravaStarSegmentsCommand, ListStravaStarSegmentsResponse>
    {
        private readonly IStravaProviderService stravaProviderService;
        private readonly IStorageService storageService;

        public ListStravaStarSegmentsCommandHandler(IStravaProviderService stravaProviderService, IStorageService storageService)
        {
            this.stravaProviderService = stravaProviderService;
            this.storageService = storageService;
        }

        public async Task<ListStravaStarSegmentsResponse> Handle(ListStravaStarSegmentsCommand request, CancellationToken cancellationToken)
        {
            // Same key as SaveTokenExchangeCommandHandler writes for the Strava type; on a null
            // read the reply is a failure with no provider call.
            if (await storageService.GetSecureAsync<TokenExchange>($"SECURE_STORAGE_EXCHANGE_TOKEN{TokenExchangeType.Strava}") == null)
            {
                return new ListStravaStarSegmentsResponse() { Success = false, ErrorCode = ErrorCode.StravaAuthRequired };
            }
            // The provider's response is returned as is, with its own success flag and error code.
            return await stravaProviderService.ListStarSegmentsAsync();
        }
    }
}
