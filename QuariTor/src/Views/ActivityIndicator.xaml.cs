/*
 * Code-behind for a XAML content view, with its markup compiled at build time.
 */
using Xamarin.Forms.Xaml;
namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityIndicator : Xamarin.Forms.ContentView
    {
        public ActivityIndicator()
        {
            // Builds the child controls declared in the XAML.
            InitializeComponent();
        }
    }
}
