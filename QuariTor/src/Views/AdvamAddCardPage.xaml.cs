/*
 * Hosts a web view in which the user adds a credit card, and reacts when that view navigates to a
 * completion URL. The constructor picks the ordinary or registration-step title and records that
 * flow on the view model. The Navigating handler then takes over: it shows a local saving spinner,
 * asks the view model for the session's outcome and opens a success or failure popup. Both popups
 * go through LoadPopup, and their Continue buttons clear IsBusy before syncing cards or navigating
 * away.
 */
using System;
using System.Linq;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelsaDex.Advam;
using Rg.Plugins.Popup.Services;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvamAddCardPage : ContentPage
    {
        /// <summary>
        /// Supplied by the caller; it holds the session id queried on completion, the registration
        /// flag and the navigation used to leave the page.
        /// </summary>
        public AdvamAddCardIFrameViewModel ViewModel { get; set; }

        /// <summary>
        /// fromRegister defaults to false, so callers outside registration get the ordinary title
        /// and keep the back button.
        /// </summary>
        public AdvamAddCardPage(AdvamAddCardIFrameViewModel vm, bool fromRegister = false)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            this.Title = "Add Credit Card";
            // The flag is always written here: false unless the branch below sets it true, so the
            // later popup reads the flow this page was opened for.
            vm.FromRegister = false;
            
            if (fromRegister)
            {
                // In the registration flow the back button is hidden and the title marks this as
                // the last step.
                NavigationPage.SetHasBackButton(this, false);
                this.Title = "Add Credit Card - Step 3 of 3";
                vm.FromRegister = true;
            }

            // The XAML is loaded before the view model is bound, and before AddCardIFrameWebView
            // is used, since that field exists only after InitializeComponent.
            InitializeComponent();
            ViewModel = vm;
            BindingContext = ViewModel;
            // Subscribing here means every navigation the web view makes is checked for the
            // completion URL.
            this.AddCardIFrameWebView.Navigating += AddCardIFrameWebView_Navigating;
        }

        private async void AddCardIFrameWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            string url = e.Url;
            // The frame's own pages and the spinner navigate on; only the completion URL goes
            // further.
            if (!url.Contains("mockendpointinsercardcompleteredde"))
                return;
            // IsBusy stays true until one of the popups' Continue buttons clears it.
            IsBusy = true;

            // The completion swaps the frame for a local "Saving Card Details" spinner, so the
            // card form is not visible while the session is checked.
            AddCardIFrameWebView.Source = new HtmlWebViewSource()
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
                                      <span style='font-size: small'>Saving Card Details</span>		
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
            if (url.Contains("mockendpointinsercardcompleteredde"))
            {
                // The id is read from the view model at completion time and passed straight to
                // SessionQuery, whose result alone decides which popup is shown.
                var sessionId = ViewModel.SessionId;

                // retrieve transaction details
                var successModel = await ViewModel.SessionQuery(sessionId);

                if (successModel.Success)
                {
                    CreditCardSavedEvent();
                }
                else
                {
                    var error = $"Error in Saving Credit Card";

                    // Status is compared case-insensitively, so "cancelled" and "CANCELLED" both
                    // pick the cancel message; a failed query has none.
                    if (string.Equals(successModel.Status, "Cancelled", StringComparison.OrdinalIgnoreCase))
                    {
                        error = $" You did not continue with the credit card saving";
                    }

                    // Header and message are joined with a dash, e.g. "Card saving Failed - Error
                    // in Saving Credit Card"; the cancel message's leading space gives two spaces
                    // after the dash.
                    OnPayFailed($"Card saving Failed", $"{error}");
                }
            }
        }

        /// <summary>
        /// Builds the success popup; both its wording and where Continue leads depend on
        /// FromRegister.
        /// </summary>
        private async void CreditCardSavedEvent()
        {
            try
            {
                var popup = new AlertViewPopup();

                popup.ShowAlert($"Success!", ViewModel.FromRegister ? "Registration is complete. You can now start parking!" : "Credit card details saved");
                popup.SetNeutralButton("Continue", async () =>
                {
                    IsBusy = false;
                    // Cards are synced before either branch navigates.
                    await App.SyncService.SyncCards();

                    if (ViewModel.FromRegister)
                    {
                        // go to permits after registration
                        var permitsPage = new PermitsPage(new PermitsPageViewModel(App.PermitService, App.VehicleService, App.CreditCardsService));

                        // After registration the main page itself is replaced by a new
                        // master-detail root with the permits page as its detail, so the
                        // registration pages are no longer on any stack.
                        Application.Current.MainPage = new MasterDetailPage()
                        {
                            Master = new MasterPage(),
                            Detail = new NavigationPage(permitsPage),
                        };
                    }
                    else
                    {
                        // Outside registration the page stack is popped back to its root.
                        await ViewModel.NavigationVm.PopToRootAsync();                        
                    }
                });

                LoadPopup(popup);
            }
            catch (Exception e)
            {
                // Exceptions thrown while building or showing the popup are written to the console
                // and rethrown; those inside the Continue callback run later and are not caught
                // here.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Shows the error popup; its Continue pops only this page, returning to the page that
        /// opened it.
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
            // Popups already on the stack are dismissed without animation before the new one is
            // pushed.
            if (PopupNavigation.PopupStack.Any())
            {
                PopupNavigation.PopAllAsync(false);
            }
            await PopupNavigation.Instance.PushAsync(popupPage);
        }
    }
}
