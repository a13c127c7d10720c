/*
 * Tabbed page for the GPS breadcrumb tools; unlike the model-bound pages, it creates and assigns
 * its own view model.
 */
using ZenlaNor.ViewModels.GpsBcTesting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.GpsBcTesting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : TabbedPage
    {
        public HomePage()
        {
            InitializeComponent();
            BindingContext = new HomePageViewModel();
        }
    }
}
