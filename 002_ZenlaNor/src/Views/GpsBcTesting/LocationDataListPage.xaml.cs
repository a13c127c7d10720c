/*
 * Code-behind for a compiled-XAML Xamarin.Forms page that builds its controls and binds them to a
 * new LocationDataListViewModel.
 */
using ZenlaNor.Extensions;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.GpsBcTesting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.GpsBcTesting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationDataListPage : ContentPage
    {
        public LocationDataListPage()
        {
            InitializeComponent();
            // Each page instance creates its own view model rather than receiving one.
            BindingContext = new LocationDataListViewModel();
        }
    }
}
