/*
 * Side menu for a master-detail app shell that swaps the detail area between feature pages and
 * handles logout. Each open handler closes the menu, then looks at the page on top of the current
 * detail navigation stack. If that page is not already of the target type, it replaces the whole
 * detail with a new navigation page built around a fresh page and view model, wired from the
 * static services on App. Logout calls the API first and then replaces the whole main page with
 * the login page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuariTor.ViewModels;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        public MasterPage()
        {
            InitializeComponent();
            // The XAML bindings resolve against this page's own properties.
            BindingContext = this;

            App.Sync();
            // Only iOS gets a menu icon; other platforms get null.
            Icon = Device.RuntimePlatform == Device.iOS ? "Hamburger.png" : null;
        }

        public void OnOpenPark(object sender, EventArgs args)
        {
            // Assumes the main page is a MasterDetailPage whose detail is a NavigationPage;
            // otherwise these casts throw InvalidCastException.
            var masterDetailPage = (MasterDetailPage)Application.Current.MainPage;
            var navPage = (NavigationPage)masterDetailPage.Detail;

            // Hides the menu even when the target page is already showing, so a tap on the current
            // item just closes the menu.
            masterDetailPage.IsPresented = false;

            // Only the top page is compared. If a PermitsPage sits beneath a pushed page, a new
            // one is still built.
            if (!(navPage.Navigation.NavigationStack[navPage.Navigation.NavigationStack.Count - 1] is PermitsPage))
            {
                // Assigning a new NavigationPage drops the previous detail stack, along with any
                // pages pushed onto it.
                masterDetailPage.Detail = new NavigationPage(new PermitsPage(new PermitsPageViewModel(App.PermitService, App.VehicleService, App.CreditCardsService)));
            }
        }

        public void OnOpenVehicles(object sender, EventArgs args)
        {
            var masterDetailPage = (MasterDetailPage)Application.Current.MainPage;
            var navPage = (NavigationPage)masterDetailPage.Detail;

            masterDetailPage.IsPresented = false;
            if (!(navPage.Navigation.NavigationStack[navPage.Navigation.NavigationStack.Count - 1] is VehiclesDropDown))
            {
                masterDetailPage.Detail = new NavigationPage(new VehiclesDropDown(new VehiclesViewModel(App.VehicleService)));
            }
        }

        public void OnOpenHistory(object sender, EventArgs args)
        {
            var masterDetailPage = (MasterDetailPage)Application.Current.MainPage;
            var navPage = (NavigationPage)masterDetailPage.Detail;

            masterDetailPage.IsPresented = false;

            if (!(navPage.Navigation.NavigationStack[navPage.Navigation.NavigationStack.Count - 1] is PermitsHistoryPage))
            {
                masterDetailPage.Detail = new NavigationPage(new PermitsHistoryPage(new PermitsHistoryViewModel(App.ApiService)));
            }
        }

        public void OnOpenAddVehicle(object sender, EventArgs args)
        {
            var masterDetailPage = (MasterDetailPage)Application.Current.MainPage;
            var navPage = (NavigationPage)masterDetailPage.Detail;

            masterDetailPage.IsPresented = false;

            if (!(navPage.Navigation.NavigationStack[navPage.Navigation.NavigationStack.Count - 1] is AddNewVehicle))
            {
                masterDetailPage.Detail = new NavigationPage(new AddNewVehicle(new AddVehicleViewModel(App.VehicleService), false));
            }
        }

        void OnOpenCreditCards(object sender, EventArgs e)
        {
            var masterDetailPage = (MasterDetailPage)Application.Current.MainPage;
            var navPage = (NavigationPage)masterDetailPage.Detail;

            masterDetailPage.IsPresented = false;

            if (!(navPage.Navigation.NavigationStack[navPage.Navigation.NavigationStack.Count - 1] is CreditCards))
            {
                masterDetailPage.Detail = new NavigationPage(new CreditCards(new CreditCardsViewModel(App.CreditCardsService), App.AdvamIFrameService));
            }
        }


        void OnOpenSettingsPage(object sender, EventArgs e)
        {
            var masterDetailPage = (MasterDetailPage)Application.Current.MainPage;
            var navPage = (NavigationPage)masterDetailPage.Detail;

            masterDetailPage.IsPresented = false;

            if (!(navPage.Navigation.NavigationStack[navPage.Navigation.NavigationStack.Count - 1] is SettingsPage))
            {
                masterDetailPage.Detail = new NavigationPage(new SettingsPage());
            }
        }

        async void OnLogOutClicked(object sender, EventArgs e)
        {
            try
            {
                await App.ApiService.LogOutUser();
                // Runs only if LogOutUser completes without throwing. If it throws, the exception
                // is swallowed and the menu stays in place.
                Application.Current.MainPage = new NavigationPage(new LoginPage(new LoginPageViewModel(App.ApiService, App.SyncService), null));
            }
            catch (Exception)
            {

            }
            finally
            {
                // IsBusy is reset whether logout succeeded or failed.
                IsBusy = false;
            }
        }
    }
}
