/*
 * A reusable Xamarin.Forms view that exposes a pay-rate title, a pay-rate value and a validity
 * flag as bindable properties, so a page can bind them to a view model. Each is registered once as
 * a static BindableProperty and wrapped by a CLR property that only calls GetValue and SetValue;
 * the layout comes from the compiled XAML loaded in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayRateView : ContentView
    {
        /// <summary>
        /// TwoWay is the default mode, so a binding that names no mode also writes edits back to
        /// the source; the value starts as null.
        /// </summary>
        public static readonly BindableProperty PayRateTitleProperty =
        BindableProperty.Create(propertyName: "PayRateTitle",
            returnType: typeof(string),
            declaringType: typeof(PayRateView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay);

        public string PayRateTitle
        {
            get
            {
                return (string)GetValue(PayRateTitleProperty);
            }
            // Bindings set the value through SetValue and skip this setter, so logic added here
            // would not run for bound changes.
            set
            {
                SetValue(PayRateTitleProperty, value);
            }
        }

        public static readonly BindableProperty PayRateValueProperty =
        BindableProperty.Create(propertyName: "PayRateValue",
            returnType: typeof(string),
            declaringType: typeof(PayRateView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay);

        public string PayRateValue
        {
            get
            {
                return (string)GetValue(PayRateValueProperty);
            }
            set
            {
                SetValue(PayRateValueProperty, value);
            }
        }

        /// <summary>
        /// Starts false until a binding or caller sets it.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
        BindableProperty.Create(propertyName: "IsValid",
            returnType: typeof(bool),
            declaringType: typeof(PayRateView),
            defaultValue: default(bool),
            defaultBindingMode: BindingMode.TwoWay);

        public bool IsValid
        {
            get
            {
                return (bool)GetValue(IsValidProperty);
            }
            set
            {
                SetValue(IsValidProperty, value);
            }
        }

        /// <summary>
        /// InitializeComponent must run first so the XAML-defined children exist before anything
        /// touches them.
        /// </summary>
        public PayRateView()
        {
            InitializeComponent();
        }
    }
}
