/*
 * Code-behind for a page bound to a JobsListViewModel: typed text goes to the view model's
 * EntryChanged command, and each appearance reloads the jobs when the stored RefreshListItem
 * setting reads "True".
 */
using Xamarin.Forms;

using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;
using ZenlaNor.Models;
using ZenlaNor.Helpers;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Non-generic base that the partial page derives from, fixing the view model type.
    /// </summary>
    public abstract class JobsListPageXaml : ModelBoundContentPage<JobsListViewModel>
    {
    }

    public partial class JobsListPage : JobsListPageXaml
    {
        public JobsListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if the content's binding context is not a JobsListViewModel.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((JobsListViewModel)Content.BindingContext).EntryChanged.Execute(e.NewTextValue);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The opener and the settings page set the flag when the list must be read again.
            if (SettingHelper.RefreshListItem == "True")
            {
                ((JobsListViewModel)Content.BindingContext).LoadJobsAsync();
            }
        }
    }
}
