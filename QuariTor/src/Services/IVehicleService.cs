/*
 * Declares asynchronous vehicle operations: list all, look up by integer id, save, remove, mark as
 * last used and get a default.
 */
using BelsaDex.Vehicle;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public interface IVehicleService
    {
        Task<IEnumerable<VehicleModel>> GetAll();

        Task<VehicleModel> GetById(int id);

        Task Save(VehicleModel vehicle);

        /// <summary>
        /// Unlike Save and SetLastUsed, removal returns a DeleteVehicleModel result.
        /// </summary>
        Task<DeleteVehicleModel> Remove(VehicleModel vehicle);

        Task SetLastUsed(VehicleModel vehicle);
        
        Task<VehicleModel> GetDefault();
    }
}
