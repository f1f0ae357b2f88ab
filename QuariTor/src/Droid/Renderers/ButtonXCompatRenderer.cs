/*
 * Registers an AppCompat button renderer for the ButtonX view. It lets the Android view run its
 * own drawing and makes the native button's background transparent once the base renderer has set
 * up the control.
 */
using Android.Content;
using Android.Graphics;
using QuariTor.Droid;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Hsp = Android.Graphics.Drawables.Shapes.RoundRectShape;
using ShapeP = Android.Graphics.Drawables.Shapes.PathShape;


[assembly: Xamarin.Forms.ExportRenderer(typeof(QuariTor.Views.ButtonX), typeof(QuariTor.Droid.Renderers.ButtonXCompatRenderer))]
namespace QuariTor.Droid.Renderers
{
    public sealed class ButtonXCompatRenderer : Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        public ButtonXCompatRenderer(Context context) : base(context)
        {
            // Clearing the will-not-draw flag tells Android that this view does its own drawing,
            // so its draw methods are called.
            SetWillNotDraw(false);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // Runs after base.OnElementChanged so that Control is set. When Control is null the
            // call is skipped.
            Control?.SetBackgroundColor(Color.Transparent);
        }
     }
 
}
