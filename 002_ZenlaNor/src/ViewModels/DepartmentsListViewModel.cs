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
    public class DepartmentsListViewModel : BaseViewModel
    {
        private readonly IDepartment _departmentService;
        public List<Department> StoreEmployees;

        private List<Department> _departmentList;
        public ICommand EntryChanged { get; set; }
        private Department _departmentSelectedItem;
        private bool _noData;
        private Command _backCommand;
        private Command _addCommand;

        public Command BackCommand =>
            _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command AddCommand =>
            _addCommand ?? (_addCommand = new Command(async () => await AddCommandAssetCommand()));

        public List<Department> DepartmentList
        {
            get => _departmentList;
            set
            {
                _departmentList = value;
                OnPropertyChanged(nameof(DepartmentList));
            }
        }

        public bool NoData
        {
            get => _noData;
            set
            {
                _noData = value;
                OnPropertyChanged(nameof(NoData));
            }
        }

        public Department DepartmentSelectedItem
        {
            get => _departmentSelectedItem;
            set
            {
                _departmentSelectedItem = value;
                DepartmentListviewItemSelected(value);
                // The selection is cleared right after the settings page opens, so tapping the
                // same department again raises a new selection instead of being ignored.
                _departmentSelectedItem = null;
                OnPropertyChanged(nameof(DepartmentSelectedItem));
            }
        }

        public DepartmentsListViewModel() : base(null)
        {
            IsLoading = true;
            _departmentService = DependencyService.Get<IDepartment>();

            EntryChanged = new Command<string>(TextChangedAction);
        }

        /// <summary>
        /// Method is used to open the add department page
        /// </summary>
        /// <returns>Task.</returns>
        private async Task AddCommandAssetCommand()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                // A null department tells the settings page to create a new one.
                App.PushModalPage(new DepartmentSettingPage(), new DepartmentSettingViewModel(null), true, true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                var crashChoice = await App.ShowCrashAlert();
                // The crash alert result chooses between closing the current modal and opening the
                // contact page.
                if (crashChoice)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        #region Methods

        /// <summary>
        /// Method to load departments
        /// </summary>
        /// <returns>Task.</returns>
        public async Task LoadDepartmentsAsync()
        {

            if (App.IsConnected)
            {
                await GetDepartmentsAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        #endregion

        #region-Get  Method

        /// <summary>
        /// Method is used to get all departments.
        /// </summary>
        private async Task GetDepartmentsAsync()
        {
            // Only the first entry of the stored account data supplies the account id and key.
            var AccountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var AccountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            IsLoading = true;
            var departmentResult = await _departmentService.GetAllDepartmentsAsync(AccountPID, AccountKey);
            // A null result leaves the current list, NoData and IsLoading unchanged.
            if (departmentResult != null)
            {
                IsLoading = false;
                DepartmentList = departmentResult.DepartmentList;
                // StoreEmployees keeps the full unfiltered list that each search filters from;
                // DepartmentList and StoreEmployees start as the same list instance.
                StoreEmployees = departmentResult.DepartmentList;
                IsLoading = false;
                if (DepartmentList.Count == 0)
                {
                    NoData = true;
                }
                else
                {
                    NoData = false;
                }
            }
        }

        public void TextChangedAction(string textSearch)
        {
            IsLoading = true;
            if (!string.IsNullOrEmpty(textSearch))
            {
                if (textSearch.Length > 0)
                {
                    FilterCollection(textSearch);
                }

                else
                {
                    // LoadDepartmentsAsync is not awaited here, so IsLoading is set back to false before
                    // the reload finishes.
                    LoadDepartmentsAsync();
                }
            }

            else
            {
                // An empty or null search text restores the full list by reloading from the
                // service rather than reusing StoreEmployees.
                LoadDepartmentsAsync();
            }

            IsLoading = false;
        }

        private void FilterCollection(string textStr)
        {
            var departmentList = new List<Department>();
            // The filter runs on a worker thread, so DepartmentList is assigned off the UI thread and the
            // list seen by the binding is a fresh copy, not the one being filled.
            Task.Run(() =>
            {
                // StoreEmployees is only set after a successful load, so searching before any departments
                // have arrived has no list to iterate.
                foreach (var item in StoreEmployees)
                {
                    // Matching ignores case by lowering both sides, so "Sales" matches "sales".
                    if (item.DepartmentName.ToLower().Contains(textStr.ToLower()))
                    {
                        departmentList.Add(item);
                    }
                }

                DepartmentList = new List<Department>(departmentList);
            });
        }

        #endregion
        private void DepartmentListviewItemSelected(Department value)
        {
            if (value != null)
            {
                App.PushModalPage(new DepartmentSettingPage(), new DepartmentSettingViewModel(value), true, true);
            }
        }
    }
}
