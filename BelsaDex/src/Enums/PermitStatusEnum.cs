/*
 * Permit states numbered from 1; the default value 0 matches none of them.
 */
namespace BelsaDex.Enums
{
	public enum PermitStatusEnum
	{
		Pending = 1,
		Paid = 2,
		Cancelled = 3,
		FailedPayment = 4
	}
}
