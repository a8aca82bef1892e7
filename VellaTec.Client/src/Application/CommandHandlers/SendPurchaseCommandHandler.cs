/*
 * Sends the purchase token kept by SavePurchaseCommandHandler to the account service and removes
 * it from secure storage once the send succeeds.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// Sends the kept purchase; without one the reply is not successful. A failed send keeps it for the next try.
    /// </summary>
    public class SendPurchaseCommandHandler : IRequestHandler<SendPurchaseCommand, SendPurchaseResponse>
    {
        private readonly IStorageService storageService;
        private readonly IMeltevelAccountService accountService;

        public SendPurchaseCommandHandler(IStorageService storageService, IMeltevelAccountService accountService)
        {
            this.storageService = storageService;
            this.accountService = accountService;
        }

        public async Task<SendPurchaseResponse> Handle(SendPurchaseCommand request, CancellationToken cancellationToken)
        {
            var token = await storageService.GetSecureAsync<PurchaseToken>("SECURE_STORAGE_PURCHASE_TOKEN");
            // With nothing kept, the reply is a failure and no call is made; its error code stays
            // at its default.
            if (token == null)
            {
                return new SendPurchaseResponse() { Success = false };
            }

            var response = await accountService.PurchaseAsync(token);
            // The removal comes after the call and only on success, so the token is never lost
            // before the service has accepted it.
            if (response.Success)
            {
                storageService.RemoveSecureValue("SECURE_STORAGE_PURCHASE_TOKEN");
                // FromRestaure is copied from the kept token onto the reply, on the success path
                // only.
                response.FromRestaure = token.FromRestaure;
            }
            return response;
        }
    }
}
