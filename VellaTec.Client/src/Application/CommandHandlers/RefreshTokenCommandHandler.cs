/*
 * Asks the account service for a refreshed token and, on success, stores the token, its expiry and
 * the premium flag through the account token service.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// The refreshed token replaces the kept one, with its current premium flag.
    /// </summary>
    public class RefreshTokenCommandHandler : IRequestHandler<RefreshTokenCommand, AuthenticateResponse>
    {
        private readonly IMeltevelAccountService accountService;
        private readonly IAccountTokenService accountTokenService;

        public RefreshTokenCommandHandler(IMeltevelAccountService accountService, IAccountTokenService accountTokenService)
        {
            this.accountService = accountService;
            this.accountTokenService = accountTokenService;
        }

        public async Task<AuthenticateResponse> Handle(RefreshTokenCommand request, CancellationToken cancellationToken)
        {
            var response = await accountService.RefreshToken();
            // On failure the kept token is left as it is, and the caller gets the failed response
            // with its error code.
            if (response.Success)
            {
                await accountTokenService.SetAccountTokenAsync(response.Token, response.Expires, response.IsPremium);
            }
            // The service's response goes back unchanged either way.
            return response;
        }
    }
}
