/*
 * Parameterless MediatR request answered with a LogoutResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class LogoutCommand : IRequest<LogoutResponse>
    {
    }
}
