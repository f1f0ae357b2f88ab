/*
 * Credit card entry page, set up either standalone or as the last registration step depending on
 * fromRegister. The constructor subscribes to view-model events: a failed save shows an error
 * alert, and a successful save shows a success alert whose Continue button then invokes the page's
 * OnCardSaved callback. The text handlers add separators as the user types and pass the raw text
 * to the view model for validation.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuariTor.Helpers;
using QuariTor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace QuariTor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddCreditCard : ContentPage
	{
	    private readonly AddCreditCardViewModel _viewModel;
		private AlertViewPopup AlertViewPopup;
	    private bool _fromRegister;
        public AddCreditCard(AddCreditCardViewModel viewModel, bool fromRegister = false)
		{
            InitializeComponent();
		    _fromRegister = fromRegister;
            AlertViewPopup = new AlertViewPopup();
			BindingContext = _viewModel = viewModel;
			if (!fromRegister)
			{
                NavigationPage.SetBackButtonTitle(this, "");
                Title = "Add Credit Card";
            }
		    else
		    {
                NavigationPage.SetHasBackButton(this, false);
                Title = "Add Credit Card - Step 3 of 3";
            }

			if (Device.RuntimePlatform == Device.iOS)
		    {
		        // On iOS, null validation messages are replaced with a single space, so bindings
		        // start with a non-null string.
		        if (viewModel.CardNumberValidation == null) viewModel.CardNumberValidation = " ";
		        if (viewModel.ExpiryDateValidation == null) viewModel.ExpiryDateValidation = " ";
            }

		    viewModel.OnCardSaved += OnCardSavedEvent;
		    viewModel.OnCardFailed += OnCardFailed;
		    viewModel.OnCardTypeChanged += cardType => { };
		}

	    private async void OnCardFailed(string error)
	    {
	        AlertViewPopup.ShowAlert("Error!", error);
	        AlertViewPopup.SetNeutralButton("Continue", null);
	        LoadPopup(AlertViewPopup);
	    }

		private async void OnCardSavedEvent()
	    {
		    AlertViewPopup.ShowAlert("Success!", _fromRegister ? "Registration is complete. You can now start parking!" : "Credit card has been Added.");
            // OnCardSaved runs only when the user taps Continue, and nothing happens if no
            // callback is set.
            AlertViewPopup.SetNeutralButton("Continue", () =>
		    {
		        OnCardSaved?.Invoke();
            });
            LoadPopup(AlertViewPopup);
        }

	    public Action OnCardSaved { get; set; }

	    /// <summary>
	    /// Gives the highlight colour when both card types match, and transparent otherwise.
	    /// </summary>
	    public Color GetCardTypeColor(CardTypeValidation cardType, CardTypeValidation cardTypeToCheckAgainst)
	    {
	        return cardType == cardTypeToCheckAgainst ? Color.FromRgb(232, 204, 15) : Color.Transparent;
	    }

	    private void _expirydate_OnTextChanged(object sender, TextChangedEventArgs e)
	    {
	        // A slash is added only when the text grows to two characters, so "1" to "12" becomes
	        // "12/", while deleting back to "12" adds none.
	        if (e.OldTextValue != null && e.NewTextValue.Length > e.OldTextValue.Length && e.NewTextValue.Length == 2)
	        {
	            _expiryDate.Text += "/";
	        }
	        _viewModel.ValidateExpiryDate(e.NewTextValue);
            //Set maximum length for the display date - including slash
	        if (e.NewTextValue.Length > 5)
	        {
	            _expiryDate.Text = e.OldTextValue;
	        }
	    }

	    private void _card_OnTextChanged(object sender, TextChangedEventArgs e)
	    {
	        
	        // A space is added when growing text reaches length 4, 9, 14 and so on, so "1234"
	        // becomes "1234 ".
	        if (e.OldTextValue != null && e.NewTextValue.Length > e.OldTextValue.Length && (e.NewTextValue.Length + 1) % 5 == 0)
	        {
	            _creditCardNumber.Text += " ";
	        }
	        _viewModel.ValidateCardNumber(e.NewTextValue);
        }

        public async void LoadPopup(PopupPage popupPage)
        {
            // Any open popups are cleared without animation before the alert is pushed.
            if (PopupNavigation.PopupStack.Any())
            {
                PopupNavigation.PopAllAsync(false);
            }
            await PopupNavigation.Instance.PushAsync(popupPage);
        }
    }
}
