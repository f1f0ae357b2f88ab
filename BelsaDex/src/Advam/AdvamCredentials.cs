/*
 * Groups a merchant identifier with an operator username and password as one credential set.
 */
namespace BelsaDex.Advam
{
	public class AdvamCredentials
	{
		public string MerchantId { get; set; }
		public string OperatorUsername { get; set; }
		public string OperatorPassword { get; set; }
	}
}
