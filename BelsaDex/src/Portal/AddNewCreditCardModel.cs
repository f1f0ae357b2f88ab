/*
 * Holds the fields posted when a card is added in the permit flow, with DataAnnotations rules
 * checked at validation.
 */
using System.ComponentModel.DataAnnotations;

namespace BelsaDex.Portal
{
    public class AddNewCreditCardModel : NewPermitModelbase
    {
        [Required(ErrorMessage="*")]
        public string CardNumber { get; set; }
        public string StartDateTime { get; set; }
        /// <summary>
        /// Passes validation only as one or more digits; {0} in the required message becomes "End
        /// Date".
        /// </summary>
        [DataType(DataType.PhoneNumber, ErrorMessage = "Not a valid number")]
        [Display(Name = "End Date")]
        [RegularExpression("^\\d+$")]
        [Required(ErrorMessage = "{0} is required")]
        public string EndDateTime { get; set; }

        [Required(ErrorMessage="*")]
        public int CreditCardTypeId { get; set; }
        public bool ForcedAdd { get; set; }
        public string EmailForGuest { get; set; }
        
    }
}
