/*
 * A dropdown-style view whose bindable properties drive its display. Setting Text fills the value
 * label, showing "Select" when empty, and recolours the label. Setting ErrorMessage switches the
 * frame border between white and red. Tapping the frame, only while IsReadonly is true, flashes
 * its background for 250 ms and then invokes the OnDropdownTapped callback.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Area : ContentView
    {
        public static BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(string), typeof(string), "");
        public static BindableProperty IsReadonlyProperty = BindableProperty.Create("IsReadonly", typeof(bool), typeof(Area), true);
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(string), "", propertyChanged: OnTextChanged);
        public static BindableProperty LabelProperty = BindableProperty.Create("Label", typeof(string), typeof(string), "");
        public static BindableProperty ErrorMessageProperty = BindableProperty.Create("ErrorMessage", typeof(string), typeof(string), "", propertyChanged: OnErrorMessageChanged);

        public bool IsReadonly { get { return (bool)GetValue(IsReadonlyProperty); } set { SetValue(IsReadonlyProperty, value); } }
        public string Label { get { return GetValue(LabelProperty)?.ToString(); } set { SetValue(LabelProperty, value); } }
        public string Text { get { return GetValue(TextProperty)?.ToString(); } set { SetValue(TextProperty, value); } }
        public string Image { get { return GetValue(ImageProperty)?.ToString(); } set { SetValue(ImageProperty, value); } }
        public string ErrorMessage { get { return GetValue(ErrorMessageProperty)?.ToString(); } set { SetValue(ErrorMessageProperty, value); } }
        public Action OnDropdownTapped { get; set; }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dropdown = bindable as Area;
            var text = (string)newValue;
            // Null and empty count alike as no value: Text "" shows "Select" with the label in
            // #556B7C, while Text "A" shows "A" with the label in #0023D0.
            var hasValue = !string.IsNullOrEmpty(text);

            dropdown._valueLabel.Text = hasValue ? text : "Select";
            dropdown._label.TextColor = hasValue ? Color.FromHex("#0023D0") : Color.FromHex("#556B7C");
        }
        private static void OnErrorMessageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dropdown = bindable as Area;
            // Any non-empty message turns the border red, and null or empty restores white.
            dropdown._frame.BorderColor = string.IsNullOrEmpty(newValue as string) ? Color.White : Color.Red;
        }

        public Area()
        {
            InitializeComponent();
            // Setting it here keeps the view tappable after the components load.
            IsReadonly = true;
        }

        private async void OnDropdownClicked(object sender, EventArgs e)
        {
            var frame = sender as Frame;
            // A tap does nothing unless IsReadonly is true, so the callback can only run in that
            // state.
            if (IsReadonly)
            {
                frame.BackgroundColor = Color.FromRgb(220, 233, 242);
                // The await yields for 250 ms so the highlight stays visible before the reset, and
                // the callback fires only after that pause.
                await System.Threading.Tasks.Task.Delay(250);
                frame.BackgroundColor = Color.White;
                // With no callback assigned, the tap only flashes the frame.
                OnDropdownTapped?.Invoke();
            }
        }
    }
}
