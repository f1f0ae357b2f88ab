/*
 * Edits the notification email and phone number. LoadCommand fetches the settings model from the
 * notification service. Email and PhoneNumber proxy its fields, so edits land on the same model
 * that Save later sends back. The validation methods fill messages for the view and set
 * ActiveButton only when both fields pass; Save repeats the checks and shows the first failing
 * message as a short alert instead of calling the service. Save results go to OnSettingsSaved and
 * OnNotificationSetFailed, both called without a null check.
 */
using System;
using System.Threading.Tasks;
using System.Net.Mail;
using QuariTor.Services;
using BelsaDex.Contact;
using Xamarin.Forms;
using BelsaDex.ToastMessages;

namespace QuariTor.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {
        private readonly INotificationService _notificationService;
        private bool _activeBtn;
        private string _phoneValidation;
        private string _emailValidation;

        public Action<string> OnNotificationSetFailed { get; set; }
        public Action OnSettingsSaved { get; set; }

        public bool ActiveButton
        {
            get => _activeBtn;
            set => SetProperty(ref _activeBtn, value);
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

        /// <summary>
        /// Until a load completes the model is null: the getter yields null and assignments are
        /// dropped, though the change is still announced.
        /// </summary>
        public string Email
        {
            get => NotificationSettingsModel?.Email;
            set
            {
                if (NotificationSettingsModel != null)
                {
                    NotificationSettingsModel.Email = value;
                }
                OnPropertyChanged(nameof(Email));
            }
        }

        public string PhoneNumber
        {
            get => NotificationSettingsModel?.PhoneNumber;
            set
            {
                if (NotificationSettingsModel != null)
                {
                    NotificationSettingsModel.PhoneNumber = value;
                }
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        private NotificationSettingsModel _notificationSettingsModel;
        public NotificationSettingsModel NotificationSettingsModel
        {
            get => _notificationSettingsModel;
            set => SetProperty(ref _notificationSettingsModel, value); 
        }

        public Command SaveSettingsCommand { get; }
        public Command LoadCommand { get; }

        public NotificationsViewModel(INotificationService notificationService)
        {
            SaveSettingsCommand = new Command(async () => await Save());
            LoadCommand = new Command(async (parameter) => await Load());
            _notificationService = notificationService;
        }

        private async Task Load()
        {
            try
            {
                // Reassigning the two properties raises their change events so bound fields
                // refresh; the values themselves stay the same. If the service returns null,
                // reading PhoneNumber throws and the error is only written to the console.
                NotificationSettingsModel = await _notificationService.GetNotification();
                PhoneNumber = NotificationSettingsModel.PhoneNumber;
                Email = NotificationSettingsModel.Email;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private async Task Save()
        {
            if (IsBusy)
            {
                return;
            }

            // The busy check comes first, so no alert appears while a save is running. Email is
            // checked before phone, so only the email alert shows when both fail.
            ValidateEmail(Email);
            ValidatePhone(PhoneNumber);

            if (!IsEmailValidated(Email))
            {
                DependencyService.Get<IMessage>().ShortAlert(EmailValidation);
                return;
            }

            if (!IsPhoneValidated(PhoneNumber))
            {
                DependencyService.Get<IMessage>().ShortAlert(PhoneValidation);
                return;
            }

            IsBusy = true;
            
            try
            {
                await _notificationService.Save(NotificationSettingsModel);
                OnSettingsSaved();
            }
            catch (ApiException e)
            {
                OnNotificationSetFailed(e.Message);
            }
            catch (Exception e)
            {
                OnNotificationSetFailed("Failed to save notifications. Please try again");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void ValidatePhone(string phone)
        {
            PhoneValidation = IsPhoneValidated(PhoneNumber) ? "" : "The Mobile phone must be at least 11 digits long!";
            // ActiveButton needs both checks, so a phone edit enables the button only if the email
            // already passes.
            ActiveButton = IsEmailValidated(Email) && IsPhoneValidated(PhoneNumber);
        }

        public void ValidateEmail(string email)
        {
            var validMail = IsEmailValidated(email);
            EmailValidation = validMail ? "" : "The Email is in the wrong format!";
            ActiveButton = validMail && IsPhoneValidated(PhoneNumber);
        }

        private bool IsEmailValidated(string email)
        {
            try
            {
                var m = new MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Length alone decides, and more than 10 characters are needed: "12345678901" (11
        /// characters) passes. Spaces and symbols count toward the length, and null is treated as
        /// empty.
        /// </summary>
        public bool IsPhoneValidated(string phone)
        {
            return (phone ?? "").Length > 10;
        }
    }
}
