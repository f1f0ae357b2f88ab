/*
 * Declares asynchronous vehicle storage: list all, look up by integer id, save and remove. Both
 * save and remove complete with the Rx Unit value, unlike the save methods of the other
 * repositories.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelsaDex.Vehicle;
using System.Reactive;
using System.Reactive.Threading.Tasks;

namespace QuariTor.Repositories
{
    public interface IVehiclesRepository
    {
        #region Public Methods

        Task<IEnumerable<VehicleModel>> GetAll();
        Task<VehicleModel> GetById(int id);
        Task<Unit> Save(VehicleModel vehicle);
        Task<Unit> Remove(VehicleModel vehicle);

        #endregion
    }
}
