/*
 * Supplies the address for the employee payroll web view. It asks the sign-on shortcut service for
 * the URL stored under the key "EmployeePayrollUrl" and publishes it through a bindable property.
 * If the lookup throws, it reports the error to App Center and falls back to a fixed site address.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Interfaces;
using System;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Payroll
{
    public class EmployeePayrollViewModel : BaseViewModel
    {
        private readonly ISignOnShortcutService _signOnShortcutService;
        private string _employeePayrollWebViewSource;
        public string EmployeePayrollWebViewSource
        {
            get => _employeePayrollWebViewSource;
            set
            {
                _employeePayrollWebViewSource = value;
                OnPropertyChanged();
            }
        }

        private Command _backCommand;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public EmployeePayrollViewModel() : base(null)
        {
            _signOnShortcutService = DependencyService.Get<ISignOnShortcutService>();
        }

        /// <summary>
        /// This method is async void, so callers cannot await it, and the bound property changes
        /// only when the lookup finishes.
        /// </summary>
        public async void SetEmployeePayrollWebViewSource()
        {
            try
            {
                EmployeePayrollWebViewSource = await _signOnShortcutService.GetEmployeeSiteSignOnShortCutUrlAsync("EmployeePayrollUrl");
                
            }
            catch (Exception ex) 
            {
                Crashes.TrackError(ex);
                EmployeePayrollWebViewSource = "https://www.zenlanor.example/";
            }
        }

        
    }
}
