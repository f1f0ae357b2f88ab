/*
 * Wraps an AlertViewPopupViewModel that the page creates and binds to itself; the page is closed
 * through the view model's ClosePopup delegate, which removes this page from the popup navigation.
 * ShowAlert resets the view model before setting the heading and text, so callers, as the payment
 * page does, call it before adding buttons and then push the page themselves.
 */
using System;
using QuariTor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    /// <summary>
    /// A popup alert on AlertViewPopupViewModel. ShowAlert starts a new alert; each Set*Button call
    /// adds a button, which runs its action and closes the popup.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertViewPopup : PopupPage
    {
        private readonly AlertViewPopupViewModel _viewModel;

        public AlertViewPopup()
        {
            InitializeComponent();
            BindingContext = _viewModel = new AlertViewPopupViewModel
            {
                ClosePopup = () => PopupNavigation.Instance.RemovePageAsync(this)
            };
        }

        public void ShowAlert(string heading, string text)
        {
            _viewModel.ResetVariables();
            _viewModel.HeadingText = heading;
            _viewModel.ContentText = text;
        }

        public void SetPositiveButton(string text, Action action)
        {
            _viewModel.PositiveButtonText = text;
            _viewModel.PositiveAction = action;
            _viewModel.IsPositiveButtonVisible = true;
        }

        public void SetNegativeButton(string text, Action action)
        {
            _viewModel.NegativeButtonText = text;
            _viewModel.NegativeAction = action;
            _viewModel.IsNegativeButtonVisible = true;
        }

        /// <summary>
        /// The action defaults to null here, unlike the other two buttons, so a neutral button can
        /// be added with text alone.
        /// </summary>
        public void SetNeutralButton(string text, Action action = null)
        {
            _viewModel.NeutralButtonText = text;
            _viewModel.NeutralAction = action;
            _viewModel.IsNeutralButtonVisible = true;
        }
    }
}
