/*
 * Extends the Forms Button with start and end colors, kept as plain, non-bindable properties.
 */
using Xamarin.Forms;

namespace QuariTor.Views
{
    public class ButtonX : Button
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
    }
}
