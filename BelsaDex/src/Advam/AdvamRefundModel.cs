/*
 * Adds an original receipt and a new receipt to the inherited take-payment fields.
 */
using DalteRia.Models.Advam;

namespace BelsaDex.Advam
{
	public class AdvamRefundModel : AdvamTakePaymentModel
	{
		public string OriginalReceipt { get; set; }
		public string Receipt { get; set; }
	}
}
