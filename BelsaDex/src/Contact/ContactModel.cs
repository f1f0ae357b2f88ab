using BelsaDex.CreditCard;
using BelsaDex.Vehicle;

namespace BelsaDex.Contact
{
	/// <summary>
	/// The signed-in user with the tokens of the session and the last vehicle and card used.
	/// </summary>
	public class ContactModel
	{
		public string Mobile { get; set; }
		public string Token { get; set; }
		public string RefreshToken { get; set; }
		public VehicleModel LastUsedVehicle { get; set; }
		public CreditCardModel LastUsedCreditCard { get; set; }
	}

	public class NotificationSettingsModel : ModelBase
	{
		public string Email { get; set; }
		public string PhoneNumber { get; set; }
		public bool EmailReminders { get; set; }
		public bool ExpiryReminderSMS { get; set; }
		public bool ConfirmationSMS { get; set; }
	}
}
