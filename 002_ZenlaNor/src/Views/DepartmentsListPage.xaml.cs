/*
 * Code-behind for a departments list page bound to DepartmentsListViewModel, which forwards search
 * text changes to the view model and reloads departments on appearing when a setting flag asks for
 * it.
 */
using Xamarin.Forms;
using ZenlaNor.Helpers;
using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Closes the generic base over DepartmentsListViewModel so the partial page class derives from
    /// a non-generic type.
    /// </summary>
    public abstract class DepartmentsListPageXaml : ModelBoundContentPage<DepartmentsListViewModel>
    {
        protected DepartmentsListPageXaml()
        {
        }
    }

    public partial class DepartmentsListPage : DepartmentsListPageXaml
    {
        public DepartmentsListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the view model from Content's binding context, so a different context type throws
        /// on the cast.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((DepartmentsListViewModel)Content.BindingContext).EntryChanged.Execute(e.NewTextValue);
        }

        /// <summary>
        /// The flag test is an exact, case-sensitive string match: "true" does not reload.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The opener and the settings page set the flag when the list must be read again.
            if (SettingHelper.RefreshListItem == "True")
            {
                ((DepartmentsListViewModel)Content.BindingContext).LoadDepartmentsAsync();
            }
        }
    }
}
