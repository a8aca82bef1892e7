/*
 * Authentication result: a token with its Expires number, the username and a premium flag, plus
 * ResponseBase status.
 */
namespace VellaTec.Client.Application.Model
{
    public class AuthenticateResponse : ResponseBase
    {
        public string Token { get; set; }
        public long Expires { get; set; }
        public string Username { get; set; }
        public bool IsPremium { get; set; }
    }
}
