using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    /// <summary>
    /// Asks for the card's security code and sends it as a MyMessage on "CVVPopUpData".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CVVPopupPage : PopupPage
    {
        public CVVPopupPage()
        {
            InitializeComponent();
        }

        private async void OnPayClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
            MessagingCenter.Send(new MyMessage { CVV = _cvv.Text ?? "" }, "CVVPopUpData");
            _cvv.Text = "";
        }
    }
}
