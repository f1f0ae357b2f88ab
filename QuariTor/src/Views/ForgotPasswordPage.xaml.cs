/*
 * Hooks the page to its view model's error and success events. Each event fills in and shows the
 * alert, and only the success alert's Continue button passes control back through OnEmailSent.
 */
using System;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        /// <summary>
        /// Invoked with a null check, so leaving it unset is allowed.
        /// </summary>
        public Action OnEmailSent;
        
        public ForgotPasswordPage(ForgotPasswordViewModel viewModel)
        {
            // Empty title for the back button on pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();
            Title = "Forgot Password";
            BindingContext = viewModel;
            viewModel.OnError += message =>
            {
                AlertView.Title = "Error!";
                AlertView.Description = message;
                AlertView.SetNeutralButton("Continue", null);
                AlertView.Show(AlertView.Type.Error);
            };
            viewModel.OnSuccess += () =>
            {
                AlertView.Title = "Success!";
                // Email is read when the success event fires, not when the page is built.
                AlertView.Description = "Your reset password has been sent to " + viewModel.Email;
                AlertView.SetNeutralButton("Continue", () => OnEmailSent?.Invoke());
                AlertView.Show(AlertView.Type.Success);
            };
        }
    }
}
