/*
 * Drives the first step of adding a parking permit in a Xamarin.Forms page. The constructor binds
 * the page to an AddPermitViewModel, runs its LoadCommand, and wires up navigation handlers.
 * Tapping the vehicle or location dropdown pushes a picker page, writes the picked item back to
 * the view model, then pops the picker. When the view model raises OpenPayPermitPage, a second
 * page is built from the chosen location, vehicle and durations. That page's PermitSaved is passed
 * on through this page's own PermitSaved callback.
 */
using System;

using Xamarin.Forms;

using QuariTor.ViewModels;
using BelsaDex.Location;
using QuariTor.Views;
using BelsaDex.Vehicle;
using BelsaDex.Portal;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPermitPage : ContentPage
    {
#pragma warning disable 414
        readonly AddPermitViewModel _viewModel;
#pragma warning restore 414

        public AddPermitPage(AddPermitViewModel viewModel)
        {
            NavigationPage.SetBackButtonTitle(this, "");

            InitializeComponent();
            // _viewModel must be set here, because the LoadCommand call and the event
            // subscriptions below all dereference it.
            BindingContext = _viewModel = viewModel;            

            Title = "New Parking";


            _viewModel.LoadCommand.Execute(null);

            _viewModel.OpenPayPermitPage += async (location, vehicle, chooseTimesModel) =>
            {
                var page = new AddPermitPage2(new AddPermitViewModel2(App.PermitService, App.VehicleService, App.ApiService), true, false)
                {
                    Location = location,
                    Vehicle = vehicle
                };

                page.SetDurations(chooseTimesModel.Durations);

                page.PermitSaved += () =>
                {
                    // PermitSaved is read at the moment the second page saves, so a handler
                    // assigned to this page after construction is still reached; a null handler is
                    // skipped.
                    PermitSaved?.Invoke();
                };

                await Navigation.PushAsync(page);

            };

            _vehicleDropdown.OnDropdownTapped += async () =>
            {
                var page = new VehiclesDropDown(new VehiclesViewModel(App.VehicleService));
                page.OnVehicleSelected += async (item) =>
                {
                    _viewModel.Vehicle = item;
                    // Validation runs after the new vehicle is stored, so its result reflects the
                    // selection before the picker is popped and this page shows again.
                    _viewModel.ValidateVehicle();
                    await Navigation.PopAsync();
                };

                await Navigation.PushAsync(page);
            };

            _locationDropdown.OnDropdownTapped += async () =>
            {
                var enableMap = false;
                // The locations picker is created with its map turned off.
                var page = new LocationsPage(new LocationsViewModel(App.ApiService, enableMap));
                page.OnLocationSelected += async (item) =>
                {
                    _viewModel.Location = item;
                    await Navigation.PopAsync();
                };

                await Navigation.PushAsync(page);
            };

        }

        /// <summary>
        /// Returns true only when the Location permission ends up Granted. If it is not already
        /// granted, the rationale alert may be shown, then permission is requested. Every other
        /// status, including Unknown, returns false, and so does any exception.
        /// </summary>
        public async Task<bool> CheckForPermission()
        {
            try
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var shouldShowPermission = await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    if (shouldShowPermission)
                    {
                        await DisplayAlert("Need location", "We need your current location", "OK");
                    }

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    // If the request result lacks a Location entry, the earlier non-granted status
                    // is kept, which leads to false.
                    if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Location))
                        status = results[Plugin.Permissions.Abstractions.Permission.Location];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }



        public Action PermitSaved { get; set; }

        /// <summary>
        /// Flashes the tapped element light blue for 250 ms and restores its background before
        /// opening the map for the view model's current location. The sender must be a
        /// VisualElement, or the cast throws.
        /// </summary>
        private async void ShowMapTapped(object sender, EventArgs e)
        {
            var mappage = new MapPage(_viewModel.Location);
            var view = (VisualElement)sender;
            view.BackgroundColor = Color.FromRgb(220, 233, 242);
            await Task.Delay(250);
            view.BackgroundColor = Color.FromHex("#f6f7f9");
            await Navigation.PushAsync(mappage);
        }
    }
}
