/*
 * Adds a decimal Amount to the inherited insert-credit-card model, so one request carries both.
 */
using DalteRia.Models.Advam;

namespace BelsaDex.Advam
{
	public class AdvamDirectPayemntModel : AdvamInsertCreditCardModel
	{
		public decimal Amount { get; set; }
	}
}
