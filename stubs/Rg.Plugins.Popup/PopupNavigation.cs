// Stand-in for Rg.Plugins.Popup (no registry serves it): popup pages shown above the current page,
// kept on one stack that the phone stand-in draws and taps.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        static readonly List<PopupPage> _stack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public static IReadOnlyList<PopupPage> PopupStack => _stack;

        /// <summary>
        /// The animate argument is ignored and the page shows at once; the plugin animates it in
        /// when animate is true.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            _stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (_stack.Contains(page))
                Remove(page);
            return Task.CompletedTask;
        }

        public static Task PopAllAsync(bool animate = true)
        {
            foreach (var page in _stack.ToList())
                Remove(page);
            return Task.CompletedTask;
        }

        static void Remove(PopupPage page)
        {
            _stack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
