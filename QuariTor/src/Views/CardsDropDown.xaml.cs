/*
 * A payment-option picker that reloads cards through the view model on each appearance, passes a
 * tapped card to the caller's callback, and pushes an add-card page whose save pops it and reloads
 * the list.
 */
using System;
using System.Reactive.Linq;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuariTor.Services;
using BelsaDex.CreditCard;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardsDropDown
    {
        readonly CreditCardsViewModel _viewModel;

        public CardsDropDown(CreditCardsViewModel viewModel)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();
            Title = "Payment options";
            // The view model is kept as well as bound, so its LoadCommand can be run later.
            BindingContext = _viewModel = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading on each appearance shows cards added while this page was hidden.
            _viewModel.LoadCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ISyncService>(this, "synced");
        }

        public Action<CreditCardModel> OnCreditCardSelected { get; internal set; }

        void OnCreditCardTapped(object sender, ItemTappedEventArgs e)
        {
            // The callback may be unset. Clearing SelectedItem afterwards lets the same card be
            // tapped again.
            OnCreditCardSelected?.Invoke((CreditCardModel) e.Item);
            ((ListView) sender).SelectedItem = null;
        }

        async void AddNewCreditCard(object sender, EventArgs e)
        {
            // Both casts throw unless the main page is a MasterDetailPage whose Detail is a
            // NavigationPage.
            var rootPage = (MasterDetailPage) Application.Current.MainPage;
            var navigationPage = (NavigationPage) rootPage.Detail;
            rootPage.IsPresented = false;

            // The page is pushed only when AddCreditCard is not already on top of the detail
            // stack.
            if (!(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 1] is AddCreditCard))
            {
                var addCreditCard = new AddCreditCard(new AddCreditCardViewModel(App.CreditCardsService), false);
                addCreditCard.OnCardSaved += async () =>
                {
                    // After a save, the add page is popped and the list reloads to include the new
                    // card.
                    await Navigation.PopAsync();
                    _viewModel.LoadCommand.Execute(null);
                };
                await Navigation.PushAsync(addCreditCard);
            }
        }
    }
}
