/*
 * A MediatR handler that looks up Strava segments for a way mode within the given bounds, but only
 * after finding a Strava token exchange in secure storage.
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
    public class ExploreStravaSegmentsCommandHandler : IRequestHandler<ExploreStravaSegmentsCommand, ExploreStravaSegmentsResponse>
    {
        private readonly IStravaProviderService stravaProviderService;
        private readonly IStorageService storageService;

        public ExploreStravaSegmentsCommandHandler(IStravaProviderService stravaProviderService, IStorageService storageService)
        {
            this.stravaProviderService = stravaProviderService;
            this.storageService = storageService;
        }

        public async Task<ExploreStravaSegmentsResponse> Handle(ExploreStravaSegmentsCommand request, CancellationToken cancellationToken)
        {
            // Only presence is tested: any non-null TokenExchange under the Strava key lets the
            // call through, and its contents are not read here.
            if (await storageService.GetSecureAsync<TokenExchange>($"SECURE_STORAGE_EXCHANGE_TOKEN{TokenExchangeType.Strava}") == null)
            {
                // Built locally, so the provider service is not called.
                return new ExploreStravaSegmentsResponse() { Success = false, ErrorCode = ErrorCode.StravaAuthRequired };
            }
            return await stravaProviderService.ExploreSegmentsAsync(request.WayMode, request.Bounds);
        }
    }
}
