/*
 * Shows the view model's locations and starts a load on appearing if the list is empty. Tapped
 * items go to a callback the caller sets, and a button opens a map page for its row. When the view
 * model reports a load failure, the page shows a Retry/Cancel alert. Retry re-runs the load on the
 * main thread, and any open popups are closed before the alert is pushed.
 */
using System;
using System.Linq;
using QuariTor.Converters;
using QuariTor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationsPage : ContentPage
    {
        private readonly LocationsViewModel _viewModel;
        /// <summary>
        /// Created once in the constructor and reused, with its title, message and buttons set
        /// again on each failure.
        /// </summary>
        private AlertViewPopup AlertViewPopup;

        public LocationsPage(LocationsViewModel viewModel)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();

            AlertViewPopup = new AlertViewPopup();

            Title = "Locations";
            BindingContext = _viewModel = viewModel;
            viewModel.OnLoadLocationsFailed += OnLoadLocationsFailed;
        }

        private async void OnLoadLocationsFailed(string error)
        {
            AlertViewPopup.ShowAlert("Error!", $"Failed to load locations.");

            AlertViewPopup.SetPositiveButton("Retry", () =>
            {
                // Retry runs the load command on the main thread, the thread where Xamarin.Forms
                // UI work runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _viewModel.LoadCommand.Execute(null);
                });
            });

            AlertViewPopup.SetNegativeButton("Cancel", null);

            LoadPopup(AlertViewPopup);
        }

        public Action<BelsaDex.Location.LocationModel> OnLocationSelected { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading only when empty means coming back to this page keeps the locations already
            // loaded rather than fetching again.
            if (_viewModel.Locations.Count == 0)
            {
                _viewModel.LoadCommand.Execute(null);
            }
        }

        public void OnLocationItemTapped(object sender, ItemTappedEventArgs tappedEventArgs)
        {
            var location = (BelsaDex.Location.LocationModel)tappedEventArgs.Item;
            // OnLocationSelected must be set before any tap; if it is null, this invocation throws
            // NullReferenceException.
            OnLocationSelected(location);
            ((ListView)sender).SelectedItem = null;
        }

        async System.Threading.Tasks.Task ShowMapTapped(object sender, EventArgs e)
        {
            var btnSender = sender as Button;
            // The button's CommandParameter must hold the row's LocationModel; the as casts give
            // null for anything else.
            var location = btnSender.CommandParameter as BelsaDex.Location.LocationModel;
            var mapPage = new MapPage(location);
            await Navigation.PushAsync(mapPage);
        }

        /// <summary>
        /// Makes the given popup the only one on the popup stack.
        /// </summary>
        public async void LoadPopup(PopupPage popupPage)
        {
            // PopAllAsync is awaited, so the old popups are gone before the push below.
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Any())
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAllAsync();
            }
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage);
        }

    }
}
