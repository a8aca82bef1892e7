/*
 * A MediatR handler that signs in with a username and password through the account service and
 * returns that service's reply.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;

namespace VellaTec.Client.Application.CommandHandlers
{
    /// <summary>
    /// A successful sign-in keeps the session token.
    /// </summary>
    public class AuthenticateCommandHandler : IRequestHandler<AuthenticateCommand, AuthenticateResponse>
    {
        private readonly IMeltevelAccountService accountService;
        private readonly IAccountTokenService accountTokenService;

        public AuthenticateCommandHandler(IMeltevelAccountService accountService, IAccountTokenService accountTokenService)
        {
            this.accountService = accountService;
            this.accountTokenService = accountTokenService;
        }

        public async Task<AuthenticateResponse> Handle(AuthenticateCommand request, CancellationToken cancellationToken)
        {
            var response = await accountService.AuthenticateAsync(request.Username, request.Password);
            if (response.Success)
            {
                // The token, expiry and premium flag are saved together and awaited, so they are
                // stored before the caller sees the reply.
                await accountTokenService.SetAccountTokenAsync(response.Token, response.Expires, response.IsPremium);
            }
            // A failed reply is returned unchanged, and this handler leaves any stored token as it
            // was.
            return response;
        }
    }
}
