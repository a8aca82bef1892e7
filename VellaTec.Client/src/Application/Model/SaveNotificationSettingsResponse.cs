/*
 * Result of saving notification settings, with only the inherited status fields.
 */
namespace VellaTec.Client.Application.Model
{
    public class SaveNotificationSettingsResponse : ResponseBase
    {
    }
}
