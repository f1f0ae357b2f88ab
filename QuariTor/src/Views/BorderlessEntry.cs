/*
 * Subclass of Entry that adds no members and keeps Entry behaviour.
 */
using Xamarin.Forms;

namespace QuariTor.Views
{
    public class BorderlessEntry : Entry
    {
    }
}
