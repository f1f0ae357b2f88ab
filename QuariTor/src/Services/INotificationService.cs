/*
 * Declares fetching and saving notification settings. Here Save returns a settings model, whereas
 * the repository's Save returns a plain Task.
 */
using BelsaDex.Contact;
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public interface INotificationService
    {
        #region Public Methods

        Task<NotificationSettingsModel> GetNotification();
        Task<NotificationSettingsModel> Save(NotificationSettingsModel notif);

        #endregion
    }
}
