/*
 * Loads the default vehicle and credit card and saves them back as the default settings.
 * LoadCommand must run first: it fills Vehicle and Card, and SaveSettingsCommand sends their Id
 * values to the API service. After that, the save marks both as last used through their own
 * services. The calls of a save run in order, so a failure in any one skips the rest and OnSaved,
 * and is reported through OnSaveError instead.
 */
using System;
using System.Threading.Tasks;
using QuariTor.Services;
using BelsaDex.Account;
using BelsaDex.CreditCard;
using BelsaDex.Vehicle;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class DefaultSettingsViewModel : BaseViewModel
    {
        private readonly IVehicleService _vehicleService;
        private readonly ICreditCardsService _cardsService;
        private readonly IApiService _apiService;
        private readonly IUserService _userService;

        private VehicleModel _vehicle;
        public VehicleModel Vehicle
        {
            get { return _vehicle; }
            set { SetProperty(ref _vehicle, value); }
        }
        private CreditCardModel _card;
        public CreditCardModel Card
        {
            get { return _card; }
            set { SetProperty(ref _card, value); }
        }

        public Action OnSaved;
        public Action<string> OnSaveError;

        public Command SaveSettingsCommand { get; }
        public Command LoadCommand { get; }
        
        public DefaultSettingsViewModel(IVehicleService vehicleService, ICreditCardsService cardsService, IApiService apiService)
        {
            _vehicleService = vehicleService;
            _cardsService = cardsService;
            _apiService = apiService;

            LoadCommand = new Command(async () => await Load());
            SaveSettingsCommand = new Command(async () => await SaveSettings());
        }

        /// <summary>
        /// Vehicle is fetched before Card, so a failure in the vehicle call leaves Card unloaded.
        /// Errors go only to the console, and no callback runs.
        /// </summary>
        private async Task Load()
        {
            // If GetDefault returns null or fails, a later save fails on Card.Id or Vehicle.Id
            // and the generic error message is reported.
            try
            {
                Vehicle = await _vehicleService.GetDefault();
                Card = await _cardsService.GetDefault();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        
        async Task SaveSettings()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                await _apiService.SaveDefaultSettings(new DefaultSettingsModel
                {
                    SelectedCreditCardId = Card.Id,
                    SelectedVehicleId = Vehicle.Id
                });

                // The card and vehicle are marked as last used only after the API has accepted the
                // settings.
                await _cardsService.SetLastUsed(Card);
                await _vehicleService.SetLastUsed(Vehicle);

                // OnSaved must be assigned, since it is called directly; OnSaveError may stay
                // null.
                OnSaved();
            }
            catch (ApiException e)
            {
                OnSaveError?.Invoke(e.Message);
            }
            catch (Exception e)
            {
                OnSaveError?.Invoke("Failed to save settings");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
