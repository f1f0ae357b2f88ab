/*
 * Keeps the signed-in user's contact model in the UserAccount blob cache under the single key
 * "user"; saving flushes the cache after the insert and then passes on any insert failure.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using BelsaDex.Contact;

namespace QuariTor.Repositories
{
    public class UserRepository : IUserRepository
    {
        public Task<ContactModel> GetUser()
        {
            return BlobCache.UserAccount.GetObject<ContactModel>("user").ToTask();
        }

        public Task SaveUser(ContactModel user)
        {
            return BlobCache.UserAccount
            .InsertObject("user", user)
            .ToTask()
            .ContinueWith(task => { BlobCache.UserAccount.Flush().Wait(); task.GetAwaiter().GetResult(); });
        }

        /// <summary>
        /// InvalidateAll empties the whole UserAccount cache, not just "user", so the cards,
        /// permits, vehicles and notification settings that the other repositories keep there are
        /// removed too.
        /// </summary>
        public Task<Unit> RemoveCurrentUser()
        {
            return BlobCache.UserAccount
            .InvalidateAll()
            .ToTask()
            .ContinueWith(task => BlobCache.UserAccount.Flush().Wait());
        }
    }
}
