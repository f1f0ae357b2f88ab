using QuariTor.Events;
using QuariTor.Helpers;
using QuariTor.ViewModels;
using BelsaDex.Tariff;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
	/// <summary>
	/// Page that is displayed at the authentication screen.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
        private LoginPageViewModel _viewModel;

        /// <summary>
        /// Optional link the app was opened with; null means sign-in goes straight to the permit
        /// list.
        /// </summary>
        public AppLink Link { get; set; }

        /// <summary>
        /// Page that is displayed at the authentication screen.
        /// </summary>
        public LoginPage(LoginPageViewModel viewModel, AppLink link = null)
		{
            // Hide the text for the back button.
            // Leaving it blank shows the default "Back" text on iOS.
            NavigationPage.SetBackButtonTitle(this, "");

            InitializeComponent();

            // Hide the navigation bar for this page.
            // The navigation bar shows the page title and a back button.
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = _viewModel = viewModel;
            Link = link;

            #region Callbacks from viewmodel

            // Open the Home page if the user logs in successfully.
            viewModel.OnOpenHome += async () =>
            {
                // Built before the link check because both branches need it, either as the stack
                // root or beneath the extension form.
                PermitsPage permitsPage = new PermitsPage(new PermitsPageViewModel(App.PermitService, App.VehicleService, App.CreditCardsService));
                NavigationPage detailPage;

                // Only links whose path or query contains "/extend" (case-insensitive) open the
                // extension form; any other link lands on the permit list.
                if (Link != null && Link.Link.PathAndQuery.ToLower().Contains("/extend")) {
                    Dictionary<string, string> linkParams = Link.Link.ParseQuery();
                    PermitDisplayModel permit = null;
                    try {
                        // A missing permitId key, a non-numeric value or a failed lookup all fall
                        // into the empty catch, leaving permit null so the user lands on the plain
                        // permit list.
                        int permitId = Convert.ToInt32(linkParams["permitId"]);
                        permit = await App.PermitService.GetById(permitId);
                    } catch (Exception) { }
                    

                    if (permit != null) {
                        AddPermitPage2 page = new AddPermitPage2(new AddPermitViewModel2(App.PermitService, App.VehicleService, App.ApiService), false, false);
                        page.Permit = permit;
                        page.SetDurations(await App.ApiService.GetDurationsList(permit));
                        page.PermitSaved += async () => {
                            // After saving, pop back to the permit list, which sits at the root of
                            // the detail stack.
                            await permitsPage.Navigation.PopToRootAsync();
                        };
                        detailPage = new NavigationPage(page);
                        // PermitsPage is inserted below the form so the back button and
                        // PopToRootAsync return to the permit list instead of leaving the app.
                        detailPage.Navigation.InsertPageBefore(permitsPage, page);
                    } else {
                        detailPage = new NavigationPage(permitsPage);
                    }
                } else {
                    detailPage = new NavigationPage(permitsPage);
                }

                // The home page is a Master Detail page.
                Application.Current.MainPage = new MasterDetailPage()
                {
                    // The MasterPage is the side menu.
                    Master = new MasterPage(),

                    Detail = detailPage
                };
            };

            // Go to the sign up page if the user clicks on the sign up button.
            viewModel.OnSignUp += async () =>
            {
                await this.Navigation.PushAsync(new RegisterPage(new RegisterPageViewModel(App.ApiService)));
            };

            // Show an error if the user enters invalid login credentials.
            viewModel.OnLoginFailed += (error) =>
            {
                this.AlertView.Title = "Error!";
                this.AlertView.Description = error;
                // A null action means the button only dismisses the alert.
                this.AlertView.SetNeutralButton("Continue", null);
                this.AlertView.Show(AlertView.Type.Error);
            };

            #endregion
        }

        /// <summary>
        /// Go to the sign up page.
        /// </summary>
        private async void OnSignUpClicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new RegisterPage(new RegisterPageViewModel(App.ApiService)));
        }

        /// <summary>
        /// Trigger forgot password when reset password is tapped
        /// </summary>
        private async void OnResetPassword(object sender, EventArgs e) {
            var page = new ForgotPasswordPage(new ForgotPasswordViewModel(App.ApiService));
            // Close the reset page once the email is sent, returning to sign-in.
            page.OnEmailSent += async () => {
                await this.Navigation.PopAsync();
            };
            await this.Navigation.PushAsync(page);
        }
    }
}
