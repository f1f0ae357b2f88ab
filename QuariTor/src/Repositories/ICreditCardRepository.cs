/*
 * Declares asynchronous local storage of credit card models: list all, fetch one by integer id,
 * save, and remove. Removal completes with the Rx Unit value.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using BelsaDex.CreditCard;

namespace QuariTor.Repositories
{
    public interface ICreditCardRepository
    {
        #region Public Methods

        Task<IEnumerable<CreditCardModel>> GetAll();
        Task<CreditCardModel> GetById(int id);
        Task Save(CreditCardModel model);
        Task<Unit> Remove(CreditCardModel card);

        #endregion
    }
}
