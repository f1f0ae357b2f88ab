/*
 * Keeps the server and the local card store in step for the user's payment cards. Adding or
 * removing a card goes to the API first, then to the local repository, and then the default card
 * is re-read from the server into the user record. After each add or remove, a "CardsUpdated"
 * message is posted on the main thread so listeners can refresh. The user record's
 * LastUsedCreditCard holds only an Id, and GetDefault looks the full card up among the locally
 * stored cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariTor.Repositories;
using BelsaDex.CreditCard;
using Xamarin.Forms;

namespace QuariTor.Services
{
    public class CreditCardsService : ICreditCardsService
    {
        private readonly ICreditCardRepository _cardsRepository;
        private readonly IApiRepository _apiRepository;
        private readonly IUserRepository _userRepository;

        public CreditCardsService(ICreditCardRepository cardRepository, IApiRepository apiRepository,IUserRepository userRepository)
        {
            _cardsRepository = cardRepository;
            _apiRepository = apiRepository;
            _userRepository = userRepository;
        }
        public Task<IEnumerable<CreditCardModel>> GetAll()
        {
            return _cardsRepository.GetAll();
        }

        /// <summary>
        /// card.Id must have a value, since .Value throws otherwise. The API delete runs before the
        /// local removal, so if the API call throws, the local card stays in place.
        /// </summary>
        public async Task<DeleteCreditCardModel> Remove(CreditCardModel card)
        {
            // Update api
            var response = await _apiRepository.DeleteCreditCard(new DeleteCreditCardModel { CreditCardId = card.Id.Value });
            
            // Update Db
            await _cardsRepository.Remove(card);

            // A failure to fetch the server default is only logged. A remove that already
            // succeeded on the API and locally still notifies listeners and returns the API
            // response.
            try
            {
                await SyncDefaultCard();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // The message is posted to the UI thread with the sender typed as ICreditCardsService,
            // so subscribers must register with that type and the "CardsUpdated" name.
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send<ICreditCardsService>(this, "CardsUpdated");
            });
            return response;
        }

        public async Task SetLastUsed(CreditCardModel card)
        {
            var user = await _userRepository.GetUser();
            user.LastUsedCreditCard = new CreditCardModel() {Id = card.Id};
            await _userRepository.SaveUser(user);
        }

        public async Task<CreditCardModel> GetDefault()
        {
            var user = await _userRepository.GetUser();
            var card = user.LastUsedCreditCard;
            var cards = await _cardsRepository.GetAll();

            if (card != null && card.Id.HasValue)
            {
                // If the stored Id is not among the local cards, this yields null rather than
                // falling back to an active card.
                return cards.FirstOrDefault(x => x.Id == card.Id);
            }
            
            // With no last-used Id, the first card flagged Active is chosen, or null if none is
            // active.
            return cards.FirstOrDefault(x => x.Active);
        }

        public async Task Save(CreditCardModel card)
        {
            // Update api
            var newCard = await _apiRepository.AddCreditCard(card);

            // Update Db
            await _cardsRepository.Save(newCard);

            // Unlike in Remove, an exception here is not caught, so the update message below is
            // not sent.
            await  SyncDefaultCard();

            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send<ICreditCardsService>(this, "CardsUpdated");
            });
        }
        
        private async Task SyncDefaultCard()
        {
            var defaults = await _apiRepository.GetDefaultSettings();
            var user = await _userRepository.GetUser();
            // Overwrites the last-used card with a new model that carries only the server's
            // selected Id, so any other fields of the previous model are dropped.
            user.LastUsedCreditCard =  new CreditCardModel() {Id = defaults.SelectedCreditCardId};
            await _userRepository.SaveUser(user);
        }   
    }
}
