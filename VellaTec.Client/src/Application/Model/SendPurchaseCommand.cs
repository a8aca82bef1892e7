/*
 * Parameterless MediatR request answered with a SendPurchaseResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class SendPurchaseCommand : IRequest<SendPurchaseResponse>
    {

    }
}
