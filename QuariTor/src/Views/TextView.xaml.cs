using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TextView : global::Xamarin.Forms.ContentView {

        public bool IsReadonly { get { return (bool)GetValue(IsReadonlyProperty); } set { SetValue(IsReadonlyProperty, value); } }
        public string Label { get { return GetValue(LabelProperty)?.ToString(); } set { SetValue(LabelProperty, value); } }
        public string Image { get { return GetValue(ImageProperty)?.ToString(); } set { SetValue(ImageProperty, value); } }
        public System.Action OnDropdownTapped { get; set; }
        public bool IsDropdown { get { return (bool)GetValue(IsDropdownProperty); } set { SetValue(IsDropdownProperty, value); } }
        public string Text { get { return GetValue(TextProperty)?.ToString(); } set { SetValue(TextProperty, value); } }
        public string ErrorMessage { get { return GetValue(ErrorMessageProperty)?.ToString(); } set { SetValue(ErrorMessageProperty, value); } }

        public TextView()
        {
            InitializeComponent();

            // The Label default of "" never raises OnLabelChanged, so the label has to start
            // hidden here until a non-empty Label is set.
            LabelView.IsVisible = false;
        }

        /// <summary>
        /// Defaults to true. propertyChanged does not fire while a property keeps its default, so
        /// _rightImage only changes once a value is set.
        /// </summary>
        public static global::Xamarin.Forms.BindableProperty IsReadonlyProperty = Xamarin.Forms.BindableProperty.Create(propertyName: "IsReadonly", returnType: typeof(bool), declaringType: typeof(TextView), defaultValue: true, defaultBindingMode: Xamarin.Forms.BindingMode.TwoWay, validateValue: null, propertyChanged: IsReadonlyPropertyChanged);

        public static global::Xamarin.Forms.BindableProperty ImageProperty = Xamarin.Forms.BindableProperty.Create(propertyName: "Image", returnType: typeof(string), declaringType: typeof(string), defaultValue: "", defaultBindingMode: Xamarin.Forms.BindingMode.TwoWay);

        public static global::Xamarin.Forms.BindableProperty IsDropdownProperty = Xamarin.Forms.BindableProperty.Create(propertyName: "IsDropdown", returnType: typeof(bool), declaringType: typeof(bool), defaultValue: true, defaultBindingMode: Xamarin.Forms.BindingMode.TwoWay, propertyChanged: IsDropdownPropertyChanged);

        public static global::Xamarin.Forms.BindableProperty LabelProperty = Xamarin.Forms.BindableProperty.Create(propertyName: "Label", returnType: typeof(string), declaringType: typeof(string), defaultValue: "", defaultBindingMode: Xamarin.Forms.BindingMode.TwoWay, propertyChanged: OnLabelChanged);

        public static global::Xamarin.Forms.BindableProperty TextProperty = Xamarin.Forms.BindableProperty.Create(propertyName: "Text", returnType: typeof(string), declaringType: typeof(TextView), defaultValue: "", defaultBindingMode: Xamarin.Forms.BindingMode.TwoWay);

        public static global::Xamarin.Forms.BindableProperty ErrorMessageProperty = Xamarin.Forms.BindableProperty.Create(propertyName: "ErrorMessage", returnType: typeof(string), declaringType: typeof(string), defaultValue: "", defaultBindingMode: Xamarin.Forms.BindingMode.TwoWay);
        private static void IsDropdownPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (TextView)bindable;
            var visibility = (bool)newValue;
            // An empty source clears the arrow when the view is not a dropdown.
            view._rightImage.Source = visibility ? "ic_arrow_drop_down_black_24dp.png" : "";
            view._rightImage.IsVisible = visibility;
        }
        private static void OnLabelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (TextView)bindable;
            view.LabelView.IsVisible = !string.IsNullOrEmpty((string)newValue);
        }
        /// <summary>
        /// This also sets _rightImage.IsVisible, so IsDropdown and IsReadonly overwrite each other:
        /// whichever was set last decides whether the arrow shows.
        /// </summary>
        private static void IsReadonlyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (TextView)bindable;
            var visibility = (bool)newValue;
            view._rightImage.IsVisible = visibility;
        }
        private void OnDropdownClicked(object sender, System.EventArgs e)
        {
            // A tap only reaches OnDropdownTapped when both flags are true; both default to true.
            if(IsDropdown && IsReadonly)
            {
                OnDropdownTapped?.Invoke();
            }
        }
    }
}
