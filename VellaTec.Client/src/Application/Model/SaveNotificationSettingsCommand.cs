/*
 * MediatR request carrying a full UserNotificationSettings object, answered with
 * SaveNotificationSettingsResponse. The object is held by reference, so later changes to it show
 * here.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class SaveNotificationSettingsCommand : IRequest<SaveNotificationSettingsResponse>
    {
        public SaveNotificationSettingsCommand(UserNotificationSettings notificationSettings)
        {
            NotificationSettings = notificationSettings;
        }

        public UserNotificationSettings NotificationSettings { get; }
    }
}
