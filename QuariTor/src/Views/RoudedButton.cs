/*
 * Subclasses the Xamarin.Forms Button without adding any properties or behavior.
 */
using Xamarin.Forms;

namespace QuariTor.Views
{
    public class RoudedButton : Button
    {
        /// <summary>
        /// All setup comes from the base Button constructor.
        /// </summary>
        public RoudedButton()
        {
        }
    }
}
