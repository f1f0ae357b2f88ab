namespace QuariTor.Helpers
{
    public class CardTypeHelper
    {
        /// <summary>
        /// The card's brand from its first digits: 4 is VISA; 51-55 and 2221-2720 are MasterCard;
        /// 50 and 56-69 are Maestro; anything else is Unknown.
        /// </summary>
        public CardTypeValidation GetCardType(string cardNumber)
        {
            int Prefix(int length) => cardNumber.Length >= length && int.TryParse(cardNumber.Substring(0, length), out var prefix) ? prefix : -1;

            if (Prefix(1) == 4)
                return CardTypeValidation.VISA;
            if ((Prefix(2) >= 51 && Prefix(2) <= 55) || (Prefix(4) >= 2221 && Prefix(4) <= 2720))
                return CardTypeValidation.MasterCard;
            if (Prefix(2) == 50 || (Prefix(2) >= 56 && Prefix(2) <= 69))
                return CardTypeValidation.Maestro;
            return CardTypeValidation.Unknown;
        }
    }
}
