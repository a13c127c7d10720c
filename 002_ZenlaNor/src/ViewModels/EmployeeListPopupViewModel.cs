/*
 * Backs a popup that lists employees: the constructor copies only employees with a non-blank email
 * into an observable collection for the view to bind to, and the back command pops the current
 * popup. Failures in either path are reported to App Center Crashes rather than thrown.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Models.Entities;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class EmployeeListPopupViewModel : BaseViewModel
    {
        #region ---- Ctor ----
        public EmployeeListPopupViewModel(List<Employee> employeeList) : base()
        {
            LoadEmployees(employeeList);
        }
        #endregion

        #region ---- Methods ----
        /// <summary>
        /// Entries whose EmailAddress is null, empty or whitespace are skipped, so three employees
        /// with one blank email yield two items. A null list is caught and only tracked, leaving
        /// the collection empty.
        /// </summary>
        private void LoadEmployees(List<Employee> employeeList)
        {
            try
            {
                foreach (var employee in employeeList)
                {
                    if (!string.IsNullOrWhiteSpace(employee.EmailAddress))
                    {
                        Employees.Add(employee);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns true once the popup is removed with animation, and false if popping throws.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true);
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }
        #endregion

        #region ---- Properties ----
        private Command _backCommand;
        public Command BackCommand
        {
            get
            {
                // Created on first access and cached, so bindings reuse one instance.
                return _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
            }
        }

        private ObservableCollection<Employee> _employees = new ObservableCollection<Employee>();
        public ObservableCollection<Employee> Employees
        {
            get
            {
                return _employees;
            }
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }
        #endregion
    }
}
