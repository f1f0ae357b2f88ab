using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using BelsaDex.Contact;
using BelsaDex.Tariff;

namespace QuariTor.Repositories
{
    public class NotificationsRepository : INotificationsRepository
    {
        public Task<NotificationSettingsModel> GetNotification()
        {
            // All notification settings are stored under a single fixed key, so each save replaces
            // the previous one.
            return BlobCache.UserAccount.GetObject<NotificationSettingsModel>("notification").ToTask();
        }

        public Task Save(NotificationSettingsModel notifications)
        {
            // Flushing after the insert writes the change to disk straight away; the flush runs
            // even if the insert failed, and the insert's failure is then passed on.
            return BlobCache.UserAccount
            .InsertObject("notification", notifications)
            .ToTask()
            .ContinueWith(task => { BlobCache.UserAccount.Flush().Wait(); task.GetAwaiter().GetResult(); });

        }
    }
}
