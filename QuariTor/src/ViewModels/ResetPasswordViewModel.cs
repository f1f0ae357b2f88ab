/*
 * Sets a new password using an email and token supplied by the caller. The view calls
 * ValidateNewPassword and ValidateRepeatePassword as the two fields change. Through
 * SetActiveButton, they turn ActiveButton on only when both fields hold text, the new password
 * meets the rule and the two entries match. SaveCommand sends both fields with Email and Token to
 * the API service and reports through the optional OnSucces and OnError callbacks.
 */
using QuariTor.Services;
using BelsaDex.Login;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        private bool _activeBtn;
        private string _newPassword;
        private string _repeatePassword;
        private string _newPasswordValidation;
        private string _repeatePasswordValidation;
        private readonly IApiService _apiService;

        /// <summary>
        /// Plain properties that the caller sets before saving; they are passed to the API
        /// unchanged.
        /// </summary>
        public string Email { get; set; }
        public string Token { get; set; }
        public Action OnSucces { get; set; }
        public Action<string> OnError { get; set; }

        public bool ActiveButton
        {
            get => _activeBtn;
            set => SetProperty(ref _activeBtn, value);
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

        public string NewPasswordValidation
        {
            get => _newPasswordValidation;
            set => SetProperty(ref _newPasswordValidation, value);
        }

        public string RepeatePasswordValidation
        {
            get => _repeatePasswordValidation;
            set => SetProperty(ref _repeatePasswordValidation, value);
        }

        public Command SaveCommand { get; }

        public ResetPasswordViewModel(IApiService apiService)
        {
            _apiService = apiService;
            SaveCommand = new Command(async () => await Save());
        }

        async Task Save()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                await _apiService.ResetPassword(new ResetPasswordModel
                {
                    ConfirmPassword = RepeatePassword,
                    NewPassword = NewPassword,
                    Email = Email,
                    ReturnToken = Token
                });

                OnSucces?.Invoke();
            }
            catch (ApiException e)
            {
                OnError?.Invoke(e.Message);
            }
            catch (Exception e)
            {
                OnError?.Invoke("Failed to change password");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Re-runs the match check as well, since a changed new password can make an earlier
        /// confirmation match or stop matching.
        /// </summary>
        public void ValidateNewPassword(string password)
        {
            NewPasswordValidation = ValidatePassword(password);
            ValidateRepeatePassword();
        }

        public void ValidateRepeatePassword()
        {
            RepeatePasswordValidation = "";

            // A mismatch is reported only when both fields hold text, so filling one field first
            // shows no message. The comparison is ordinal and case-sensitive, so "Abc123" and
            // "abc123" differ.
            if (!string.IsNullOrEmpty(NewPassword) && !string.IsNullOrEmpty(RepeatePassword) && !NewPassword.Equals(RepeatePassword))
            {
                RepeatePasswordValidation = "The New Password and Confirmation Password do not match!";
            }
            SetActiveButton();
        }

        private string ValidatePassword(string password)
        {
            var msg = string.Empty;

            // An empty password returns no message. The save button still stays off, because
            // SetActiveButton also requires both fields to be filled.
            if (!string.IsNullOrEmpty(password))
            {
                // The lookaheads require at least one lowercase and one uppercase ASCII letter
                // anywhere, and the character class accepts any character. So "Passwd" passes,
                // while "password" fails for lack of an uppercase letter.
                Regex regex = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])[\w\ \W]{6,100}");
                if (!regex.IsMatch(password))
                {
                    msg = "The Password must be at least 6 Characters with 1 Uppercase and 1 Lowercase letters!";
                }
            }

            return msg;
        }

        private void SetActiveButton()
        {
            // Resets to false first, then sets true only when both fields are filled and neither
            // message is set. For example, "Passwd" in both fields gives true, while an empty
            // confirmation keeps it false.
            ActiveButton = false;
            var isNotEmpty = !string.IsNullOrEmpty(NewPassword) && !string.IsNullOrEmpty(RepeatePassword);
            var isPasswordValid = string.IsNullOrEmpty(NewPasswordValidation) && string.IsNullOrEmpty(RepeatePasswordValidation);

            if (isNotEmpty && isPasswordValid)
            {
                ActiveButton = true;
            }
        }
    }
}
