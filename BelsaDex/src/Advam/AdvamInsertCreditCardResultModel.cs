/*
 * Reports the outcome of saving a card: the part card number, expiry, holder name and pan ID, the
 * saved card's ID when there is one, and error text.
 */
namespace BelsaDex.Advam
{
	public class AdvamInsertCreditCardResultModel : ModelBase
	{
		public string PartCardNumber { get; set; }
		public string ExpiryMonth { get; set; }
		public string ExpiryYear { get; set; }
		public string CardHolderName { get; set; }
		public string PanId { get; set; }
		public int? SavedCreditCardId { get; set; }
		public string ErrorMessage { get; set; }

		/// <summary>
		/// There is no separate flag: a null, empty or whitespace ErrorMessage counts as success,
		/// so a fresh instance reports success.
		/// </summary>
		public bool Success => string.IsNullOrWhiteSpace(ErrorMessage);
	}
}
