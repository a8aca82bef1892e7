/*
 * Friend-request creation result that adds a RequestToken string to the ResponseBase status.
 */
namespace VellaTec.Client.Application.Model
{
    public class CreateFriendRequestResponse : ResponseBase
    {
        public string RequestToken { get; set; }
    }
}
