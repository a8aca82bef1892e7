/*
 * MediatR request carrying one TokenExchange object, answered with a SaveTokenExchangeResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class SaveTokenExchangeCommand : IRequest<SaveTokenExchangeResponse>
    {
        public SaveTokenExchangeCommand(TokenExchange tokenExchange)
        {
            TokenExchange = tokenExchange;
        }

        public TokenExchange TokenExchange { get; }
    }
}
