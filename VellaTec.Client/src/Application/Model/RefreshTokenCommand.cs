/*
 * MediatR request answered with an AuthenticateResponse, carrying the two flags ForcePremimum and
 * FromRestaure exactly as the constructor receives them.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class RefreshTokenCommand : IRequest<AuthenticateResponse>
    {
        public RefreshTokenCommand(bool forcePremimum, bool fromRestaure)
        {
            ForcePremimum = forcePremimum;
            FromRestaure = fromRestaure;
        }

        public bool ForcePremimum { get; }
        public bool FromRestaure { get; }

    }
}
