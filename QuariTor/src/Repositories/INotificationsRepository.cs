/*
 * Declares asynchronous reading and saving of a notification settings model; neither call takes an
 * identifier.
 */
using BelsaDex.Contact;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace QuariTor.Repositories
{
    public interface INotificationsRepository
    {
        #region Public Methods

        Task<NotificationSettingsModel> GetNotification();
        Task Save(NotificationSettingsModel notif);

        #endregion
    }
}
