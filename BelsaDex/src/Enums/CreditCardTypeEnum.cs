/*
 * Supported card brands; Visa is 0 and is therefore the default value.
 */
namespace BelsaDex.Enums
{
	public enum CreditCardTypeEnum
        {
        Visa,
        Mastercard,
        Maestro
        }
}
