/*
 * A MediatR handler that lists Strava activities through the provider service once a Strava token
 * exchange is found in secure storage.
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
    public class ListStravaActivitiesCommandHandler : IRequestHandler<ListStravaActivitiesCommand, ListStravaActivitiesResponse>
    {
        private readonly IStravaProviderService stravaProviderService;
        private readonly IStorageService storageService;

        public ListStravaActivitiesCommandHandler(IStravaProviderService stravaProviderService, IStorageService storageService)
        {
            this.stravaProviderService = stravaProviderService;
            this.storageService = storageService;
        }

        public async Task<ListStravaActivitiesResponse> Handle(ListStravaActivitiesCommand request, CancellationToken cancellationToken)
        {
            // Only presence is tested: any non-null TokenExchange under the Strava key lets the
            // call through; the key matches the one DeleteTokenExchangeCommandHandler removes.
            if (await storageService.GetSecureAsync<TokenExchange>($"SECURE_STORAGE_EXCHANGE_TOKEN{TokenExchangeType.Strava}") == null)
            {
                // Built locally, so the provider service is not called.
                return new ListStravaActivitiesResponse() { Success = false, ErrorCode = ErrorCode.StravaAuthRequired };
            }
            return await stravaProviderService.ListActivitiesAsync();
        }
    }
}
