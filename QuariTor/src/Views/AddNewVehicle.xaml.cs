/*
 * Lets the user add a vehicle through the view model bound as the page's context, normalising
 * licence plate input and reporting save results. The constructor sets the title and back button
 * depending on whether the page is a registration step, then subscribes to the view model's saved
 * and failed events. Failures, and successes outside registration, show an alert popup; in
 * registration, success invokes OnVehicleSaved at once.
 */
using System;
using System.Linq;
using BelsaDex.Enums;
using BelsaDex.Vehicle;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using QuariTor.ViewModels;
using Xamarin.Forms;

namespace QuariTor.Views
{
    
	public partial class AddNewVehicle : ContentPage
	{
        private readonly AddVehicleViewModel _viewModel;
        
        public Action OnVehicleSaved { get; set; }
        public AlertViewPopup AlertViewPopup;

        /// <summary>
        /// Reads and writes the view model's VehicleModel, so it works only once the constructor
        /// has assigned _viewModel.
        /// </summary>
        public VehicleModel VehicleModel
        {
            get => _viewModel.VehicleModel;
            set => _viewModel.VehicleModel = value;
        }

        private readonly bool _fromRegister;
        
        public AddNewVehicle(AddVehicleViewModel viewModel, bool fromRegister=false)
		{
			InitializeComponent ();
		    AlertViewPopup = new AlertViewPopup();
		    _fromRegister = fromRegister;

		    if (!fromRegister)
		    {
		        NavigationPage.SetBackButtonTitle(this, "");
		        Title = "Add vehicle";
		    }
		    else
		    {
		        NavigationPage.SetHasBackButton(this, false);
		        Title = "Add vehicle - Step 2 of 3";
            }

			BindingContext = _viewModel = viewModel;
            // Validation runs before the text is upper-cased and stripped of spaces; empty text
            // skips both steps.
            _licencePlateInput.TextChanged += (sender, args) =>
            {                
                if (string.IsNullOrEmpty(_licencePlateInput.Text))
                    return;
                _viewModel.ValidateLicencePlate();
                _licencePlateInput.Text = _licencePlateInput.Text.ToUpper().Replace(" ", "");                
            };
		    viewModel.OnVehicleSaved += OnVehicleSavedEvent;
		    viewModel.OnVehicleFailed += OnVehicleFailed;
            _viewModel.VehicleType = VehicleTypeEnum.Car;
        }

        private async void OnVehicleFailed(string error)
        {
            AlertViewPopup.ShowAlert("Unable to add vehicle!", error);
            AlertViewPopup.SetNeutralButton("Continue", null);

            LoadPopup(AlertViewPopup);
        }

		private async void OnVehicleSavedEvent()
        {

            if (!_fromRegister)
            {
                AlertViewPopup.ShowAlert("Success!", "Vehicle has been Added.");

                // Outside registration, OnVehicleSaved runs only after the user presses Continue.
                AlertViewPopup.SetNeutralButton("Continue", () =>
                {
                    OnVehicleSaved?.Invoke();
                });

                LoadPopup(AlertViewPopup);
            }
            else
            {
                OnVehicleSaved?.Invoke();
            }
                
        }

        public async void LoadPopup(Rg.Plugins.Popup.Pages.PopupPage popupPage)
        {
            // Any popups already open are dismissed before the alert is pushed.
            if (PopupNavigation.PopupStack.Any())
            {
                Rg.Plugins.Popup.Services.PopupNavigation.PopAllAsync(false);
            }
            await PopupNavigation.Instance.PushAsync(popupPage, true);
        }
    }
    
    
}
