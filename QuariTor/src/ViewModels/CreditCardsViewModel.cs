/*
 * Backs a list of saved credit cards. LoadCommand fetches all cards from the card service into
 * CardsList and sets NoResults. DeleteCardCommand removes one card through the service and reports
 * through OnDeleted or OnDeleteError. Both methods share IsBusy, so a load or delete started while
 * the other runs returns at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuariTor.Helpers;
using QuariTor.Services;
using BelsaDex.CreditCard;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class CreditCardsViewModel : BaseViewModel
    {
        string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        bool _noResults;
        public bool NoResults
        {
            get => _noResults;
            set => SetProperty(ref _noResults, value);
        }

        public ObservableRangeCollection<CreditCardModel> CardsList
        {
            get => _cards;
            set => SetProperty(ref _cards, value);
        }

        private readonly ICreditCardsService _cardService;

        ObservableRangeCollection<CreditCardModel> _cards = new ObservableRangeCollection<CreditCardModel>(); 

        public Command<CreditCardModel> DeleteCardCommand;
        public Command LoadCommand;
        public CreditCardsViewModel(ICreditCardsService cardService)
        {
            _cardService = cardService;
            // The setter stores the new collection in _cards, so _cards and CardsList refer to the
            // same list from here on.
            CardsList = new ObservableRangeCollection<CreditCardModel>();
            LoadCommand = new Command(async () => await Load());
            DeleteCardCommand = new Command<CreditCardModel>(async (card) => await RemoveCard(card));
        }

        public Action<CreditCardModel> OnDeleted { get; set; }
        public Action<CreditCardModel, string> OnDeleteError { get; set; }

        public async Task RemoveCard(CreditCardModel item)
        {
            if (IsBusy)
            { return; }

            IsBusy = true;
            try
            {
                await _cardService.Remove(item);
                // IsBusy is cleared before the callbacks, so a handler can start another load or
                // delete at once.
                IsBusy = false;
                OnDeleted.Invoke(item);
            }
            catch (ApiException e)
            {
                IsBusy = false;
                OnDeleteError?.Invoke(item, e.Message);
            }
            catch (Exception)
            {
                IsBusy = false;
                OnDeleteError?.Invoke(item, "Failed to delete credit card!");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// An exception from GetAll is only logged, and IsBusy is cleared for later loads and
        /// deletes.
        /// </summary>
        private async Task Load()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // If GetAll throws, the list is not cleared and keeps the cards from the previous
                // load.
                var cards = await _cardService.GetAll();
                _cards.Clear();
                CardsList.Clear();
                CardsList.AddRange(cards);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                IsBusy = false;
            }

            // Set after the try, so it also reflects the list after a failed load; the change
            // notice is raised explicitly because the collection instance itself does not change.
            NoResults = CardsList.Count == 0;
            OnPropertyChanged(nameof(CardsList));
        }

    }
}
