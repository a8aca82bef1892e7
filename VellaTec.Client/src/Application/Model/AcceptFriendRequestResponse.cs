/*
 * Accept-friend-request result carrying only the inherited success flag and error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class AcceptFriendRequestResponse : ResponseBase
    {
    }
}
