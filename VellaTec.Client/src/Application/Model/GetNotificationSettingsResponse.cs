/*
 * Result carrying the user's UserNotificationSettings alongside the inherited success flag and
 * error code.
 */
namespace VellaTec.Client.Application.Model
{
    public class GetNotificationSettingsResponse : ResponseBase
    {
        public UserNotificationSettings NotificationSettings { get; set; }
    }
}
