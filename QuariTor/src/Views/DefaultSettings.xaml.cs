/*
 * Page for editing default settings: the constructor binds the given view model, runs its load
 * command and wires all handlers. The vehicle and card pickers each push a dropdown page, and a
 * selection writes the item to the view model and pops back. Save results raised by the view model
 * are shown in one reused alert popup, and Continue after a successful save returns to the root
 * page.
 */
using System;
using System.Linq;
using QuariTor.Converters;
using QuariTor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DefaultSettings : ContentPage {
		readonly DefaultSettingsViewModel _viewModel;
		AlertViewPopup AlertViewPopup;

		public DefaultSettings (DefaultSettingsViewModel viewModel) {

			// Pages pushed from this one show a back button with no title text.
			NavigationPage.SetBackButtonTitle (this, "");

			InitializeComponent ();
			AlertViewPopup = new AlertViewPopup ();

			BindingContext = _viewModel = viewModel;
			// Loading runs only once, at construction, after the binding context is set.
			viewModel.LoadCommand.Execute (null);

			Title = "Default Settings";

			_vehicleDropdown.OnDropdownTapped += async () => {
				VehiclesDropDown vehiclesViewPage = new VehiclesDropDown (new VehiclesViewModel (App.VehicleService));
				vehiclesViewPage.OnVehicleSelected += async (item) => {

					viewModel.Vehicle = item;
					await Navigation.PopAsync ();
				};
				await Navigation.PushAsync (vehiclesViewPage);
			};

			viewModel.OnSaveError += (string error) => {
				AlertViewPopup.ShowAlert ("Error!", error);
				AlertViewPopup.SetNeutralButton ("Cancel", null);
				LoadPopup (AlertViewPopup);
			};

			viewModel.OnSaved += () => {
				AlertViewPopup.ShowAlert ("Success!", "Settings Saved");
				AlertViewPopup.SetNeutralButton ("Continue", () => {
					Navigation.PopToRootAsync ();
				});
				LoadPopup (AlertViewPopup);
			};

		}

		/// <summary>
		/// Open popups are asked to close before the given popup is pushed with animation.
		/// </summary>
		public async void LoadPopup (PopupPage popupPage) {
			if (PopupNavigation.PopupStack.Any())
				PopupNavigation.PopAllAsync (false);
			await PopupNavigation.Instance.PushAsync (popupPage, true);
		}

		/// <summary>
		/// Same flow as the vehicle picker: the chosen card is written to the view model and the
		/// dropdown page is popped.
		/// </summary>
		async void SelectCreditCard (object sender, EventArgs e) {
			CardsDropDown cardsDropDown = new CardsDropDown (new CreditCardsViewModel (App.CreditCardsService));
			cardsDropDown.OnCreditCardSelected += async (item) => {
				_viewModel.Card = item;
				await Navigation.PopAsync ();
			};

			await Navigation.PushAsync (cardsDropDown);
		}
	}
}
