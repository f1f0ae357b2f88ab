/*
 * Declares a call that starts card capture, plus string getters for the card number, holder name,
 * expiry month and expiry year.
 */
namespace QuariTor.Services
{
    public interface ICardService
    {
        #region Public Methods

        void StartCapture();
        string GetCardNumber();
        string GetCardholderName();
        string GetCardExpiryMonth();
        string GetCardExpiryYear();

        #endregion
    }
}
