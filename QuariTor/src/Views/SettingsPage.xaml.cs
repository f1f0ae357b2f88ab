/*
 * Builds the settings screen; each click handler creates a detail page, gives it a view model
 * built from shared services on App, and pushes it onto the current navigation stack.
 */
using System;
using System.Runtime.CompilerServices;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");

            InitializeComponent();

            // Set after InitializeComponent, so this title replaces any title given in the XAML.
            this.Title = "Settings";
        }

        /// <summary>
        /// Async void fits the event-handler signature; a new page and view model are built on
        /// every click.
        /// </summary>
        private async void OnOpenDefaultSettings(object sender, EventArgs e)
        {
            var page = new DefaultSettings(new DefaultSettingsViewModel(App.VehicleService, App.CreditCardsService, App.ApiService));
            await Navigation.PushAsync(page);
        }

        private async void OnOpenChangePassword(object sender, EventArgs e)
        {
            var page = new ChangePassword(new ChangePasswordViewModel(App.ApiService, App.UserService));
            await Navigation.PushAsync(page);
        }

        private async void OnOpenNotifications(object sender, EventArgs e)
        {
            var page = new NotificationsPage(new NotificationsViewModel(App.NotificationService));
            await Navigation.PushAsync(page);
        }
    }
}
