/*
 * Marks a transaction as a payment or a refund; an unset value means Payment, which is 0.
 */
namespace BelsaDex.Enums
{
	public enum PaymentType
	{
		Payment,
		Refund
    }
}
