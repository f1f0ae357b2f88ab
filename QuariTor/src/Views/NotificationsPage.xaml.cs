/*
 * Shows the notification settings page: the constructor binds the given view model, runs its load
 * command at once and subscribes to its save and failure events. Both handlers fill one shared
 * alert popup with a title, message and Continue button, then pass it to LoadPopup.
 */
namespace QuariTor.Views
{
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : global::Xamarin.Forms.ContentPage {
        
        private readonly global::QuariTor.ViewModels.NotificationsViewModel _viewModel;

        /// <summary>
        /// Created once after InitializeComponent and reused by both handlers, so each event only
        /// rewrites its text and button.
        /// </summary>
        private global::QuariTor.Views.AlertViewPopup AlertViewPopup;

        public NotificationsPage(global::QuariTor.ViewModels.NotificationsViewModel viewModel)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            this.InitializeComponent();
            AlertViewPopup = new AlertViewPopup();

            Title = "Notification Settings";
            BindingContext = _viewModel = viewModel;

            _viewModel.LoadCommand.Execute(null);

            viewModel.OnSettingsSaved += () =>
            {
                AlertViewPopup.ShowAlert("Success!", "Notification Settings Saved.");
                AlertViewPopup.SetNeutralButton("Continue", () =>
                {
                    // After a successful save, Continue returns to the root page of the navigation
                    // stack.
                    Navigation.PopToRootAsync();
                });
                LoadPopup(AlertViewPopup);
            };

            viewModel.OnNotificationSetFailed += error =>
            {
                AlertViewPopup.ShowAlert("Error!", error);
                AlertViewPopup.SetNeutralButton("Continue", null);
                LoadPopup(AlertViewPopup);
            };
        }

        public async void LoadPopup(Rg.Plugins.Popup.Pages.PopupPage popupPage)
        {
            // Any popup already showing is removed without animation before this one is pushed.
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Any())
            {
                Rg.Plugins.Popup.Services.PopupNavigation.PopAllAsync(false);
            }
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage);
        }
    }
}
