/*
 * Drives the permit payment screen by turning PayPermitViewModel events into popups and
 * navigation. The constructor gives the view model this page's Navigation, subscribes to its CVV
 * request, save and failure events, and then runs LoadCommand. While the page is visible, a CVV
 * entered in the popup arrives through MessagingCenter and is stored on the view model. Each popup
 * this page shows goes through LoadPopup, which clears open popups before pushing the new one.
 */
using System.Linq;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PayPermitPage : ContentPage
	{
		public CVVPopupPage CvvPopupPage;
		private readonly PayPermitViewModel _viewModel;
		AlertViewPopup AlertViewPopup;
		public System.Action PermitSaved { get; set; }
		public PayPermitPage(PayPermitViewModel viewModel)
		{
			viewModel.Navigation = Navigation;

			NavigationPage.SetBackButtonTitle(this, "");

			InitializeComponent();

			AlertViewPopup = new AlertViewPopup();

			Title = "Pay permit";
			viewModel.AskForCVVEvent += ViewModelOnAskForCvvEvent;
			BindingContext = _viewModel = viewModel;

			_viewModel.LoadCommand.Execute(null);

			CvvPopupPage = new CVVPopupPage();

			viewModel.PermitSaved += PermitSavedEvent;
			viewModel.OnPayFailed += OnPayFailed;
		}

		private async void OnPayFailed(string error)
		{
			var nextAlertViewPopup = new AlertViewPopup();
			nextAlertViewPopup.ShowAlert("Error!", error);
			nextAlertViewPopup.SetNeutralButton("Continue");
			LoadPopup(nextAlertViewPopup);

        }

		private async void PermitSavedEvent()
		{
			// An Id without a value means the permit was new; an existing Id means it was
			// extended.
			AlertViewPopup.ShowAlert("Success!", !_viewModel.PermitModel.Id.HasValue ? "New permit has been Added." : "Permit was extended!");
			AlertViewPopup.SetNeutralButton("Continue", () => {
				PermitSaved?.Invoke();
			});

			LoadPopup(AlertViewPopup);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Get CVV Number From Pop up
			MessagingCenter.Subscribe<MyMessage>(this, "CVVPopUpData", (value) => {

				// Trim and Replace strip every space, so " 12 3" becomes "123".
				_viewModel.CVVInput = value.CVV.Trim().Replace(" ", "");
			});

		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Pairs with the subscription in OnAppearing, so the view model only takes a CVV while
			// this page is shown.
			MessagingCenter.Unsubscribe<MyMessage>(this, "CVVPopUpData");
		}

		private async void ViewModelOnAskForCvvEvent(object sender, System.EventArgs eventArgs)
		{
			LoadPopup(CvvPopupPage);
		}

		private async void SelectCreditCard(object sender, System.EventArgs e)
		{
			var cardsDropDown = new CardsDropDown(new CreditCardsViewModel(App.CreditCardsService));
			cardsDropDown.OnCreditCardSelected += async item =>
			{
				// The card is stored before popping, so the view model holds it when this page
				// returns.
				_viewModel.SelectedCard = item;
				await Navigation.PopAsync();
			};
			await Navigation.PushAsync(cardsDropDown);
		}

		private async void OnShowLocation(object sender, System.EventArgs e)
		{
			MapPage mapPage = new MapPage(_viewModel.LocationModel);
			await Navigation.PushAsync(mapPage);
		}

		public async void LoadPopup(Rg.Plugins.Popup.Pages.PopupPage popupPage)
		{
			// Open popups are dismissed without animation, so a new popup replaces them instead of
			// stacking.
			if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Any())
			{
				Rg.Plugins.Popup.Services.PopupNavigation.PopAllAsync(false);
			}

		   await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage, true);
		}

	}
}
