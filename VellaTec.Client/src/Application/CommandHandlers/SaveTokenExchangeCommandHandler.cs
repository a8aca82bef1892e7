/*
 * Stores an OAuth token exchange in secure storage under a key built from its type, which the
 * Strava list handlers check before calling the provider.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// Kept under the key the OAuth provider services read; the first call exchanges the code.
    /// </summary>
    public class SaveTokenExchangeCommandHandler : IRequestHandler<SaveTokenExchangeCommand, SaveTokenExchangeResponse>
    {
        private readonly IStorageService storageService;

        public SaveTokenExchangeCommandHandler(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        public async Task<SaveTokenExchangeResponse> Handle(SaveTokenExchangeCommand request, CancellationToken cancellationToken)
        {
            // The type's enum name is appended to the fixed prefix, giving one key per provider
            // type; for TokenExchangeType.Strava this is the key ListStravaRoutesCommandHandler
            // reads.
            await storageService.SetSecureAsync($"SECURE_STORAGE_EXCHANGE_TOKEN{request.TokenExchange.Type}", request.TokenExchange);
            return new SaveTokenExchangeResponse();
        }
    }
}
