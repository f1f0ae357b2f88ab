/*
 * Startup page that runs the view model's launch command and then swaps itself for either the
 * signed-in home screen or the login flow. The constructor attaches handlers to the view model's
 * OnOpenHome and OnOpenLogin events, and OnAppearing starts the launch command that leads to them.
 * The optional link can open a permit-extension screen on the home path or a password-reset screen
 * on the login path. The home path replaces the application's main page, while the login path
 * rebuilds this page's navigation stack and pops itself off.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuariTor.ViewModels;
using QuariTor.Events;
using QuariTor.Helpers;

namespace QuariTor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LaunchPage : ContentPage
	{
		readonly LaunchPageViewModel _launchPageViewModel;

		public LaunchPage(LaunchPageViewModel launchPageViewModel, AppLink link = null)
		{
			if (App.DefaultsLoaded) NavigationPage.SetBackButtonTitle(this, "");
            else NavigationPage.SetBackButtonTitle(this, "Back"); //something wrong with correct string load after upgrade

			InitializeComponent();

			BindingContext = _launchPageViewModel = launchPageViewModel;

			// Subscribed in the constructor, so the handlers are attached before OnAppearing
			// executes LaunchCommand.
			_launchPageViewModel.OnOpenHome += async () =>
			{
				_launchPageViewModel.IsBusy = true;

				var permitsPage = new PermitsPage(new PermitsPageViewModel(App.PermitService, App.VehicleService, App.CreditCardsService));
                Page naviPage;

                // The path is lowercased, so "/Extend" also matches.
                if(link != null && link.Link.PathAndQuery.ToLower().Contains("/extend"))
                {
                    Dictionary<string, string> linkParams = link.Link.ParseQuery();
                    int permitId;
                    // A missing or non-numeric permitId becomes 0 and is still looked up; a failed
                    // or null lookup falls through to the plain permits list.
                    try
                    {
                        permitId = Convert.ToInt32(linkParams["permitId"]);
                    }
                    catch(Exception)
                    {
                        permitId = 0;
                    }

                    BelsaDex.Tariff.PermitDisplayModel permit = null;
                    try
                    {
                        permit = await App.PermitService.GetById(permitId);
                    }
                    catch (Exception) {}

                    if(permit!=null)
                    {
                        var newPermitPage = new AddPermitPage2(new AddPermitViewModel2(App.PermitService, App.VehicleService, App.ApiService), false, false);
                        newPermitPage.Permit = permit;
                        newPermitPage.SetDurations(await App.ApiService.GetDurationsList(permit));
                        // After saving, the page pops to the root, which is permitsPage because of
                        // the insert below.
                        newPermitPage.PermitSaved += async () =>
                        {
                            await permitsPage.Navigation.PopToRootAsync();
                        };
                        naviPage = new NavigationPage(newPermitPage);

                        // Resulting stack is [permitsPage, newPermitPage], so Back from the
                        // extension screen shows the permits list.
                        naviPage.Navigation.InsertPageBefore(permitsPage, newPermitPage);
                    }
                    else
                    {
                        naviPage = new NavigationPage(permitsPage);
					}

				}
                else
                {
                    naviPage = new NavigationPage(permitsPage);
                }

                var masterPage = new MasterPage();
                var masterDetailPage = new MasterDetailPage()
                {
                    Master = masterPage,
                    Detail = naviPage
                };

                // Replacing MainPage drops this launch page and its navigation stack.
                Application.Current.MainPage = masterDetailPage;

                _launchPageViewModel.IsBusy = false;
			};

			_launchPageViewModel.OnOpenLogin += async () =>
			{
				var loginPage = new LoginPage(new LoginPageViewModel(App.ApiService, App.SyncService), link);
                ResetPassword resetPasswordPage = null;
                // A reset page is built only when the link carries both "rt" and "email";
                // otherwise plain login is shown.
                if (link != null && link.Link.PathAndQuery.ToLower().Contains("/account/resetpassword"))
                {
                    Dictionary<string, string> linkParams = link.Link.ParseQuery();
                    string token = linkParams.ContainsKey("rt") ? linkParams["rt"] : null;
                    string email = linkParams.ContainsKey("email") ? linkParams["email"] : null;
                    if (token != null && email != null)
                    {
                        resetPasswordPage = new ResetPassword(new ResetPasswordViewModel(App.ApiService));
                        resetPasswordPage.Email = email;
                        resetPasswordPage.Token = token;
                        resetPasswordPage.OnSuccess += async () =>
                        {
                            // Popping the reset page returns the user to loginPage beneath it.
                            await loginPage.Navigation.PopAsync();
                        };
                        // Stack goes from [this] to [resetPasswordPage, this]; the next insert
                        // makes it [loginPage, resetPasswordPage, this].
                        Navigation.InsertPageBefore(resetPasswordPage, this);
                    }
                }
                if (resetPasswordPage != null)
                {
                    Navigation.InsertPageBefore(loginPage, resetPasswordPage);
                }
                else
                {
                    Navigation.InsertPageBefore(loginPage, this);
                }
                // Removing this page reveals the top inserted page, either the reset page or
                // loginPage.
                await Navigation.PopAsync();
            };

			BackgroundColor = App.DefaultBackgroundColor;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Runs on every appearance, not only the first.
			_launchPageViewModel.LaunchCommand.Execute(null);
		}
	}
}
