/*
 * Holds a notification Handle string and its RegistrationId string.
 */
namespace VellaTec.Client.Application.Model
{
    public class NotificationGlobalSettings
    {
        public string Handle { get; set; }
        public string RegistrationId { get; set; }
    }
}
