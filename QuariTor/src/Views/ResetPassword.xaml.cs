/*
 * Wraps a ResetPasswordViewModel in a Xamarin.Forms page. Text changes in the two password fields
 * go to the view model's validators, and the view model's error and success events appear as
 * alerts. OnSuccess, set by the caller, runs after the success alert's Continue button is tapped.
 */
using System;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : ContentPage
    {
        readonly ResetPasswordViewModel _viewModel;
        /// <summary>
        /// Email and Token pass straight through to the view model, so they work only once the
        /// constructor has set it.
        /// </summary>
        public string Email { get => _viewModel.Email; set => _viewModel.Email = value; }
        public string Token { get => _viewModel.Token; set => _viewModel.Token = value; }

        public Action OnSuccess { get; set; }

        public ResetPassword(ResetPasswordViewModel viewModel)
        {
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();
            Title = "Reset Password";

            // The handlers below use _viewModel, so it is set here first.
            BindingContext = _viewModel = viewModel;

            _newpsw.OnTextChanged += (s) =>
            {
                _viewModel.ValidateNewPassword(s);
            };
            _confirmpsw.OnTextChanged += (s) => {
                _viewModel.ValidateRepeatePassword();
            };
            _viewModel.OnError += (message) =>
            {
                AlertView.Title = "Error!";
                AlertView.Description = message;
                AlertView.SetNeutralButton("Continue", null);
                AlertView.Show(AlertView.Type.Error);
            };

            _viewModel.OnSucces += () =>
            {
                AlertView.Title = "Success!";
                AlertView.Description = "Your password was reset.";
                // OnSuccess runs only when Continue is tapped, not when the event fires, and it is
                // skipped if it is null.
                AlertView.SetNeutralButton("Continue", () => {
                    OnSuccess?.Invoke();
                });

                AlertView.Show(AlertView.Type.Info);
            };


        }
    }
}
