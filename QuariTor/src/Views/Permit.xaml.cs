/*
 * Defines a reusable Xamarin.Forms view for one permit. A parent page sets its display model, two
 * display flags and two commands as bindable properties, usually through bindings. The constructor
 * builds the XAML-compiled layout. The change callbacks registered here are empty, so setting a
 * property only stores its value in this class.
 */
using Rg.Plugins.Popup.Services;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelsaDex;
using BelsaDex.Tariff;

namespace QuariTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Permit : ContentView
    {
        /// <summary>
        /// The binding is one-way and the default is null. Each change to the Model value is routed
        /// to OnPermitChanged.
        /// </summary>
        public static BindableProperty ModelProperty = BindableProperty.Create(
         propertyName: "Model",
         returnType: typeof(PermitDisplayModel),
         declaringType: typeof(Permit),
         defaultValue: null,
         defaultBindingMode: BindingMode.OneWay,
         propertyChanged: OnPermitChanged);

        /// <summary>
        /// Defaults to true, so a view with nothing bound here reports itself as extendable.
        /// </summary>
        public static BindableProperty ExtendableProperty = BindableProperty.Create(
         propertyName: "Extendable",
         returnType: typeof(bool),
         declaringType: typeof(Permit),
         defaultValue: true,
         defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Defaults to false, so the expiry is treated as hidden unless a caller turns it on.
        /// </summary>
        public static BindableProperty ShowExpiresProperty = BindableProperty.Create(
         propertyName: "ShowExpires",
         returnType: typeof(bool),
         declaringType: typeof(Permit),
         defaultValue: false,
         defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Typed as Command&lt;PermitDisplayModel&gt;, so the command is expected to take the
        /// permit's display model as its parameter.
        /// </summary>
        public static BindableProperty ExtendCommandProperty = BindableProperty.Create(
         propertyName: "ExtendCommand",
         returnType: typeof(Command<PermitDisplayModel>),
         declaringType: typeof(Permit),
         defaultValue: null,
         defaultBindingMode: BindingMode.OneWay,
         propertyChanged: (bindable, value, newValue) =>
         {
         });

        public static BindableProperty OpenLocationCommandProperty = BindableProperty.Create(
         propertyName: "OpenLocationCommand",
         returnType: typeof(Command<PermitDisplayModel>),
         declaringType: typeof(Permit),
         defaultValue: null,
         defaultBindingMode: BindingMode.OneWay,
         propertyChanged: (bindable, value, newValue) =>
         {
         });

        public PermitDisplayModel _displayModel;
        public Permit()
        {
            // Loads the compiled XAML. It must run before any element named in the layout is
            // touched.
            InitializeComponent();
        }
        public PermitDisplayModel Model
        {
            get
            {
                // The stored object is cast back to the model type. This yields null while nothing
                // has been set.
                return (PermitDisplayModel)GetValue(ModelProperty);
            }
            set
            {
                SetValue(ModelProperty, value);
            }
        }

        public bool ShowExpires
        {
            get
            {
                // The value is unboxed from the stored object. It is never null, because the
                // registered default is false.
                return (bool)GetValue(ShowExpiresProperty);
            }
            set
            {
                SetValue(ShowExpiresProperty, value);
            }
        }

        public bool Extendable
        {
            get
            {
                return (bool)GetValue(ExtendableProperty);
            }
            set
            {
                SetValue(ExtendableProperty, value);
            }
        }

        public Command<PermitDisplayModel> ExtendCommand
        {
            get { return (Command<PermitDisplayModel>)GetValue(ExtendCommandProperty); }
            set { SetValue(ExtendCommandProperty, value); }
        }
        public Command<PermitDisplayModel> OpenLocationCommand
        {
            get { return (Command<PermitDisplayModel>)GetValue(OpenLocationCommandProperty); }
            set { SetValue(OpenLocationCommandProperty, value); }
        }


        /// <summary>
        /// The framework calls this after Model changes. Its body is empty, so a new model triggers
        /// nothing further here.
        /// </summary>
        private static void OnPermitChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
    }
}
