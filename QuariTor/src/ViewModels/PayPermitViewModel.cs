/*
 * Drives the permit payment page. The constructor takes the permit, location, vehicle and an
 * optional block id, works out an end-time warning, and starts a lookup of SMS notification
 * settings; LoadCommand then fills SelectedCard with the default card. Payment has two routes:
 * PayPermitCommand saves through the permit service once a card is chosen and the CVV rule in
 * IsCvvValid holds, and otherwise asks the view for a CVV through AskForCVVEvent. The IFrame
 * commands open Advam payment or add-card pages, or save with no payment when the cost is not
 * above zero. PayPermit and LoadPreLoadedAdvamPayIFrame share IsBusy, and results reach the view
 * through PermitSaved, OnPayFailed and alert popups.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Refit;
using QuariTor.Helpers;
using QuariTor.Services;
using QuariTor.Views;
using BelsaDex.Advam;
using BelsaDex.CreditCard;
using BelsaDex.Enums;
using BelsaDex.Location;
using BelsaDex.Tariff;
using BelsaDex.ToastMessages;
using BelsaDex.Vehicle;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class PayPermitViewModel : BaseViewModel
    {
        #region Classes

        /// <summary>
        /// One entry of the vehicle type picker: image file name, enum value and display text.
        /// </summary>
        public class VehicleTypeModel
        {
            public string Icon { get; set; }
            public VehicleTypeEnum Type { get; set; }
            public string Label { get; set; }

        }
        #endregion

        #region Private

        private PermitModel _permitModel;
        private CreditCardModel _card;
        private string _selectCardHint;
        private LocationModel _locationModel;
        private VehicleModel _vehicleModel;
        private bool _isCardSelected;
        private bool _showSMSWarning;
        private string _cvvInput;
        private bool _hasWarning;
        private string _warning;

        private string _cardValidation;
        private string _cvvValidation;
        ObservableRangeCollection<VehicleTypeModel> _vehicleTypes = new ObservableRangeCollection<VehicleTypeModel>();
        private readonly IPermitService _permitService;
        private readonly ICreditCardsService _cardsService;
        private readonly IAdvamIFrameService _advamIFrameService;
        /// <summary>
        /// Passed unchanged to every save and payment page; null when the constructor received
        /// none.
        /// </summary>
        private int? _blockId = null;

        #endregion

        #region Properties
        /// <summary>
        /// Set by the page; the IFrame routes and the popups push and pop through it, so it must be
        /// assigned before those commands run.
        /// </summary>
        public INavigation Navigation { get; set; }

        public ObservableRangeCollection<VehicleTypeModel> VehicleTypes
        {
            get
            {
                return _vehicleTypes;
            }
            set
            {
                SetProperty(ref _vehicleTypes, value);

            }
        }

        public PermitModel PermitModel { get { return _permitModel; } set { SetProperty(ref _permitModel, value); } }

        /// <summary>
        /// Optional; invoked only after PayPermit's save succeeds.
        /// </summary>
        public Action PermitSaved { get; set; }
        /// <summary>
        /// Invoked without a null check, so the page must set it before PayPermitCommand runs.
        /// </summary>
        public Action<string> OnPayFailed { get; set; }

        public CreditCardModel SelectedCard
        {
            get
            {
                return _card;
            }
            set
            {
                SetProperty(ref _card, value);
                // Setting null, for example when Load gets no default card, turns the hint back to
                // the prompt and raises the "No credit card selected" toast through ValidateCard.
                IsCardSelected = (value != null);
                SelectCardHint = IsCardSelected ? "XXXX XXXX XXXX " : "Select credit card...";
                ValidateCard();
            }
        }

        public string SelectCardHint
        {
            get { return _selectCardHint; }
            set { SetProperty(ref _selectCardHint, value); }
        }

        public LocationModel LocationModel { get { return _locationModel; } set { SetProperty(ref _locationModel, value); } }
        public VehicleModel VehicleModel { get { return _vehicleModel; } set { SetProperty(ref _vehicleModel, value); } }
        public bool IsCardSelected { get { return _isCardSelected; } set { SetProperty(ref _isCardSelected, value); } }
        public bool ShowSMSWarning { get { return _showSMSWarning; } set { SetProperty(ref _showSMSWarning, value); } }

        public string CVVInput
        {
            get
            {
                return _cvvInput;
            }
            set
            {
                SetProperty(ref _cvvInput, value);
                // Once a value makes IsCvvValid true (any non-empty text, or any value at all for
                // a free or below-threshold permit), the payment command runs straight away, so
                // the CVV prompt ends in a purchase without another tap; while a payment is
                // running, PayPermit's IsBusy check drops the repeat.
                if (IsCvvValid())
                {
                    PayPermitCommand.Execute(null);
                }
            }
        }

        public bool HasWarning
        {
            get
            {
                return _hasWarning;
            }
            set
            {
                SetProperty(ref _hasWarning, value);
            }
        }

        public string Warning
        {
            get
            {
                return _warning;
            }
            set
            {
                SetProperty(ref _warning, value);
            }
        }

        public string CardValidation
        {
            get
            {
                return _cardValidation;
            }
            set
            {
                SetProperty(ref _cardValidation, value);
            }
        }

        public string CVVValidation
        {
            get
            {
                return _cvvValidation;
            }
            set
            {
                SetProperty(ref _cvvValidation, value);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised by PayPermit when a CVV is needed, with null sender and args; it is invoked
        /// without a null check, so the view must subscribe before paying.
        /// </summary>
        public event EventHandler AskForCVVEvent;
        #endregion

        #region Commands
        public Command PayPermitCommand { get; }
        public Command PayPermitIFrameCommand { get; }
        public Command PayPermitIFrameLoadCommand { get; }
        public Command LoadCommand { get; }
        #endregion

        #region Constructor
        public PayPermitViewModel(IPermitService permitService, ICreditCardsService cardsService, IAdvamIFrameService advamIFrameService, PermitModel permitModel, LocationModel locationModel, VehicleModel vehicle, DateTime endDateTime, int? blockId)
        {
            _permitService = permitService;
            _cardsService = cardsService;
            _advamIFrameService = advamIFrameService;

            PayPermitCommand = new Command(async () => await PayPermit());
            PayPermitIFrameCommand = new Command(async () => await PayPermitIFrame());
            PayPermitIFrameLoadCommand = new Command(async () => await PayPermitIFrameLoad());
            LoadCommand = new Command(async () => await Load());
            // The method is async void, so it returns at its first await: ShowSMSWarning is set
            // later, possibly after the page has bound, and its failures never reach the
            // constructor.
            this.SetNotifictaionWarning();
            IsCardSelected = false;

            PermitModel = permitModel;
            LocationModel = locationModel;
            VehicleModel = vehicle;
            // Example: an endDateTime of 10:30 on a permit ending 12:00 gives "Same as if paid
            // Until" followed by the date and 10:30 in dd/MM/yyyy HH:mm form, and HasWarning is
            // true; an endDateTime equal to or after EndTime leaves the text empty and HasWarning
            // false.
            Warning = endDateTime < permitModel.EndTime ? $"Same as if paid Until {endDateTime:dd/MM/yyyy HH:mm}" : "";
            HasWarning = endDateTime < permitModel.EndTime;
            // The picker list is fixed at these four entries in this order; the VehicleModel
            // passed in does not change it.
            VehicleTypes = new ObservableRangeCollection<VehicleTypeModel>
            {
                new VehicleTypeModel
                {
                    Icon      = "vt_car.png",
                    Label     = "Car",
                    Type      = VehicleTypeEnum.Car
                },
                new VehicleTypeModel
                {
                    Icon      = "vt_moto.png",
                    Label     = "Motorcycle",
                    Type      = VehicleTypeEnum.Motorcycle
                },
                new VehicleTypeModel
                {
                    Icon      = "vt_scooter.png",
                    Label     = "Electric Motorcycle",
                    Type      = VehicleTypeEnum.ElectricMotorcycle
                },
                new VehicleTypeModel
                {
                    Icon      = "vt_truck.png",
                    Label     = "Heavy Goods Vehicle",
                    Type      = VehicleTypeEnum.HeavyGoodsVehicle
                },
            };

            // IsCardSelected was set false above, so the hint always starts as the prompt text
            // until a card is set.
            SelectCardHint = IsCardSelected ? "XXXX XXXX XXXX " : "Select credit card...";
            _blockId = blockId;
        }

        /// <summary>
        /// Shows the SMS warning when either confirmation SMS or expiry reminder SMS is on; any
        /// error is only written to the console and leaves ShowSMSWarning false.
        /// </summary>
        public async void SetNotifictaionWarning()
        {
            try
            {
                var notification = await App.NotificationService.GetNotification();
                this.ShowSMSWarning = notification.ConfirmationSMS || notification.ExpiryReminderSMS;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        #endregion

        #region Methods

        private async Task Load()
        {
            try
            {
                // A failed lookup leaves SelectedCard unchanged and shows no toast, while a null
                // result goes through the setter and does show one.
                SelectedCard = await _cardsService.GetDefault();
            }
            catch (Exception)
            {
                Console.WriteLine("Failed to get default card!");
            }
        }

        /// <summary>
        /// Steps run in a fixed order: card check, CVV check, busy check, save. The checks come
        /// before IsBusy is set, so a missing card or CVV never locks the page.
        /// </summary>
        private async Task PayPermit()
        {
            if (!Validated())
            {
                ValidateCard();
                return;
            }

            // Ask for the CVV before paying
            if (!IsCvvValid())
            {
                // Example: with CVVThreshold 10 and Cost 20, an empty CVV lands here; with Cost 8
                // it would not. Setting CVVInput afterwards re-executes PayPermitCommand.
                AskForCVVEvent(null, null);
                return;
            }

            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            try
            {
                ActivityMessage = "Purchasing permit, please wait...";

          
                // SelectedCard is non-null here because Validated passed; the card id is written
                // into the shared PermitModel, which the other save routes also use.
                PermitModel.CreditCardId = SelectedCard.Id;
                // The CVV is passed as typed, and may be null or empty for free or below-threshold
                // permits, together with the block id.
                await _permitService.Save(PermitModel, VehicleModel, LocationModel, CVVInput, _blockId);

                PermitSaved?.Invoke();
            }
            catch (ApiException exception)
            {
                // Service errors show their own message; any other failure shows a fixed one.
                OnPayFailed(exception.Message);
            }
            catch (Exception)
            {
                OnPayFailed("Failed to buy permit! Please try again.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Starts a card-entry payment for the full cost: it asks the Advam service for a session
        /// and opens AdvamIFramePage with it. Any failure is only logged, so the user stays on this
        /// page with no message.
        /// </summary>
        private async Task PayPermitIFrame()
        {
            try
            {
                // The reference text joins a fixed prefix, the cost and DateTime.Now, each
                // formatted with the current culture.
                var sessionRes = await _advamIFrameService.GetIFrameSessionID(new AdvamWebBankSessionInitParams() { Amount = PermitModel.Cost, ReturnuRL = "http://payment-complete.example/api/AdvamWrapper/IFramePaymentReturn,DisplayCCLogo=true,Uid=123", Reference = $"Rallator Mobile Client - {PermitModel.Cost} - {DateTime.Now}" });
                await Navigation.PushAsync(new AdvamIFramePage(Navigation, sessionRes, _permitModel, VehicleModel, LocationModel, _blockId));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in loading IFrame - " + ex.Message);
            }
        }

        /// <summary>
        /// Picks one of three routes from the selected card and the cost. With no card, or a card
        /// whose AdelanteToken is blank, it opens the add-card page; with a tokenised card and Cost
        /// above 0 it opens the preloaded payment page; with Cost 0 or less it saves the permit
        /// directly. Errors in the first and third routes end in the failure popup, while the
        /// second route logs its own.
        /// </summary>
        private async Task PayPermitIFrameLoad()
        {

            try
            {
                if (SelectedCard == null || string.IsNullOrWhiteSpace(SelectedCard.AdelanteToken))
                {
                    // The session asks for an amount of 0.00 because this route only adds a card.
                    var sessionRes = await _advamIFrameService.GetIFrameSessionIDInsertCard(new AdvamWebBankSessionInitParams() { Amount = 0.00m, ReturnuRL = "http://insert-card-complete.example/api/AdvamWrapper/IFrameInsertCardReturn,DisplayCCLogo=true,Uid=123", Reference = $"Rallator Mobile Client - Insert Card - {DateTime.Now}" });
                    var advamAddVm = new AdvamAddCardIFrameViewModel(Navigation, sessionRes, _advamIFrameService);
                    await Navigation.PushAsync(new AdvamAddCardPage(advamAddVm, false));
                }
                else
                {
                    if (PermitModel.Cost > 0)
                    {
                        await LoadPreLoadedAdvamPayIFrame(SelectedCard);
                    }
                    else
                    {
                        await this.SavePermitWithNoPayment(PermitModel);
                    }
                    
                }
            }
            catch (Exception)
            {
                OnSavePermitFailure("Error", "Save Permit Unsuccessful");
            }
        }

        /// <summary>
        /// Used when the cost is not above zero; the selected card id is still recorded on the
        /// permit. A false Succeeded shows the failure popup here, and an exception is logged and
        /// rethrown so PayPermitIFrameLoad shows the same popup.
        /// </summary>
        private async Task SavePermitWithNoPayment(PermitModel permitModel)
        {

            try
            {
                permitModel.CreditCardId = SelectedCard.Id;
                var saveCarParkResult = await _advamIFrameService.SavePermitWithNoPayment(permitModel, VehicleModel, LocationModel, _blockId);

                if (saveCarParkResult.Succeeded)
                {
                    OnSavePermit();
                }
                else
                {
                    OnSavePermitFailure("Error", "Save Permit Unsuccessful");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Shares IsBusy with PayPermit, so it does nothing while a payment is running. The card's
        /// AdelanteToken goes into the session request as PanId. IsBusy clears once the page push
        /// finishes or fails.
        /// </summary>
        private async Task LoadPreLoadedAdvamPayIFrame(CreditCardModel selectedCard)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            try
            {
                var sessionRes = await _advamIFrameService.GetLoadedIFrameSessionID(new AdvamWebBankSessionInitParams() { Amount = PermitModel.Cost, ReturnuRL = "http://payment-complete.example/api/AdvamWrapper/IFramePaymentReturn,DisplayCCLogo=true,Uid=123", Reference = $"Rallator Mobile Client - {PermitModel.Cost} - {DateTime.Now}", PanId = SelectedCard.AdelanteToken });
                // _permitModel is the field behind PermitModel; the card id is set before the page
                // receives the permit.
                _permitModel.CreditCardId = selectedCard.Id;

                // The page type depends on the platform; on any platform other than iOS or Android
                // nothing is pushed.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Navigation.PushAsync(new AdvamIFramePageIOS(Navigation, sessionRes, _permitModel, VehicleModel, LocationModel, _blockId));
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    await Navigation.PushAsync(new AdvamIFramePage(Navigation, sessionRes, _permitModel, VehicleModel, LocationModel, _blockId));
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in loading Card details preloaded IFrame - " + ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool Validated()
        {
            return IsCardValid();
        }

        private bool IsCardValid()
        {
            return SelectedCard != null;
        }

        /// <summary>
        /// A CVV is needed only when Cost is not 0 and is at or above the location's CVVThreshold.
        /// Example: with threshold 10, a cost of 10 needs a CVV and a cost of 9.99 does not.
        /// </summary>
        private bool IsCvvValid()
        {
            return PermitModel.Cost == 0 || PermitModel.Cost < LocationModel.CVVThreshold || !string.IsNullOrEmpty(CVVInput);
        }

        /// <summary>
        /// Only shows a toast; it blocks nothing by itself.
        /// </summary>
        public void ValidateCard()
        {
            if (!IsCardValid())
            {
                DependencyService.Get<IMessage>().ShortAlert("No credit card selected");
            }
        }

        /// <summary>
        /// Public check for the view; PayPermit raises AskForCVVEvent instead of calling this.
        /// </summary>
        public void ValidateCvv()
        {
            if (!IsCvvValid())
            {
                DependencyService.Get<IMessage>().ShortAlert("CVV is required");
            }
        }

        #endregion

        #region ViewActions

        private void OnSavePermit()
        {
            var popup = new AlertViewPopup();
            // The text depends on PermitModel.Id: no id means a new permit, and an id means an
            // extension.
            popup.ShowAlert("Success!", (!PermitModel.Id.HasValue) ? "New permit has been Added." : "Permit was extended!");
            popup.SetNeutralButton("Continue", async () =>
            {
                // Continue clears IsBusy and returns to the root page.
                IsBusy = false;
                await Navigation.PopToRootAsync();
            });
            LoadPopup(popup);
        }

        private async void OnSavePermitFailure(string header, string error)
        {
            var popup = new AlertViewPopup();
            popup.ShowAlert("Error!", (header + " - " + error));
            popup.SetNeutralButton("Continue", async () =>
            {
                IsBusy = false;
                // Continue here pops only one page, unlike the success popup.
                await Navigation.PopAsync();
            });
            LoadPopup(popup);
        }

        #endregion

        /// <summary>
        /// Clears any open popups before showing the new one; PopAllAsync is started without being
        /// awaited, and the animated push follows it.
        /// </summary>
        public async void LoadPopup(Rg.Plugins.Popup.Pages.PopupPage popupPage)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Any())
            {
                Rg.Plugins.Popup.Services.PopupNavigation.PopAllAsync(false);
            }

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage, true);
        }
    }
}
