/*
 * Purchase channel; an unset value equals App, which is 0.
 */
namespace BelsaDex.Enums
{
	public enum PurchasedFromEnum
	{
		App = 0,
		Portal = 1,
		Text = 2
	}
}
