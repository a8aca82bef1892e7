/*
 * MediatR request carrying one PurchaseToken, answered with a SavePurchaseResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class SavePurchaseCommand : IRequest<SavePurchaseResponse>
    {
        public SavePurchaseCommand(PurchaseToken token)
        {
            Token = token;
        }

        public PurchaseToken Token { get; }
    }
}
