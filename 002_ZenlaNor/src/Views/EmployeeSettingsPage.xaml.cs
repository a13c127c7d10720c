/*
 * Employee settings page: it gives the shared settings base its scroll view and merged-roles
 * layout, and marks the form as edited when the user changes the permission picker.
 */
using System;
using Xamarin.Forms;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    public partial class EmployeeSettingsPage : EmployeeSettingsPageXaml
    {
        public EmployeeSettingsPage()
        {
            InitializeComponent();
        }

        protected override ScrollView PersonScrollView => employeeScrollView;

        protected override StackLayout OtherRolesBeingUpdated => otherRolesBeingUpdated;

        /// <summary>
        /// Wired from XAML; the view model comes from Content's binding context, which may still be
        /// null here.
        /// </summary>
        private void Permission_SelectedIndexChanged(object sender, EventArgs e)
        {
            var viewModel = (EmployeeSettingsViewModel)Content.BindingContext;
            // Filling the picker from the loaded record is not an edit.
            if (viewModel != null && !viewModel.IsLoading)
                viewModel.IsEmployeeEdit = true;
        }
    }
}
