/*
 * Text and ErrorMessage are bindable, so XAML bindings can reach them, while Placeholder, Keyboard
 * and IsPassword pass straight through to the inner entry and take plain values only. Each edit in
 * the entry is forwarded as its new text to the OnTextChanged callback, if one is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    /// <summary>
    /// A rounded text box with its error message underneath. OnTextChanged gets each new text.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoundInput : ContentView
    {
        /// <summary>
        /// Bindings on Text are two-way unless they set their own mode; both properties default to
        /// an empty string.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(RoundInput), "", BindingMode.TwoWay);
        public static BindableProperty ErrorMessageProperty = BindableProperty.Create("ErrorMessage", typeof(string), typeof(RoundInput), "");

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string ErrorMessage { get { return (string)GetValue(ErrorMessageProperty); } set { SetValue(ErrorMessageProperty, value); } }
        public string Placeholder { get { return _entry.Placeholder; } set { _entry.Placeholder = value; } }
        public Keyboard Keyboard { get { return _entry.Keyboard; } set { _entry.Keyboard = value; } }
        public bool IsPassword { get { return _entry.IsPassword; } set { _entry.IsPassword = value; } }

        public Action<string> OnTextChanged { get; set; }

        public RoundInput()
        {
            InitializeComponent();
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            OnTextChanged?.Invoke(e.NewTextValue);
        }
    }
}
