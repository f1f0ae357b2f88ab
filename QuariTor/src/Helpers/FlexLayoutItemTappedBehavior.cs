using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace QuariTor.Helpers
{
    /// <summary>
    /// Runs Command with an item's binding context when an item of a bindable FlexLayout is tapped.
    /// The behaviour takes its binding context from the layout, so Command can be bound.
    /// </summary>
    public class FlexLayoutItemTappedBehavior : Behavior<FlexLayout>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FlexLayoutItemTappedBehavior));

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }

        protected override void OnAttachedTo(FlexLayout bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnLayoutBindingContextChanged;
            bindable.ChildAdded += OnItemAdded;
        }

        private void OnLayoutBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((FlexLayout)sender).BindingContext;
        }

        private void OnItemAdded(object sender, ElementEventArgs e)
        {
            var item = (View)e.Element;
            item.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Command?.Execute(item.BindingContext)) });
        }
    }
}
