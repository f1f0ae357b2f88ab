/*
 * Reads notification settings from the local store. Saving sends them to the API first and then
 * caches the model the API returns, so the stored copy reflects what the server sent back rather
 * than the input.
 */
using QuariTor.Repositories;
using BelsaDex.Contact;
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public class NotificationService : INotificationService
    {
        private readonly INotificationsRepository _notificationRepository;
        private readonly IApiRepository _apiRepository;

        public NotificationService(INotificationsRepository notificationsRepository, IApiRepository apiRepository)
        {
            _notificationRepository = notificationsRepository;
            _apiRepository = apiRepository;
        }

        public async Task<NotificationSettingsModel> GetNotification()
        {
            return await _notificationRepository.GetNotification();
        }

        public async Task<NotificationSettingsModel> Save(NotificationSettingsModel model)
        {
            // If the API call throws, nothing is written locally.
            var response = await _apiRepository.SaveNotificationSettings(model);
            await _notificationRepository.Save(response);
            return response;
        }
    }
}
