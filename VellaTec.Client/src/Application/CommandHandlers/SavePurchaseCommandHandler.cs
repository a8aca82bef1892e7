/*
 * Stores the store purchase token in secure storage under the key that SendPurchaseCommandHandler
 * reads.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// The store purchase is kept on the device until it is sent.
    /// </summary>
    public class SavePurchaseCommandHandler : IRequestHandler<SavePurchaseCommand, SavePurchaseResponse>
    {
        private readonly IStorageService storageService;

        public SavePurchaseCommandHandler(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        public async Task<SavePurchaseResponse> Handle(SavePurchaseCommand request, CancellationToken cancellationToken)
        {
            // Saving is the whole job: the reply is a new empty response, whatever was kept under
            // this key before.
            await storageService.SetSecureAsync("SECURE_STORAGE_PURCHASE_TOKEN", request.Token);
            return new SavePurchaseResponse();
        }
    }
}
