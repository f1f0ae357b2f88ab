/*
 * Defines a Xamarin.Forms text entry that aligns itself to the end of its layout slot.
 */
using Xamarin.Forms;

namespace QuariTor.Views
{
    public class CustomBorderEntry : Entry
    {
        public CustomBorderEntry()
        {
            VerticalOptions = LayoutOptions.End;
        }


    }
}
