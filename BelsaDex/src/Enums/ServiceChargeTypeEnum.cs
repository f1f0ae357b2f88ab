/*
 * Kinds of service charge numbered from 1, so the default 0 names no charge type.
 */
namespace BelsaDex.Enums
{
	public enum ServiceChargeTypeEnum
	{
		SMSConfirmation = 1,
		SMSReminder = 2,
		ConvinienceFee = 3,
		PayByText = 4,
		PhoneFee = 5
	}
}
