/*
 * Keeps credit card models in Akavache's UserAccount blob cache under keys made of "card" plus the
 * card's id, and turns each cache observable into a Task with ToTask so callers can await it.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using BelsaDex.CreditCard;

namespace QuariTor.Repositories
{
    public class CreditCardRepository : ICreditCardRepository
    {
        public Task<IEnumerable<CreditCardModel>> GetAll()
        {
            return BlobCache.UserAccount.GetAllObjects<CreditCardModel>().ToTask();
        }

        public Task<CreditCardModel> GetById(int id) 
        {
            // With id 7 the key read is "card7", the same key Save writes for a card whose Id is
            // 7; GetAllObjects above returns every stored CreditCardModel without using keys.
            return BlobCache.UserAccount.GetObject<CreditCardModel>("card" + id.ToString()).ToTask();
        }

        public Task Save(CreditCardModel card)
        {
            return BlobCache.UserAccount.InsertObject("card" + card.Id, card).ToTask();
        }

        public Task<Unit> Remove(CreditCardModel card)
        {
            return BlobCache.UserAccount.Invalidate("card" + card.Id.Value).ToTask();
        }
    }
}
