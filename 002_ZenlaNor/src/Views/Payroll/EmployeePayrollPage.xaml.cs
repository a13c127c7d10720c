/*
 * Payroll page code-behind that, on its first appearance with a bound view model, tells that view
 * model to set its web view source. Hosts can fire the appearing and disappearing hooks through
 * the public wrappers.
 */
using Microsoft.AppCenter.Crashes;
using System;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms.Xaml;
using ZenlaNor.ViewModels.Payroll;

namespace ZenlaNor.Views.Payroll
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeePayrollPage : EmployeePayrollPageXaml
    {
        /// <summary>
        /// Set once setup succeeds, so later appearances skip it.
        /// </summary>
        private bool _isPageInitialized = false;
        public EmployeePayrollPage()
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

        protected override void OnAppearing()
        {
            try
            {
                // A context of another type throws here and is reported below, not rethrown.
                var vm = ((EmployeePayrollViewModel)Content.BindingContext);
                if(vm != null && !_isPageInitialized)
                {
                    vm.SetEmployeePayrollWebViewSource();
                    _isPageInitialized = true;
                }
                
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
