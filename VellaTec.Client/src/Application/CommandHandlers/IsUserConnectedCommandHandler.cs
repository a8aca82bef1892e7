/*
 * A MediatR handler that reports whether a user is signed in by asking the account token service,
 * without contacting the account service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    public class IsUserConnectedCommandHandler : IRequestHandler<IsUserConnectedCommand, IsUserConnectedResponse>
    {
        private readonly IAccountTokenService accountTokenService;

        public IsUserConnectedCommandHandler(IAccountTokenService accountTokenService)
        {
            this.accountTokenService = accountTokenService;
        }

        /// <summary>
        /// Connected while an unexpired token is stored; the token service drops an expired one.
        /// </summary>
        public async Task<IsUserConnectedResponse> Handle(IsUserConnectedCommand request, CancellationToken cancellationToken)
        {
            var token = await accountTokenService.GetAccountTokenAsync();
            // Only null is tested; the token's content, expiry included, is not read here.
            return new IsUserConnectedResponse() { IsConnected = token != null };
        }
    }
}
