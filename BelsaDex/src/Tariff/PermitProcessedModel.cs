/*
 * Reports the outcome for one permit: its id, the card processing status and the response text.
 */
using BelsaDex.Enums;

namespace BelsaDex.Tariff
{
    public class PermitProcessedModel
    {
        public int PermitId { get; set; } 
        public CreditCardProcessStatusEnum CreditCardStatus { get; set; }
        public string Responsetext { get; set; }
    }
}
