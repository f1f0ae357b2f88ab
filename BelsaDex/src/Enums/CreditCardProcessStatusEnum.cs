/*
 * Outcome of card processing; Processed is 0, so an unset value reads as Processed.
 */
namespace BelsaDex.Enums
{
	public enum CreditCardProcessStatusEnum
	{
		Processed,
		Failed
	}
}
