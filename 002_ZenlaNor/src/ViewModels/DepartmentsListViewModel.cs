using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Lists the account's departments, filters them by name and opens the department settings page
    /// for adding or editing.
    /// </summary>
    public class DepartmentsListViewModel : CodeNameListViewModel<Department, Departments>
    {
        private readonly IDepartment _departmentService;

        private List<Department> _departmentList;
        private Department _departmentSelectedItem;

        public List<Department> DepartmentList
        {
            get => _departmentList;
            set
            {
                _departmentList = value;
                OnPropertyChanged(nameof(DepartmentList));
            }
        }

        public Department DepartmentSelectedItem
        {
            get => _departmentSelectedItem;
            set
            {
                _departmentSelectedItem = value;
                ListviewItemSelected(value);
                // The selection is cleared right after the settings page opens, so tapping the
                // same department again raises a new selection instead of being ignored.
                _departmentSelectedItem = null;
                OnPropertyChanged(nameof(DepartmentSelectedItem));
            }
        }

        public DepartmentsListViewModel()
        {
            _departmentService = DependencyService.Get<IDepartment>();
        }

        protected override List<Department> Records
        {
            get => DepartmentList;
            set => DepartmentList = value;
        }

        /// <summary>
        /// Method to load departments
        /// </summary>
        /// <returns>Task.</returns>
        public async Task LoadDepartmentsAsync()
        {
            await LoadRecordsAsync();
        }

        protected override Task<Departments> GetAllRecordsAsync(long accountPID, string accountKey)
        {
            return _departmentService.GetAllDepartmentsAsync(accountPID, accountKey);
        }

        protected override List<Department> ListOf(Departments result)
        {
            return result.DepartmentList;
        }

        protected override string NameOf(Department record)
        {
            return record.DepartmentName;
        }

        protected override void PushSettingsPage(Department record)
        {
            App.PushModalPage(new DepartmentSettingPage(), new DepartmentSettingViewModel(record), true, true);
        }
    }
}
