/*
 * MediatR request holding a username and password, both set only by the constructor, answered with
 * an AuthenticateResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class AuthenticateCommand : IRequest<AuthenticateResponse>
    {
        public AuthenticateCommand(string username, string password)
        {
            Username = username;
            Password = password;
        }
        public string Username { get; }
        public string Password { get; }
    }
}
