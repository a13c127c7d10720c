using Xamarin.Forms;
using ZenlaNor.Helpers;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    public partial class ManagersListPage : ManagersListPageXaml
    {
        public ManagersListPage()
        {
            InitializeComponent();
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((ManagersListViewModel)Content.BindingContext).EntryChanged.Execute(e.NewTextValue);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The opener and the settings page set the flag when the list must be read again.
            if (SettingHelper.RefreshListItem == "True")
            {
                ((ManagersListViewModel)Content.BindingContext).LoadManagersAsync();
            }
        }
    }
}
