/*
 * Declares card operations: list, save, remove, mark a card as last used, and fetch the default
 * card. Remove returns a DeleteCreditCardModel result.
 */
using BelsaDex.CreditCard;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public interface ICreditCardsService
    {
        #region Public Methods

        Task<IEnumerable<CreditCardModel>> GetAll();
        Task Save(CreditCardModel card);
        Task<DeleteCreditCardModel> Remove(CreditCardModel card);
        Task SetLastUsed(CreditCardModel card);
        Task<CreditCardModel> GetDefault();

        #endregion
    }
}
