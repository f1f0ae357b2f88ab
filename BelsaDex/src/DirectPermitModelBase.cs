/*
 * Extends the new-permit inputs with a CreditCardModel, a VRN, a whole-hour count and an email
 * override string.
 */
using BelsaDex.CreditCard;

namespace BelsaDex
{
    public class DirectPermitModelBase : NewPermitModelbase
    {

        public CreditCardModel CreditCardModel { get; set; }
        public string VRN { get; set; }
        public int NumberOfHours { get; set; }
        public string OverrideEmailAddress { get; set; }
       
    }
}
