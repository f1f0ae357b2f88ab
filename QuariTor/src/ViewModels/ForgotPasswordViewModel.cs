/*
 * Sends a password reset request for the entered Email through the API service and reports the
 * outcome by callback. OnSuccess runs once the call returns. OnError receives the API's own
 * message for an ApiException, or a fixed text for any other failure. Both callbacks are optional,
 * and IsBusy stops a second request while one is pending.
 */
using QuariTor.Services;
using BelsaDex.Login;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class ForgotPasswordViewModel : BaseViewModel
    {
        public Command ResetPasswordCommand { get; }
        public Action<string> OnError;
        public Action OnSuccess;
        IApiService _apiService;

        private string _email;
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public ForgotPasswordViewModel(IApiService apiService)
        {
            _apiService = apiService;
            ResetPasswordCommand = new Command(async () => await ResetPassword());
        }

        async Task ResetPassword()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                // Email is sent exactly as entered; no format check runs before the request.
                await _apiService.ForgotPassword(new ForgotPasswordModel
                {
                    Email = Email
                });

                OnSuccess?.Invoke();
            }
            catch (ApiException e)
            {
                OnError?.Invoke(e.Message);
            }
            catch (Exception e)
            {
                OnError?.Invoke("Failed to send request.");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
