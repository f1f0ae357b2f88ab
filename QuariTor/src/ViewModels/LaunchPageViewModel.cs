/*
 * Decides the first screen. If the user service returns without throwing, OnOpenHome runs; any
 * exception leads to OnOpenLogin. Both callbacks must be set before LaunchCommand executes.
 */
using System;
using System.Threading.Tasks;
using QuariTor.Services;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class LaunchPageViewModel : BaseViewModel
    {
        private readonly IUserService _userService;
        public Action OnOpenLogin;
        public Action OnOpenHome;

        public Command LaunchCommand { get; }
        
        public LaunchPageViewModel(IUserService userService)
        {
            _userService = userService;
            LaunchCommand = new Command(async () => await Launch());
        }

        private async Task Launch()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                // The returned user is discarded; only whether the call throws matters. An
                // exception thrown by OnOpenHome is caught as well and also opens login.
                await _userService.GetUser();
                OnOpenHome();
            }
            catch (Exception e)
            {
                OnOpenLogin();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
