using QuariTor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QuariTor.Views
{
    /// <summary>
    /// Defines the <see cref="ChangePassword" />
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPage
    {
        /// <summary>
        /// Defines the AlertViewPopup
        /// </summary>
        private AlertViewPopup AlertViewPopup;

        /// <summary>
        /// Defines the _viewModel
        /// </summary>
        private readonly ChangePasswordViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePassword"/> class.
        /// </summary>
        /// <param name="viewModel">The viewModel<see cref="ChangePasswordViewModel"/></param>
        public ChangePassword(ChangePasswordViewModel viewModel)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();
            AlertViewPopup = new AlertViewPopup();
            Title = "Security";
            NavigationPage.SetHasNavigationBar(this, true);
            // The view model is also kept in a field so the event handlers below can be attached
            // to it.
            BindingContext = _viewModel = viewModel;
            viewModel.OnSuccess += OnPasswordChanged;
            viewModel.OnError += OnPasswordChangeError;
            _viewModel.OnOpenHome += OnOpenHome;
        }

        /// <summary>
        /// The LoadPopup
        /// </summary>
        /// <param name="popupPage">The popupPage<see cref="PopupPage"/></param>
        public async void LoadPopup(PopupPage popupPage)
        {
            // Any popup already showing is dismissed without animation, so only this alert stays
            // on screen.
            if (PopupNavigation.PopupStack.Any())
            {
                PopupNavigation.PopAllAsync(false);
            }
            await PopupNavigation.Instance.PushAsync(popupPage);
        }

        /// <summary>
        /// The OnShowConfirmPasswordClicked
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="System.EventArgs"/></param>
        void OnShowConfirmPasswordClicked(object sender, System.EventArgs e)
        {
            _confirmpsw.IsPassword = !_confirmpsw.IsPassword;
        }

        /// <summary>
        /// The OnShowNewPasswordClicked
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="System.EventArgs"/></param>
        void OnShowNewPasswordClicked(object sender, System.EventArgs e)
        {
            _newpsw.IsPassword = !_newpsw.IsPassword;
        }

        /// <summary>
        /// The OnShowOldPasswordClicked
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="System.EventArgs"/></param>
        void OnShowOldPasswordClicked(object sender, System.EventArgs e)
        {
            _oldpsw.IsPassword = !_oldpsw.IsPassword;
        }

        /// <summary>
        /// The OnPasswordChanged
        /// </summary>
        void OnPasswordChanged()
        {
            AlertViewPopup.ShowAlert("Success!", "Password has been changed succesfully");
            // The Continue action is set again on every success because the error path overwrites
            // it on the same shared popup.
            AlertViewPopup.SetNeutralButton("Continue", () =>
            {
                // Returns to the start screen only after the user confirms the success message.
                Navigation.PopToRootAsync();
            });
            LoadPopup(AlertViewPopup);
        }

        /// <summary>
        /// The OnPasswordChangeError
        /// </summary>
        /// <param name="error">The error<see cref="string"/></param>
        void OnPasswordChangeError(string error)
        {
            AlertViewPopup.ShowAlert("Error!", error);
            // The popup instance is shared with the success path, so passing null clears any
            // earlier Continue action that would otherwise pop to the root after an error.
            AlertViewPopup.SetNeutralButton("Continue", null);
            LoadPopup(AlertViewPopup);
        }

        /// <summary>
        /// The OnOpenHome
        /// </summary>
        async void OnOpenHome()
        {
            // The permits screen gets a new view model built from the app-wide services each time
            // it opens.
            await Navigation.PushAsync(new PermitsPage(new PermitsPageViewModel(App.PermitService, App.VehicleService, App.CreditCardsService)));
        }
    }
}
