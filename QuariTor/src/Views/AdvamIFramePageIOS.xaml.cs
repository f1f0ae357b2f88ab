/*
 * Waits for the hosted payment frame to navigate to the completion marker, then queries the
 * session and reports the outcome in a popup. The view model holds the session id and the permit.
 * IsBusy is set when the marker is seen and cleared only when the user presses Continue. On
 * success, Continue syncs permits and returns to the root page; on failure it goes back one page.
 */
using System;
using System.Linq;
using BelsaDex.Advam;
using BelsaDex.Location;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using QuariTor.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    /// <summary>
    /// The iOS card-payment page: the hosted payment frame, until it navigates to the completion
    /// marker; then the session is queried and the permit saved, as on AdvamIFramePage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvamIFramePageIOS : ContentPage
    {
        public AdvamIFrameViewModelIOS ViewModel { get; set; }

        public AdvamIFramePageIOS(INavigation navigation, AdvamWebBankSessionInitResponse advamWebBankSessionInitResponse, PermitModel permitModel, VehicleModel vehicleModel, LocationModel location, int? blockId)
        {
            Title = "Pay by Card";
            BindingContext = ViewModel = new AdvamIFrameViewModelIOS(navigation, advamWebBankSessionInitResponse, permitModel, vehicleModel, location, blockId, App.PermitService, App.AdvamIFrameService);
            InitializeComponent();
            // IFrameWebView exists only after InitializeComponent, so the handler is attached
            // afterwards.
            IFrameWebView.Navigating += IFrameWebView_Navigating;
        }

        private async void IFrameWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // A case-sensitive substring test; the navigation is never cancelled, so the frame
            // still loads the marker page.
            if (!e.Url.Contains("mockendpointpaymentcompleteredde"))
                return;

            IsBusy = true;
            var result = await ViewModel.SessionQuery(ViewModel.SessionId);
            var popup = new AlertViewPopup();

            if (result.Success)
            {
                popup.ShowAlert("Success!", !ViewModel.PermitModel.Id.HasValue ? "New permit has been Added." : "Permit was extended!");
                popup.SetNeutralButton("Continue", async () =>
                {
                    IsBusy = false;
                    await App.SyncService.SyncPermits();
                    await ViewModel.NavigationVm.PopToRootAsync();
                });
            }
            else
            {
                // Compared ignoring case, so "cancelled" also gives the cancel text; any other
                // status, null included, gives the general error.
                var error = string.Equals(result.Status, "Cancelled", StringComparison.OrdinalIgnoreCase) ? " You cancelled the payment" : "Error in Processing the Payment";
                popup.ShowAlert("Error!", "Payment Failed - " + error);
                popup.SetNeutralButton("Continue", async () =>
                {
                    IsBusy = false;
                    await ViewModel.NavigationVm.PopAsync();
                });
            }

            // Closes any open popups without animation, so the result alert stands alone.
            if (PopupNavigation.PopupStack.Any())
                await PopupNavigation.PopAllAsync(false);
            await PopupNavigation.Instance.PushAsync(popup);
        }
    }
}
