/*
 * Hosts the card payment frame for a permit and reacts when its web view navigates to a payment
 * completion URL. The constructor builds the view model from the session init response, permit,
 * vehicle, location, optional block id and the app's permit and frame services. On completion the
 * handler swaps in a local processing spinner, queries the session through the view model and
 * shows a success or failure popup through LoadPopup. Success syncs permits and returns to the
 * root page, failure pops back one page, and both clear IsBusy when Continue is pressed.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelsaDex.Advam;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using BelsaDex.Location;
using QuariTor.ViewModels;
using Rg.Plugins.Popup.Services;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvamIFramePage : ContentPage
    {
        /// <summary>
        /// Created by the constructor rather than passed in; it holds the session id, the permit
        /// being paid for and the navigation used to leave.
        /// </summary>
        public AdvamIFrameViewModel ViewModel { get; set; }
        public AdvamIFramePage(INavigation navigation, AdvamWebBankSessionInitResponse advamWebBankSessionInitResponse, PermitModel permitModel, VehicleModel vehicleModel, LocationModel location, int? blockId)
        {
            this.Title = "Pay by Card";

            // blockId may be null; it is handed to the view model unchanged.
            ViewModel = new AdvamIFrameViewModel(
                navigation, 
                advamWebBankSessionInitResponse, 
                permitModel, 
                vehicleModel, 
                location,
                blockId,
                App.PermitService,
                App.AdvamIFrameService
            );

            // The binding context is set before the XAML is loaded; IFrameWebView is only used
            // after InitializeComponent has created it.
            this.BindingContext = ViewModel;
            InitializeComponent();            
            this.IFrameWebView.Navigating += IFrameWebView_Navigating;
        }

        private async void IFrameWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            string url = e.Url;
            // The frame's own pages and the spinner navigate on; only the completion URL goes
            // further.
            if (!url.Contains("mockendpointpaymentcompleteredde"))
                return;
            // IsBusy stays true until one of the popups' Continue buttons clears it.
            this.IsBusy = true;

            // The completion shows a local "Processing Payment" spinner in place of the payment
            // frame.
            IFrameWebView.Source = new HtmlWebViewSource()
            {
                Html = @"
                        <html>
                            <head>
                                  <meta name='viewport' content='width=device-width, initial-scale=1'>
                                  <link rel='stylesheet' href='https://maxcdn.bootstrapcdn.com/bootstrap/4.5.2/css/bootstrap.min.css'>
                                  <script src='https://ajax.googleapis.com/ajax/libs/jquery/3.5.1/jquery.min.js'></script>
                                  <script src='https://cdnjs.cloudflare.com/ajax/libs/popper.js/1.16.0/umd/popper.min.js'></script>
                                  <script src='https://maxcdn.bootstrapcdn.com/bootstrap/4.5.2/js/bootstrap.min.js'></script>	                              
                            </head>
                            <body>
                                
                                <div class='container' style='color: gray'>
                                
                                  <div class='row' style ='padding-top:2%'>
                                    <div class='col-sm text-center'>
                                      <span style='font-size: small'>Processing Payment</span>		
                                    </div>		
                                  </div>
                                  
                                  <div class='row' style ='padding-top:2%'>
                                    <div class='col-sm text-center'>
                                      <div class='spinner-border spinner-border-sm' style='width: 0.75rem; height:0.75rem; border-width: 0.15rem'></div>
                                    </div>		
                                  </div>
                                  
                                </div>
                                
                                
                            </body>
                        </html>                        
                        "
            };

            // mock endpoint return, indicating completion
            if (url.Contains("mockendpointpaymentcompleteredde"))
            {
                // The id is read at completion time, and the query result alone decides between
                // success and failure.
                var sessionId = ViewModel.SessionId;

                // retrieve transaction details
                var successModel = await ViewModel.SessionQuery(sessionId);

                if (successModel.Success)
                {
                    PermitSavedEvent();
                }
                else
                {
                    var error = $"Error in Processing the Payment";

                    // A cancelled session gets its own message; every other failure, a failed query
                    // among them, uses the generic payment error.
                    if (string.Equals(successModel.Status, "Cancelled", StringComparison.OrdinalIgnoreCase))
                    {
                        error = $" You cancelled the payment";
                    }

                    // For a cancelled session the popup reads "Payment Failed -  You cancelled the
                    // payment", with two spaces from the message's leading space.
                    OnPayFailed($"Payment Failed", $"{error}");
                }
            }            
        }

        /// <summary>
        /// A permit without an Id is treated as new and gets the added message; one that already
        /// has an Id gets the extended message.
        /// </summary>
        private async void PermitSavedEvent()
        {
            AlertViewPopup popup = new AlertViewPopup();

            popup.ShowAlert("Success!", (!ViewModel.PermitModel.Id.HasValue ? "New permit has been Added." : "Permit was extended!"));
            popup.SetNeutralButton("Continue", async () =>
            {
                IsBusy = false;
                // Permits are synced before the stack is popped to its root.
                await App.SyncService.SyncPermits();
                await ViewModel.NavigationVm.PopToRootAsync();
            });

            LoadPopup(popup);
        }

        /// <summary>
        /// Continue pops only this page, so the user returns to the page that opened the payment.
        /// </summary>
        private async void OnPayFailed(string header, string error)
        {
            AlertViewPopup popup = new AlertViewPopup();

            popup.ShowAlert("Error!", header + " - " + error);
            popup.SetNeutralButton("Continue", async () =>
            {
                IsBusy = false;
                await ViewModel.NavigationVm.PopAsync();
            });

            LoadPopup(popup);
        }

        public async void LoadPopup(Rg.Plugins.Popup.Pages.PopupPage popupPage)
        {
            // Popups still showing are dismissed without animation before this one is pushed.
            if (PopupNavigation.PopupStack.Any())
            {
                PopupNavigation.PopAllAsync(false);
            }
            await PopupNavigation.Instance.PushAsync(popupPage);
        }
    }
}
