/*
 * Supplies the About page title and a command that, when executed, opens a fixed external web page
 * through the Xamarin.Forms Device helper.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using QuariTor.Helpers;

namespace QuariTor.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";

            OpenWebCommand = new Command(() =>
            {
                Device.OpenUri(new Uri("https://xamarin.com/platform"));
            });
        }
        
        public ICommand OpenWebCommand { get; }
    }
}
