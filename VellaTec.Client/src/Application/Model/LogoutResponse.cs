/*
 * Logout result with only the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class LogoutResponse : ResponseBase
    {
    }
}
