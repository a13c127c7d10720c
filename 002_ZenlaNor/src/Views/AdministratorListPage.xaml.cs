/*
 * Code-behind for the administrator list page, which passes each new search-entry text to the view
 * model's EntryChanged command and reloads the admin list on appearing when the refresh setting
 * says so.
 */
using Microsoft.AppCenter.Analytics;
using ZenlaNor.Helpers;
using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace ZenlaNor.Views
{
        public partial class AdministratorListPage : AdministratorListPageXaml
    {
        public AdministratorListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assumes the page content's BindingContext is an AdministratorViewModel; any other
        /// context makes the cast throw.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((AdministratorViewModel)this.Content.BindingContext).EntryChanged.Execute(e.NewTextValue);
        }

        protected override void OnAppearing()
        {
            // The comparison is ordinal and case-sensitive, so only the exact string "True"
            // triggers a reload; "true" or null leaves the list unchanged.
            if(SettingHelper.RefreshListItem == "True")
            {
                ((AdministratorViewModel)this.Content.BindingContext).LoadAdminsAsync();
            }
        }
    }
}
