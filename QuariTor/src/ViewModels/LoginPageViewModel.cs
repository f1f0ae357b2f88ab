/*
 * Signs a user in from the login page. LoginCommand runs Login, which sends the username and
 * password as a password-grant token request through the API service, then runs a full sync, and
 * calls OnOpenHome only after both finish. Any failure becomes a message passed to OnLoginFailed,
 * and IsBusy stops a second tap from starting a parallel attempt. SignUpCommand only forwards to
 * OnSignUp. The page must assign OnOpenHome, OnSignUp and OnLoginFailed before the commands run,
 * because each is invoked without a null check.
 */
using System;
using System.Collections.Generic;
using QuariTor.Services;
using Xamarin.Forms;
using BelsaDex.Contact;
using Refit;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuariTor.Helpers.Network;
using Splat;

namespace QuariTor.ViewModels
{
    public class LoginPageViewModel : BaseViewModel, IEnableLogger
    {
        #region Private

        private string _username;
        private string _password;
        private bool _showError;
        private bool _showPhoneError;
        private bool _activeBtn;

        private readonly IApiService _apiService;
        private readonly ISyncService _syncService;

        #endregion

        #region Properties

        /// <summary>
        /// Receives the text to show after a failed attempt; it is an empty string when the server
        /// gave no readable description.
        /// </summary>
        public Action<string> OnLoginFailed { get; set; }

        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                SetProperty(ref _username, value);
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }

        public bool showError
        {
            get
            {
                return _showError;
            }
            set
            {
                SetProperty(ref _showError, value);
            }
        }

        public bool showPhoneError
        {
            get
            {
                return _showPhoneError;
            }
            set
            {
                SetProperty(ref _showPhoneError, value);
            }
        }

        public bool ActiveButton
        {
            get
            {
                return _activeBtn;
            }
            set
            {
                SetProperty(ref _activeBtn, value);
            }
        }

        public Color Bordercolor { get; set; }
        #endregion

        #region Commands
        public Command LoginCommand { get; }
        public Command SignUpCommand { get; }
        #endregion

        #region Events
        public Action OnOpenHome { get; set; }
        public Action OnSignUp { get; set; }
        #endregion

        #region Constructor
        public LoginPageViewModel(IApiService apiService, ISyncService syncService)
        {
            _apiService = apiService;
            _syncService = syncService;

            LoginCommand = new Command(async () => await Login());
            SignUpCommand = new Command(() => OnSignUp());
        }
        #endregion

        #region Methods

        private async Task Login()
        {
            // Returns at once while an attempt is running; IsBusy is cleared only in the finally
            // block, so every outcome lets the user try again.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                ActivityMessage = "Retrieving Permit Information. Please Wait";

                // Username and Password go into the form exactly as typed, with no trimming or
                // empty check.
                var accessTokenRequest = new Dictionary<string, string>
                {
                    {"grant_type", "password"},
                    {"username", Username},
                    {"password", Password},
                    {"client_id", "1"}
                };
                await _apiService.LoginUser(accessTokenRequest);
                // Sync runs only after LoginUser completes; if Sync throws, one of the catch
                // clauses below handles it and home is not opened, even though the token request
                // worked.
                await _syncService.Sync();

                OnOpenHome();
            }
            catch (Refit.ApiException exception)
            {
                string errorMessage = "";

                // With no body, or a body that does not parse, errorMessage stays empty and
                // OnLoginFailed receives "".
                if (exception.HasContent)
                {
                    try
                    {
                        // Every "model." substring is removed from the body before it is read as
                        // LoginApiErrorResponse; a null Error_Description also gives "".
                        var content = exception.Content.Replace("model.", "");
                        var serverResponse =
                            JsonConvert.DeserializeObject<LoginApiErrorResponse>(content);

                        errorMessage = serverResponse.Error_Description ?? "";
                    }
                    catch (Exception) { }
                }

                OnLoginFailed(errorMessage);
            }
            catch (ApiException apiException)
            {
                // The exception's own Message is shown as it stands.
                OnLoginFailed(apiException.Message);
            }
            catch(Exception)
            {
                // Every other failure gets this fixed message.
                OnLoginFailed("Failed to login. Please try again");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
