using ZenlaNor.Interfaces;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhosInPage : WhosInPageXaml, IContentPageTabView
    {
        public WhosInPage()
        {
            InitializeComponent();
        }

        public void OnContentAppearing()
        {
            OnAppearing();
        }

        public void OnContentDisappearing()
        {
            OnDisappearing();
        }
    }
}
