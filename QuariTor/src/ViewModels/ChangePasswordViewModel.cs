/*
 * Backs a change-password form. Save checks the busy flag, then Validated checks the three fields
 * in order and stops at the first failure with a toast. Only after that does it send the old, new
 * and confirmed passwords to the API service. Success is reported through OnSuccess, failures
 * through OnError with the API's message or a fixed text, and IsBusy is cleared in every case.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using QuariTor.Services;
using BelsaDex.Login;
using BelsaDex.ToastMessages;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        public Action OnSuccess;
        public Action<string> OnError;

        public Action OnOpenHome { get; set; }


        private string _currentPassword;
        private string _newPassword;
        private string _repeatePassword;

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public string RepeatePassword
        {
            get => _repeatePassword;
            set => SetProperty(ref _repeatePassword, value);
        }

        public Command SaveCommand { get; }
        private readonly IApiService _apiService;
        private readonly IUserService _userService;
        public ChangePasswordViewModel(IApiService apiService, IUserService userService)
        {
            _apiService = apiService;
            _userService = userService;
            SaveCommand = new Command(async () => await Save());
        }

        /// <summary>
        /// Checks run in order (current password format, new password format, match, difference),
        /// so only the first problem is shown; e.g. a new password identical to the current one
        /// passes the first three checks and fails the last.
        /// </summary>
        private bool Validated()
        {
            if (!ValidatePassword(CurrentPassword))
            {
                DependencyService.Get<IMessage>().ShortAlert("Current password is invalid");
                return false;
            }

            if (!ValidatePassword(NewPassword))
            {
                DependencyService.Get<IMessage>().ShortAlert("New password is invalid");
                return false;
            }

            if (NewPassword != RepeatePassword)
            {
                DependencyService.Get<IMessage>().ShortAlert("New password and Confirm Password do not match");
                return false;
            }
            if (NewPassword == CurrentPassword)
            {
                DependencyService.Get<IMessage>().ShortAlert("New password must be different then current password");
                return false;
            }
            return true;
        }
        private async Task Save()
        {
            // The busy check comes before validation, so a tap while a change is running shows no
            // toast.
            if (IsBusy)
            {
                return;
            }

            if (!Validated())
            {
                return;
            }
            IsBusy = true;
            try
            {
                var user = await _userService.GetUser();
                await _apiService.ChangePassword(new ChangePasswordBindingModel()
                {
                    OldPassword = CurrentPassword,
                    NewPassword = NewPassword,
                    ConfirmPassword = RepeatePassword
                });
                OnSuccess?.Invoke();
            }
            catch (ApiException e)
            {
                OnError.Invoke(e.Message);
            }
            catch (Exception)
            {
                OnError.Invoke("Failed to change password");
            }
            finally
            {
                IsBusy = false;
            }
        }


        private bool ValidatePassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            // The lookaheads require at least one lowercase and one uppercase ASCII letter
            // anywhere. The character class matches any character, and with only a start anchor
            // any password of six or more characters meeting that passes, e.g. "Abcdef" but not
            // "abcdef".
            var regex = new Regex("^(?=.*[a-z])(?=.*[A-Z])[\\w\\ \\W]{6,100}");
            if (!regex.IsMatch(password))
            {
                return false;
            }
            return true;
        }
    }
}
