/*
 * Shows permit history from a view model: when the page appears with an empty list it runs the
 * load command, and when the view model raises its load-failure event, an error alert shows the
 * message and offers a Retry that reruns the same command on the main thread. Tapped rows are
 * deselected at once.
 */
using System;
using QuariTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermitsHistoryPage : ContentPage
    {
        private readonly PermitsHistoryViewModel _viewModel;

        public PermitsHistoryPage(PermitsHistoryViewModel viewModel)
        {
            NavigationPage.SetBackButtonTitle(this, "");
            InitializeComponent();
            Title = "History";
            BindingContext = _viewModel = viewModel;

            viewModel.OnLoadPermitHistoryFailed += (error) =>
            {
                AlertView.Title = "Error!";
                AlertView.Description = error;
                AlertView.SetPositiveButton("Retry", () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _viewModel.LoadCommand.Execute(null);
                    });
                });
                AlertView.SetNegativeButton("Cancel", null);
                AlertView.Show(AlertView.Type.Error);
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading only when the list is empty means returning to this page does not re-fetch
            // history that is already shown.
            if(_viewModel.Permits.Count == 0)
            {
                _viewModel.LoadCommand.Execute(null);
            }
        }


        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null; //to deselect the item after item tap event
        }
    }
}
