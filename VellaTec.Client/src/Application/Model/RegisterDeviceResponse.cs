/*
 * Device registration result that adds a RegistrationId string to the inherited status.
 */
namespace VellaTec.Client.Application.Model
{
    public class RegisterDeviceResponse : ResponseBase
    {
        public string RegistrationId { get; set; }
    }
}
