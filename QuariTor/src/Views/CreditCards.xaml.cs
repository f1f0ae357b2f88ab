/*
 * Shows the user's saved credit cards on a page bound to a CreditCardsViewModel, reloading the
 * list through LoadCommand when the page is built, each time it appears, and after a delete
 * succeeds. A delete first asks for confirmation in a popup, then runs DeleteCardCommand, and the
 * view model reports the result through its OnDeleted or OnDeleteError events, which become
 * success or error popups. Adding a card pushes either a native AddCreditCard form or an Advam
 * iframe page; the iframe page is pushed only after a session is requested from the injected
 * service. Every popup goes through LoadPopup.
 */
namespace QuariTor.Views
{
    using System;
    using QuariTor.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using QuariTor.Services;
    using System.Linq;
    using BelsaDex.CreditCard;
    using BelsaDex.Advam;
    using Rg.Plugins.Popup.Services;
    using Rg.Plugins.Popup.Pages;
    using System.Runtime.CompilerServices;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditCards : ContentPage
    {
        private readonly CreditCardsViewModel _viewModel;

        /// <summary>
        /// One popup instance is reused for every delete confirmation, and each tap sets its text
        /// and buttons again before showing it.
        /// </summary>
        private AlertViewPopup AlertViewPopup;

        private readonly IAdvamIFrameService _advamIFrameService;

        public CreditCards(CreditCardsViewModel viewModel, IAdvamIFrameService advamIFrameService)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            this.InitializeComponent();

            this.AlertViewPopup = new AlertViewPopup();

            Title = "Payment options";
            // _viewModel must be assigned here, before the event subscriptions and LoadCommand
            // below use it.
            BindingContext = _viewModel = viewModel;

            _viewModel.OnDeleteError += OnDeleteError;
            _viewModel.OnDeleted += OnDeleted;

            _viewModel.LoadCommand.Execute(null);

            _advamIFrameService = advamIFrameService;
        }

        /// <summary>
        /// Shows a new popup rather than the shared confirmation one, then reloads the list so the
        /// deleted card no longer appears.
        /// </summary>
        private async void OnDeleted(CreditCardModel creditCardModel)
        {
            AlertViewPopup popupPage = new AlertViewPopup();
            popupPage.ShowAlert("Success!", "The credit card will no longer be associated with your account.");
            popupPage.SetNeutralButton("Continue", null);
            LoadPopup(popupPage);

            _viewModel.LoadCommand.Execute(null);
        }

        /// <summary>
        /// The view model's error text is shown as is, and the list is not reloaded.
        /// </summary>
        private async void OnDeleteError(CreditCardModel creditCardModel, string error)
        {
            AlertViewPopup popupPage = new AlertViewPopup();
            popupPage.ShowAlert("Error!", error);
            popupPage.SetNeutralButton("Try again", null);
            LoadPopup(popupPage);
        }

        /// <summary>
        /// These subscriptions are paired with the Unsubscribe calls in OnDisappearing, which use
        /// the same subscriber and message names, so a repeated appearance does not add a second
        /// handler.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.LoadCommand.Execute(null);
            // Subscribe to messages
            MessagingCenter.Subscribe<ISyncService>(this, "synced", sender =>
            {
            });
            MessagingCenter.Subscribe<ICreditCardsService>(this, "CardsUpdated", sender =>
            {
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ISyncService>(this, "synced");
            // Unsubscribe to messages
            MessagingCenter.Unsubscribe<ICreditCardsService>(this, "CardsUpdated");
        }

        /// <summary>
        /// Set by whoever creates this page; when it is null, tapping a card only clears the
        /// selection.
        /// </summary>
        public Action<CreditCardModel> OnCreditCardSelected { get; internal set; }

        private void OnCreditCardTapped(object sender, ItemTappedEventArgs e)
        {
            // e.Item is cast directly, so every list item must be a CreditCardModel or this
            // throws.
            OnCreditCardSelected?.Invoke((CreditCardModel)e.Item);

            // Manually deselect item.
            ((ListView)sender).SelectedItem = null;
        }

        private async void AddNewCreditCard(object sender, EventArgs e)
        {
            var rootPage = (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage;
            var navigationPage = (NavigationPage)rootPage.Detail;
            // Closes the menu pane before navigating.
            rootPage.IsPresented = false;

            // Pushes only when the page on top of the detail navigation stack is not
            // AddCreditCard. The casts above throw if the main page is not a MasterDetailPage
            // wrapping a NavigationPage.
            if (!(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 1] is AddCreditCard))
            {
                var addCreditCard = new AddCreditCard(new AddCreditCardViewModel(App.CreditCardsService), false);
                // When the form reports a saved card, it is popped so the user returns to this
                // list.
                addCreditCard.OnCardSaved += async () =>
                {
                    await Navigation.PopAsync();
                };
                await Navigation.PushAsync(addCreditCard);
            }

        }

        private async void AddNewCreditCardIFrame(object sender, EventArgs e)
        {
            var rootPage = (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage;
            var navigationPage = (NavigationPage)rootPage.Detail;
            rootPage.IsPresented = false;

            // This is the same top-of-stack check as AddNewCreditCard, here against
            // AdvamAddCardPage, so no session is requested while that page is already showing.
            if (!(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 1] is AdvamAddCardPage))
            {

                // Requests a card-insert session with a zero amount. The reference ends with the
                // current local time, so each request gets a different reference.
                AdvamWebBankSessionInitResponse initResponse = await _advamIFrameService.GetIFrameSessionIDInsertCard(new AdvamWebBankSessionInitParams
                {
                    Amount = 0M,
                    ReturnuRL = "http://mockendpoint-insertcard.example/api/AdvamWrapper/IFrameInsertCardReturn,DisplayCCLogo=true,Uid=123",
                    Reference = $"Sample Mobile Client - Insert Card - {DateTime.Now}"
                });

                var advamAddCardPage = new AdvamAddCardPage(new AdvamAddCardIFrameViewModel(Navigation, initResponse, _advamIFrameService), false);

                await Navigation.PushAsync(advamAddCardPage);
            }

        }

        private async void DeleteCard_OnTapped(object sender, System.EventArgs e)
        {
            // The button's CommandParameter holds its row's card. A sender that is not a Button,
            // or a parameter that is not a CreditCardModel, gives null, and the dereference below
            // throws.
            var button = sender as Xamarin.Forms.Button;

            var card = button.CommandParameter as CreditCardModel;

            AlertViewPopup.ShowAlert("Confirm delete?", "Are you sure you want to delete credit card ending " + card.LastFourDigits+"?");
            // The delete runs only when the user confirms, and its result arrives later through
            // OnDeleted or OnDeleteError.
            AlertViewPopup.SetPositiveButton("Delete", () => {
                _viewModel.DeleteCardCommand.Execute(card);
            });
            AlertViewPopup.SetNegativeButton("Cancel", null);
            LoadPopup(AlertViewPopup);
        }

        /// <summary>
        /// Any popups already on the stack are popped without animation before the new one is
        /// pushed.
        /// </summary>
        public async void LoadPopup(PopupPage popupPage)
        {
            if (PopupNavigation.PopupStack.Any())
            {
                PopupNavigation.PopAllAsync(false);
            }
            await PopupNavigation.Instance.PushAsync(popupPage);
        }
    }
}
