/*
 * Permits can be listed, saved, removed and looked up by integer id, all asynchronously. Removal
 * completes with the Rx Unit value, while save returns a plain Task.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using BelsaDex.Tariff;

namespace QuariTor.Repositories
{
    /// <summary>
    /// Local store of permits for display.
    /// </summary>
    public interface IPermitsRepository
    {
        #region Public Methods

        Task<IEnumerable<PermitDisplayModel>> GetAll();
        Task Save(PermitDisplayModel permit);
        Task<Unit> Remove(PermitDisplayModel permit);
        Task<PermitDisplayModel> GetById(int permitId);

        #endregion
    }
}
