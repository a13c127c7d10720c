/*
 * Compiled XAML page whose bindings resolve against a new ConfigureGPSViewModel.
 */
using ZenlaNor.ViewModels.GpsBcTesting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.GpsBcTesting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigureGpsPage : ContentPage
    {
        public ConfigureGpsPage()
        {
            InitializeComponent();

            // Each page constructs its own view model instance.
            BindingContext = new ConfigureGPSViewModel();
        }
    }
}
