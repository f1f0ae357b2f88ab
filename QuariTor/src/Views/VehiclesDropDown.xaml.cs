/*
 * Page that lists vehicles from the supplied view model, loading them when the page appears and
 * again whenever an ISyncService sends "synced" while it is visible. A tapped item is passed to
 * the OnVehicleSelected callback, if one is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuariTor.Services;
using BelsaDex.Vehicle;
using QuariTor.ViewModels;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiclesDropDown : ContentPage
    {
        private readonly VehiclesViewModel _viewModel;

        public VehiclesDropDown(VehiclesViewModel viewModel)
        {
			// An empty back title means pages pushed from here show a back button with no text.
			NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();

            this.Title = "Vehicles";
            BindingContext = _viewModel = viewModel;
        }

        /// <summary>
        /// The internal setter limits assignment to this assembly, and while it is null, taps do
        /// nothing.
        /// </summary>
        public Action<VehicleModel> OnVehicleSelected { get; internal set; }


        protected override void OnAppearing()
        {
            base.OnAppearing();
			_viewModel.LoadCommand.Execute(null);
			// Unsubscribing in OnDisappearing keeps reloads to the visible period and stops
			// repeated appearances from stacking handlers.
			MessagingCenter.Subscribe<ISyncService>(this, "synced", (sender) => 
		   {
				 _viewModel.LoadCommand.Execute(null);
		   });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ISyncService>(this, "synced");
        }

        void OnVehicleTapped(object sender, ItemTappedEventArgs e)
        {
            // OnVehicleSelected is assigned where the page picks a vehicle; the menu's Vehicles page
            // only lists them. Each tapped item is expected to be a VehicleModel.
            OnVehicleSelected?.Invoke((VehicleModel)e.Item);
        }
    }
}
