using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Interfaces;

namespace ZenlaNor.Views.More
{
    /// <summary>
    /// The dashboard's "More" tab: tiles for the pages that are not tabs, plus about, help, settings, password and logout.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : MorePageXaml, IContentPageTabView
    {
        public MorePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        public void OnContentAppearing()
        {
            try
            {
                // the tiles depend on the user's role and the account settings, which may have changed since the last visit
                ViewModel?.SetMenuItems();
                ViewModel?.SetListViewHeight();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void OnContentDisappearing()
        {
        }
    }
}
