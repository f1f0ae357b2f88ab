/*
 * Registers this renderer for every Xamarin.Forms Entry. The Entry's native control gets a
 * transparent background and 20 pixels of left and right padding, with none on top or bottom.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using QuariTor.Droid.Renderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(BorderlessEntryRenderer))]


namespace QuariTor.Droid.Renderers
{
    internal class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            // The base call runs first so Control exists before it is styled. The null-conditional
            // calls skip styling whenever no native control is present.
            base.OnElementChanged(e);

            Control?.SetBackgroundColor(Color.Transparent);
            Control?.SetPadding(20, 0, 20, 0);
        }


    }
}
