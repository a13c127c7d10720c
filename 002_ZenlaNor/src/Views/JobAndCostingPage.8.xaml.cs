using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
    }
}
