/*
 * Carries an authorization code and is answered with the same AuthenticateResponse as
 * AuthenticateCommand.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class GAuthenticateCommand : IRequest<AuthenticateResponse>
    {
        public GAuthenticateCommand(string authCode)
        {
            AuthCode = authCode;
        }

        public string AuthCode { get; set;}
    }
}
