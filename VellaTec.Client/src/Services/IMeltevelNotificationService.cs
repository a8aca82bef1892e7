/*
 * Declares asynchronous reading and saving of notification settings, where the save takes a whole
 * settings object.
 */
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;

namespace VellaTec.Client.Services
{
    public interface IMeltevelNotificationService : IMeltevelApiService
    {
        Task<GetNotificationSettingsResponse> GetNotificationSettingsAsync();

        Task<SaveNotificationSettingsResponse> SaveNotificationSettingsAsync(UserNotificationSettings notificationSettings);
    }
}
