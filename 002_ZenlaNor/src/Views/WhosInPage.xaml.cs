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

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list is loaded each time the page (or its dashboard tab) is shown.
            ViewModel?.RefreshPage();
        }

        private async void ListView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // A tapped employee opens the punch page for them.
            await ViewModel.OnListViewItemSelected(e.Item);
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
