/*
 * Declares permit listing, lookup by integer id, and building a new permit from a request model.
 * Save stores a permit together with its vehicle, its location, a CVV string and an optional block
 * id.
 */
using BelsaDex;
using BelsaDex.Location;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public interface IPermitService
    {
        #region Public Methods

        Task<IEnumerable<PermitDisplayModel>> GetAll();
        Task<PermitDisplayModel> GetById(int id);
        Task<PermitModel> GetNewPermit(NewPermitRequestModel permit);
        Task Save(PermitModel permit, VehicleModel vehicleModel, LocationModel location, string cvv, int? blockid);

        #endregion
    }
}
