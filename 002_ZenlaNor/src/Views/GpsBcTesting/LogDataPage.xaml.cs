/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout, then binds it to a
 * fresh LogDataViewModel.
 */
using ZenlaNor.ViewModels.GpsBcTesting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.GpsBcTesting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogDataPage : ContentPage
    {
        public LogDataPage()
        {
            InitializeComponent();
            
            BindingContext = new LogDataViewModel();
        }
    }
}
