/*
 * Code-behind for a registration page that turns its view model's events into navigation and
 * alerts. A login event starts a chained onboarding flow: it pushes a vehicle page, then a credit
 * card page once the vehicle is saved, and then the permits shell once the card is saved. The
 * open-home event goes straight to that shell. Text changes on three inputs feed the view model's
 * validators, and a failed registration shows an error alert.
 */
using System;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        private readonly RegisterPageViewModel _viewModel;

        public RegisterPage(RegisterPageViewModel viewModel)
        {
            // An empty back button title means pages pushed from here show no back label text.
            NavigationPage.SetBackButtonTitle(this, "");

            InitializeComponent();
            Title = "Register - Step 1 of 3";
            // The view model is stored in the field before the event subscriptions below, which
            // use it.
            BindingContext = _viewModel = viewModel;

            _viewModel.OnOpenHome += () =>
            {
                var permitsPage = new PermitsPage(new PermitsPageViewModel(App.PermitService, App.VehicleService, App.CreditCardsService));

                // Replacing MainPage drops the whole navigation stack, including this page.
                Application.Current.MainPage = new MasterDetailPage
                {
                    Master = new MasterPage(),
                    Detail = new NavigationPage(permitsPage),
                };
            };

            _viewModel.OnLoggedIn += async () =>
            {
                var addVehicle = new AddNewVehicle(new AddVehicleViewModel(App.VehicleService), true);

                // Each login builds fresh pages and handlers, so each vehicle and card page has
                // only its own subscription.
                addVehicle.OnVehicleSaved += async () =>
                {
                    var addCardPage = new AddCreditCard(new AddCreditCardViewModel(App.CreditCardsService), true);

                    addCardPage.OnCardSaved += () =>
                    {
                        var permitsPage = new PermitsPage(new PermitsPageViewModel(App.PermitService, App.VehicleService, App.CreditCardsService));

                        Application.Current.MainPage = new MasterDetailPage
                        {
                            Master = new MasterPage(),
                            Detail = new NavigationPage(permitsPage)
                        };
                    };
                    await Navigation.PushAsync(addCardPage);
                };

                await Navigation.PushAsync(addVehicle);
            };

            // Validation runs on every text change, not only on submit.
            _emailInput.OnTextChanged += s => _viewModel.ValidateEmail(s);
            _passwordInput.OnTextChanged += s => _viewModel.ValidatePassword(s);
            _phoneInput.OnTextChanged += s => _viewModel.ValidatePhone(s);

            viewModel.OnRegisterFailed += error =>
            {
                AlertView.Title = "Error!";

                // Two newlines put the error text in its own paragraph below the message.
                AlertView.Description =
                    $"Failed to register. Please try again.{Environment.NewLine}{Environment.NewLine}{error}";

                AlertView.SetNeutralButton("Continue", null);
                AlertView.Show(AlertView.Type.Error);
            };
        }

        void GoToTermsOfService(object sender, EventArgs e)
        {
            var url = new Uri("http://parking-portal.example/Website/Terms");
            // Device.OpenUri hands the address to the platform, which opens it outside the app.
            Device.OpenUri(url);
        }

        void GoToPrivacy(object sender, EventArgs e)
        {
            var url = new Uri("http://parking-portal.example/Website/PrivacyPolicy");
            Device.OpenUri(url);
        }
    }
}
