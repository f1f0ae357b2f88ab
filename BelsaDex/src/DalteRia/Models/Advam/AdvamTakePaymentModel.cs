/*
 * AdvamTakePaymentModel charges a decimal Amount against a token identifier with a CVV.
 * DirectPaymentModel inherits all of that and adds the card number, expiry and holder name.
 */
using BelsaDex.Advam;

namespace DalteRia.Models.Advam
{
    public class AdvamTakePaymentModel : AdvamCredentials
    {
        public string MerchantRef { get; set; }
        public string TokenIdentifier { get; set; }
        public string Cvv { get; set; }
        public decimal Amount { get; set; }
    }

    public class DirectPaymentModel : AdvamTakePaymentModel
    {
        public string CardNumber { get; set; }
        public string ExpiryMonth { get; set; }
        public string ExpiryYear { get; set; }
        public string CardHolderName { get; set; }

    }

   
}
