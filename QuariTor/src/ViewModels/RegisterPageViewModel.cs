/*
 * Backs the registration page: bound properties hold the phone, email (Username), password, SMS
 * choice and terms acceptance, the Validate methods set each field's error text and flag, and
 * SetActiveButton combines those flags with the filled-in fields to enable registration. Register
 * sends the details to the API service, then logs in with the phone as user name, and reports
 * through OnLoggedIn or OnRegisterFailed, which the page must assign first. Each Validate method
 * should run after the matching property holds the new value, because the button check reads
 * properties, not arguments.
 */
using BelsaDex.Login;
using QuariTor.Services;
using Xamarin.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Refit;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QuariTor.ViewModels
{
    public class RegisterPageViewModel : BaseViewModel
    {
        private string _username;
		private string _password;
		private string _phone;
		private bool _smsnotif = true;
        private bool _termsAndAgreements;
        private bool _showPhoneError;
        private bool _showPasswordError;
        private bool _showEmailError;
        private string _errorMessage;
        private string _phoneValidation;
        private string _emailValidation;
        private string _passwordValidation;
        private bool _activeBtn;

        private readonly IApiService _apiService;

        public Action<string> OnRegisterFailed { get; set; }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        public bool SMSNotification
        {
            get => _smsnotif;
            set => SetProperty(ref _smsnotif, value);
        }
        public bool TandA
        {
            get => _termsAndAgreements;
            set
            {
				// Accepting or withdrawing the terms re-runs the button check, since TandA is one
				// of its conditions.
				SetProperty(ref _termsAndAgreements, value);
                SetActiveButton();
            }
        }

        public bool showPhoneError
        {
            get => _showPhoneError;
            set => SetProperty(ref _showPhoneError, value);
        }

        public bool showPasswordError
        {
            get => _showPasswordError;
            set => SetProperty(ref _showPasswordError, value);
        }

        public bool showEmailError
        {
            get => _showEmailError;
            set => SetProperty(ref _showEmailError, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }
        public string PhoneValidation
        {
            get => _phoneValidation;
            set => SetProperty(ref _phoneValidation, value);
        }
		public string EmailValidation
		{
			get => _emailValidation;
			set => SetProperty(ref _emailValidation, value);
		}
		public string PasswordValidation
		{
			get => _passwordValidation;
			set => SetProperty(ref _passwordValidation, value);
		}

        public bool FieldValidationFlag { get; set; } = false;

        public bool ActiveButton
        {
            get => _activeBtn;
            set => SetProperty(ref _activeBtn, value);
        }

        public Color Bordercolor { get; set; }

        public Command RegisterCommand { get; }
        public Command ValidateCommand { get; }
        public Action OnOpenHome { get; set; }
        public Action FieldValidation { get; set; }
        public Action OnLoggedIn { get; set; }

        public RegisterPageViewModel(IApiService apiService)
        {
            _apiService = apiService;
            RegisterCommand = new Command(async () => await Register());
            ValidateCommand = new Command(() => { });
        }

        async Task Register()
        {
            // Drops a second tap while a registration is running; IsBusy is cleared in finally so
            // a failure does not leave the command locked.
            if (IsBusy) return;

            IsBusy = true;

            ErrorMessage = "";

            try
            {
                RegisterBindingModel user = new RegisterBindingModel
                {
                    PhoneNumber = Phone,
                    Email = Username,
                    Password = Password,
                    ConfirmPassword = Password,
                    EnableSms = SMSNotification
				};
                await _apiService.RegisterUser(user);

                // Right after registering, the account is logged in with a password-grant form
                // that uses the phone number, not the email, as the user name.
                Dictionary<string, string> loginData = new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", Phone },
                    { "password", Password },
                };

                await _apiService.LoginUser(loginData);
				OnLoggedIn();
			}
            catch(Refit.ApiException ex)
            {
                // If the error body is missing or cannot be parsed, message stays empty and
                // OnRegisterFailed receives an empty string.
                string message = "";
                if (ex.HasContent)
                {
                    try
                    {
                        string content = ex.Content;
                        // Removing every "model." lets a key such as "model.Name" read as "Name";
                        // the same text is also stripped from the messages themselves.
                        content = content.Replace("model.", "");
						var jsonResult = JsonConvert.DeserializeObject<ApiErrorResponse>(content);
						// Only the first message of the first ModelState entry is shown; an empty
						// or null ModelState throws here, and the inner catch swallows it.
						message = jsonResult.ModelState.First().Value.First() ?? "";
						// Replace swaps every "Name" in the message, e.g. "Name x is already
						// taken." becomes "Phone number x is already taken."
						if (message.StartsWith("Name"))
						{
							message = message.Replace("Name", "Phone number");
                        }
                    }
					catch(Exception) { }
                }
				OnRegisterFailed(message);
            }
            catch (ApiException ex)
            {
                OnRegisterFailed(ex.Message);
            }
            catch (Exception exp)
            {
                ErrorMessage = exp.Message;
                OnRegisterFailed(ErrorMessage);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Counts characters, not digits: "0123456789" (10) sets the error, any 11-character value
        /// clears it, and an empty value clears it too so a blank field shows no error.
        /// </summary>
        public void ValidatePhone(string phone)
        {
            if (string.IsNullOrEmpty(phone))
            {
                PhoneValidation = "";
                showPhoneError = false;
            }
            else if (phone.Length < 11)
            {
                PhoneValidation = "The Mobile phone must be at least 11 digits long!";
                showPhoneError = true;
            }
            else
            {
                PhoneValidation = "";
                showPhoneError = false;
            }
            SetActiveButton();
        }

        public void ValidatePassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                PasswordValidation = "";
                showPasswordError = false;
            }
            else
            {
                // The lookaheads demand one lower-case and one upper-case ASCII letter anywhere,
                // and the class matches any character, so "abcDef" passes while "abcdef" and "aB"
                // fail; with no end anchor, strings longer than 100 characters still match.
                Regex regex = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])[\w\ \W]{6,100}");
                if (!regex.IsMatch(password))
                {
                    PasswordValidation = "The Password must be at least 6 Characters with 1 Uppercase and 1 Lowercase letters!";
                    showPasswordError = true;
                }
                else
                {
                    PasswordValidation = "";
                    showPasswordError = false;
                }
            }
            SetActiveButton();
        }


        /// <summary>
        /// Enables the button only when the terms are accepted, email, phone and password are
        /// non-empty, and none of the three error flags is set; each Validate method and the TandA
        /// setter call it after updating state.
        /// </summary>
        public void SetActiveButton()
        {
            if (TandA && !string.IsNullOrEmpty(Username) && !showPhoneError && !string.IsNullOrEmpty(Phone)
                 && !showEmailError && !string.IsNullOrEmpty(Password) && !showPasswordError)
            {
                ActiveButton = true;
            }
            else
            {
                ActiveButton = false;
            }
        }

        public void ValidateEmail(string email)
        {
			if (string.IsNullOrEmpty(email))
			{
				EmailValidation = "";
				showEmailError = false;
			}
            else
            {
                try
                {
                    // The MailAddress constructor throws on text it cannot parse as an address,
                    // and the catch below turns that into the format error.
                    System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(email);
                    EmailValidation = "";
                    showEmailError = false;

                    // This early enabling skips the terms check, but the SetActiveButton call at
                    // the end recomputes ActiveButton, so this value holds only until then.
                    if (!string.IsNullOrEmpty(Password) && !showPhoneError && !string.IsNullOrEmpty(Phone) && !showPasswordError)
                    {
                        ActiveButton = true;
                    }
                }
                catch
                {
                    EmailValidation = "The Email is in the wrong format!";
                    showEmailError = true;
                }

            }
            SetActiveButton();
        }
    }
}
