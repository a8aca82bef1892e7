/*
 * Connection-check result that starts with IsConnected false while the base sets Success true.
 */
namespace VellaTec.Client.Application.Model
{
    public class IsUserConnectedResponse : ResponseBase
    {
        public IsUserConnectedResponse()
        {
            IsConnected = false;
        }

        public bool IsConnected { get; set; }
    }
}
