/*
 * Backs a form for adding a credit card: the number and an MM/YY expiry are typed in or filled
 * from a card scan, checked, and saved through the card service. Each Validate method first clears
 * ActiveButton. It sets the flag again only when its own field passes and the other field has text
 * and shows no error, so the flag means both fields passed. AddCreditCard runs both checks and, if
 * the flag is off, shows the first error as a toast. Otherwise it parses the expiry, strips the
 * number to digits, saves, and reports through OnCardSaved or OnCardFailed.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using QuariTor.Helpers;
using QuariTor.Services;
using BelsaDex.CreditCard;
using BelsaDex.ToastMessages;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class AddCreditCardViewModel : BaseViewModel
    {
        string _cardNumber;
        string _expiryDate;

        public Action OnCardSaved { get; set; }
        public Action<CardTypeValidation> OnCardTypeChanged { get; set; }
        public Action<string> OnCardFailed { get; set; }

        public string CardNumber
        {
            get => _cardNumber;
            set => SetProperty(ref _cardNumber, value);
        }

        public string ExpiryDate
        {
            get => _expiryDate;
            set => SetProperty(ref _expiryDate, value);
        }

        public string CVVCode { get; set; }
        public string CardName { get; set; }
        public string ExpiryYear { get; set; }
        public string ExpiryMonth { get; set; }
        public int CardTypeId { get; set; }

        public Command AddCreditCardCommand { get; }
        public Command ScanCardCommand { get; }

        private readonly ICreditCardsService _cardService;

        string _cardNumberValidation;
        public string CardNumberValidation
        {
            get => _cardNumberValidation;
            set => SetProperty(ref _cardNumberValidation, value);
        }

        string _expiryDateValidation;
        public string ExpiryDateValidation
        {
            get => _expiryDateValidation;
            set => SetProperty(ref _expiryDateValidation, value);
        }
        bool _showCardError;

        public bool showCardError
        {
            get => _showCardError;
            set => SetProperty(ref _showCardError, value);
        }
        bool _showExpiryError;
        public bool showExpiryError
        {
            get => _showExpiryError;
            set => SetProperty(ref _showExpiryError, value);
        }
        bool _activeBtn;
        public bool ActiveButton
        {
            get => _activeBtn;
            set => SetProperty(ref _activeBtn, value);
        }
        public AddCreditCardViewModel(ICreditCardsService cardService)
        {
            _cardService = cardService;
            AddCreditCardCommand = new Command(async () => await AddCreditCard());
            ScanCardCommand = new Command(async () => await ScanCreditCard());
            // With a null source, the callback runs for a "Card Scanned" message from any
            // CreditCardModel sender; the model is itself the sender and carries the scanned
            // fields.
            MessagingCenter.Subscribe<CreditCardModel>(this, "Card Scanned", CardScanCompleted, null);
        }

        /// <summary>
        /// Fills both fields only when the scan has a number. A four-digit year keeps its last two
        /// digits and the month is padded, so month 3 and year 2027 give "03/27". The fields are
        /// not checked here; AddCreditCard validates them on save.
        /// </summary>
        void CardScanCompleted(CreditCardModel cardModel)
        {
            if (!string.IsNullOrEmpty(cardModel.CardNumber))
            {
                CardNumber = cardModel.CardNumber;
                string tempYear = cardModel.ExpireyYear.ToString();
                if (tempYear.Length > 2)
                {
                    tempYear = tempYear.Substring(2, 2);
                }
                ExpiryDate = $"{cardModel ?.ExpireyMonth:00}/{tempYear}";
            }
        }

        /// <summary>
        /// Only starts the platform capture; the result arrives through the "Card Scanned"
        /// subscription made in the constructor.
        /// </summary>
        private async Task ScanCreditCard()
        {
            if (IsBusy)
            {
                return;
            }

            DependencyService.Get<ICardService>().StartCapture();
        }

        private async Task AddCreditCard()
        {
            //Cardnumber validation
            ValidateCardNumber(CardNumber ?? "");
            //Expirydate validation
            ValidateExpiryDate(ExpiryDate ?? "");

            // ActiveButton is left true only when both checks passed; when both fields fail, only
            // the card number's message is shown.
            if (!_activeBtn)
            {
                if (_showCardError)
                {
                    DependencyService.Get<IMessage>().ShortAlert(CardNumberValidation);
                }
                else if (_showExpiryError)
                {
                    DependencyService.Get<IMessage>().ShortAlert(ExpiryDateValidation);
                }
                return;
            }
            // The busy check comes after validation, so error toasts still appear while a save is
            // running.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            //Get expirydate
            string date = ExpiryDate.Replace("/", string.Empty);
            string month = date.Substring(0, 2);
            // Read as validated, without the slash, with a 21st-century year, e.g. "07/27" or
            // "0727" gives month 7, year 2027.
            string year = "20" + date.Substring(2, 2);

            int monthInt = int.Parse(month);
            int yearInt = int.Parse(year);

            // Writes the digits-only form back to the bound property, so the saved number and its
            // last four digits carry no spaces or dashes; ValidateCardNumber already required at
            // least 13 digits.
            CardNumber = NormalizeCardNumber(CardNumber);

            try
            {
                await _cardService.Save(new CreditCardModel()
                {
                    LastFourDigits = CardNumber.Substring(CardNumber.Length - 4, 4),
                    CardNumber = CardNumber,
                    ExpireyMonth = monthInt,
                    ExpireyYear = yearInt,
                    CardTypeId = CardTypeId,
                    Active = true
                });

                OnCardSaved.Invoke();
            }
            catch (ApiException e)
            {
                // An API error passes its own message to the view; any other exception gets a
                // fixed text.
                OnCardFailed.Invoke(e.Message);
            }
            catch (Exception)
            {
                OnCardFailed.Invoke("Failed to save credit card!Please try again.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Check card number against lunh algorithm
        /// </summary>
        public static bool IsCardNumberValid(string cardNumber)
        {
            // Sums over a digits-only string. Digits at odd positions counted from the right are
            // added as they are; the others are doubled and their decimal digits added. Example
            // "59": 9, then 5 doubled is 10 giving 1, sum 10, so valid; "58" sums to 9 and is
            // rejected. An empty string sums to 0 and passes, which is why ValidateCardNumber
            // tests for empty first.
            int sum = 0;
            for (int i = cardNumber.Length - 1; i >= 0; i -= 2)
                sum += cardNumber[i] - '0';
            for (int i = cardNumber.Length - 2; i >= 0; i -= 2)
                for (int n = (cardNumber[i] - '0') * 2; n > 0; n /= 10)
                    sum += n % 10;
            return sum % 10 == 0;
        }

        /// <summary>
        /// Keeps only characters for which char.IsDigit is true and treats null as empty, e.g.
        /// "4111 1111-1111 1111" becomes "4111111111111111".
        /// </summary>
        public static string NormalizeCardNumber(string cardNumber)
        {
            if (cardNumber == null)
            {
                cardNumber = string.Empty;
            }
            StringBuilder normalzedCardNumber = new StringBuilder();

            foreach (var ch in cardNumber)
            {
                if (char.IsDigit(ch))
                {
                    normalzedCardNumber.Append(ch);
                }
            }
            return normalzedCardNumber.ToString();
        }

        public void ValidateCardNumber(string card)
        {
            ActiveButton = false;

            //Remove spaces from card number
            card = NormalizeCardNumber(card);

            //check if any card data has been entered
            if (string.IsNullOrEmpty(card))
            {
                CardNumberValidation = "Card number is not valid!";
                showCardError = true;
                return;
            }

            // The card type is taken from the digits before the length and checksum tests, so
            // CardTypeId is updated even for a number that is then rejected.
            CardTypeId = (int)new CardTypeHelper().GetCardType(card);

            //card must have 13, 16 or 19 digits
            if (!IsCardNumberValid(card) || (card.Length != 16 && card.Length != 13 && card.Length != 19))
            {
                CardNumberValidation = "Card number is not valid!";
                showCardError = true;
                return;
            }

            CardNumberValidation = " ";
            showCardError = false;
            if (!string.IsNullOrEmpty(ExpiryDate) && !showExpiryError)
            {
                ActiveButton = true;
            }
        }

        public void ValidateExpiryDate(string date)
        {
            ActiveButton = false;

            //remove slash from expiry date
            date = date.Replace("/", string.Empty);

            if (string.IsNullOrEmpty(date))
            {
                ExpiryDateValidation = "Expiry date is not valid!";
                showExpiryError = true;
                return;
            }

            //expiry date can only be 4 digits
            if (date.Length != 4 || !date.All(char.IsDigit))
            {
                ExpiryDateValidation = "Expiry date is not valid!";
                showExpiryError = true;
                return;
            }

            string month = date.Substring(0, 2);
            // The length and digit check above keeps this parse from throwing; month text such as
            // "00" or "13" then fails the range check.
            int monthInt = int.Parse(month);

            //month must be between 1 and 12
            if (monthInt < 1 || monthInt > 12)
            {
                ExpiryDateValidation = "Month is not valid!";
                showExpiryError = true;
                return;
            }

            string year = "20" + date.Substring(2, 2);

            // Finds the card's last valid day by going to the first of the following month and
            // back one day, e.g. "02/24" gives 29 February 2024, so a card stays accepted through
            // the whole of its expiry month.
            DateTime lastDayOfExpirationMonth = new DateTime(int.Parse(year), monthInt, 1);
            lastDayOfExpirationMonth = lastDayOfExpirationMonth.AddMonths(1);
            DateTime cardExpiration = lastDayOfExpirationMonth.AddDays(-1);


            //exirydate cannot be in the past
            if (cardExpiration < DateTime.Now.Date)
            {
                ExpiryDateValidation = "Expiry date must be in the future";
                showExpiryError = true;
                return;
            }

            ExpiryDateValidation = " ";
            showExpiryError = false;
            // In AddCreditCard this method runs after ValidateCardNumber, so this test of
            // showCardError decides the final ActiveButton value.
            if (!string.IsNullOrEmpty(CardNumber) && !showCardError)
            {
                ActiveButton = true;
            }

        }
    }
}
