/*
 * Declares asynchronous operations: one general Sync plus separate SyncCards and SyncPermits
 * calls.
 */
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public interface ISyncService
    {
        Task Sync();

        Task SyncCards();

        Task SyncPermits();
    }
}
