/*
 * Stores permit display models in the UserAccount blob cache under "permit" plus the permit id and
 * exposes each operation as a Task. Save and Remove flush the cache after their change, and the
 * returned task completes only after that flush; reads go straight to the cache.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using BelsaDex.Tariff;

namespace QuariTor.Repositories
{
    public class PermitsRepository : IPermitsRepository
    {
        public Task<IEnumerable<PermitDisplayModel>> GetAll()
        {
            return BlobCache.UserAccount.GetAllObjects<PermitDisplayModel>().ToTask();
        }

        public Task Save(PermitDisplayModel permit)
        {
            return BlobCache.UserAccount
            .InsertObject("permit" + permit.PermitId, permit)
            .ToTask()
            .ContinueWith(task => { BlobCache.UserAccount.Flush().Wait(); task.GetAwaiter().GetResult(); });
        }

        /// <summary>
        /// The continuation runs Flush whether or not the invalidate succeeded and does not read
        /// the invalidate task, so the returned Task&lt;Unit&gt; carries the flush's result rather
        /// than the removal's.
        /// </summary>
        public Task<Unit> Remove(PermitDisplayModel permit)
        {
            return BlobCache.UserAccount
            .Invalidate("permit" + permit.PermitId)
            .ToTask()
            .ContinueWith(_ => BlobCache.UserAccount.Flush().Wait());
        }

        public Task<PermitDisplayModel> GetById(int permitId)
        {
            return BlobCache.UserAccount.GetObject<PermitDisplayModel>("permit" + permitId).ToTask();
        }
    }
}
