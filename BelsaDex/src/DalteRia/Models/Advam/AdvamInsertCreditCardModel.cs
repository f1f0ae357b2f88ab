/*
 * Request data for storing a card: merchant reference, card number, expiry month and year, CVV,
 * holder name and token identifier, all as strings, on top of the AdvamCredentials members.
 */
using BelsaDex.Advam;

namespace DalteRia.Models.Advam
{
    public class AdvamInsertCreditCardModel : AdvamCredentials
    {
        public string MerchantRef { get; set; }
        public string CardNumber { get; set; }
        public string ExpiryMonth { get; set; }
        public string ExpiryYear { get; set; }
        public string Cvv { get; set; }
        public string CardHolderName { get; set; }
        public string TokenIdentifier { get; set; }
    }
}
