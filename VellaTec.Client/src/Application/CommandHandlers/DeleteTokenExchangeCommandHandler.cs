/*
 * A MediatR handler that removes one provider's exchange token from secure storage.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class DeleteTokenExchangeCommandHandler : IRequestHandler<DeleteTokenExchangeCommand, DeleteTokenExchangeResponse>
    {
        private readonly IStorageService storageService;

        public DeleteTokenExchangeCommandHandler(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        public async Task<DeleteTokenExchangeResponse> Handle(DeleteTokenExchangeCommand request, CancellationToken cancellationToken)
        {
            // The key ends in the enum name: TokenExchangeType.Strava gives
            // SECURE_STORAGE_EXCHANGE_TOKENStrava, the key the Strava handlers check.
            storageService.RemoveSecureValue($"SECURE_STORAGE_EXCHANGE_TOKEN{request.TokenExchangeType}");
            // The reply is a new response whatever the removal did.
            return new DeleteTokenExchangeResponse();
        }
    }
}
