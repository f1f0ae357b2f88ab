/*
 * Reads and writes vehicle models in the UserAccount blob cache under "vehicle" plus the vehicle
 * id, returning Tasks; unlike the permit and user repositories, nothing here flushes the cache
 * after a write.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using BelsaDex.Vehicle;

namespace QuariTor.Repositories
{
    public class VehicleRepository : IVehiclesRepository
    {
        public Task<IEnumerable<VehicleModel>> GetAll()
        {
            return BlobCache.UserAccount.GetAllObjects<VehicleModel>().ToTask();
        }

        public Task<VehicleModel> GetById(int id)
        {
            // GetById(5) reads the key "vehicle5", which is the key Save and Remove build for a
            // vehicle whose Id holds 5.
            return BlobCache.UserAccount.GetObject<VehicleModel>("vehicle" + id.ToString()).ToTask();
        }

        public Task<Unit> Save(VehicleModel vehicle)
        {
            return BlobCache.UserAccount.InsertObject("vehicle" + vehicle.Id.Value, vehicle).ToTask();
        }

        public Task<Unit> Remove(VehicleModel vehicle)
        {
            return BlobCache.UserAccount.Invalidate("vehicle" + vehicle.Id.Value.ToString()).ToTask();
        }
    }
}
