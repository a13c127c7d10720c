/*
 * Popup page that shows a supplied employee list through a view model built from it, and hands the
 * hardware back button to that view model.
 */
using ZenlaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using ZenlaNor.Models.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeListPopup : PopupPage
    {
        public EmployeeListPopup(List<Employee> employeeList)
        {
            InitializeComponent();
            BindingContext = new EmployeeListPopupViewModel(employeeList);
        }

        protected override bool OnBackButtonPressed()
        {
            ((EmployeeListPopupViewModel)Content.BindingContext).BackCommandAssetCommand();

            // Returning true marks the press as handled, so the default back navigation does not
            // run.
            return true;
        }
    }
}
