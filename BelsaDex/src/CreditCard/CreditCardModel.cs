using System.Collections.Generic;

namespace BelsaDex.CreditCard
{
	public class CreditCardModel : ModelBase
	{
		public int? Id { get; set; }
		public string CardNumber { get; set; }
		public string LastFourDigits { get; set; }
		public int ExpireyMonth { get; set; }
		public int ExpireyYear { get; set; }
		public int CardTypeId { get; set; }
		public bool Active { get; set; }

		/// <summary>
		/// Token of the card stored with the payment service; a card without one is inserted there
		/// before it can pay.
		/// </summary>
		public string AdelanteToken { get; set; }

		public string CardNumberDisplayApp => $"**** **** **** {LastFourDigits}";
		public string DisplayForExpireyDateApp => $"{ExpireyMonth:00}/{ExpireyYear % 100:00}";
	}

	public class CreditCardListModel : ModelBase
	{
		public List<CreditCardModel> ListOfCreditCards { get; set; }
	}

	public class DeleteCreditCardModel : ModelBase
	{
		public int CreditCardId { get; set; }
	}
}
