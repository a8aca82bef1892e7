/*
 * Requests deletion of the stored token exchange of one TokenExchangeType, answered with
 * DeleteTokenExchangeResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class DeleteTokenExchangeCommand : IRequest<DeleteTokenExchangeResponse>
    {
        public DeleteTokenExchangeCommand(TokenExchangeType tokenExchangeType)
        {
            this.TokenExchangeType = tokenExchangeType;
        }

        public TokenExchangeType TokenExchangeType { get; }
    }
}
