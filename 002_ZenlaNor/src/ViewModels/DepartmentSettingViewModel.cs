using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Interfaces;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using RulesEngine.Base;
using RulesEngine.Rules;
using Xamarin.Forms;
namespace ZenlaNor.ViewModels
{
    
    /// <summary>
    /// View model for the add or edit department page. A non-null department opens it in edit mode and
    /// loads that department from the server; null opens an empty add form.
    /// </summary>
    public class DepartmentSettingViewModel : BaseViewModel
    {
        private readonly IDepartment _departmentService;
        private Command _backCommand;
        private Command _saveCommand;
        private Command _deleteCommand;
        private ValidatableObject<string> _departmentName;
        private ValidatableObject<string> _departmentCode;
        private string _pageTitle = "Department";
        private long _departmentID;
        private bool _isSaveEnabled;
        private bool _isDepartmentEdit;
        private bool _isEditMode;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));
        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandAssetCommandAsync()));
        public ValidatableObject<string> DepartmentName
        {
            get => _departmentName;
            set
            {
                _departmentName = value;
                OnPropertyChanged(nameof(DepartmentName));
            }
        }

        public ValidatableObject<string> DepartmentCode
        {
            get => _departmentCode;
            set
            {
                _departmentCode = value;
                OnPropertyChanged(nameof(DepartmentCode));
            }
        }

        public long DepartmentID
        {
            get => _departmentID;
            set
            {
                _departmentID = value;
                OnPropertyChanged(nameof(DepartmentID));
            }
        }
        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                _pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }
        public bool IsSaveEnabled
        {
            get => _isSaveEnabled;
            set
            {
                _isSaveEnabled = value;
                OnPropertyChanged(nameof(IsSaveEnabled));
            }
        }

        public bool IsDepartmentEdit
        {
            get => _isDepartmentEdit;
            set
            {
                _isDepartmentEdit = value;
                OnPropertyChanged(nameof(IsDepartmentEdit));
            }
        }

        public bool IsEditMode
        {
            get => _isEditMode;
            set
            {
                _isEditMode = value;
                OnPropertyChanged(nameof(IsEditMode));
            }
        }

        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        private readonly List<string> _errors = new List<string>();

        public DepartmentSettingViewModel(Department department) : base(null)
        {
            _departmentName = new ValidatableObject<string>();
            _departmentCode = new ValidatableObject<string>();
            AddValidations();
            IsSaveEnabled = true;
            _departmentService = DependencyService.Get<IDepartment>();
            if (department != null)
            {
                PageTitle = "Edit Department";
                IsEditMode = true;
                // The constructor does not wait for this load, so the name, code and id keep
                // their empty defaults until the server answers.
                LoadDepartmentAsync(TryConvert.ToInt64(department.DepartmentID));
            }
            else
            {
                PageTitle = "Add Department";
            }
        }
        /// <summary>
        /// When offline, only the network alert is shown and the form stays empty.
        /// </summary>
        private async Task LoadDepartmentAsync(long departmentId)
        {
            if (App.IsConnected)
            {
                await GetDepartmentAsync(departmentId);
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }
        //adds the validation rules to the list;
        private void AddValidations()
        {
            // Only the department name is required. DepartmentCode is not in _validatableEntries, so it is never
            // validated.
            _departmentName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Department name is required"
            });
            _validatableEntries.Add(_departmentName);
        }

        // validates entire setting form.
        public bool Validate()
        {
            _errors.Clear();
            foreach (var entry in _validatableEntries)
            {
                if (!entry.Validate())
                {
                    _errors.Add(entry.Errors.FirstOrDefault());
                }
            }
            // The result is read from every entry's IsValid, while _errors keeps only the first
            // message of each failing entry for the alert.
            return !_validatableEntries.Any(a => !a.IsValid);
        }

        private async Task GetDepartmentAsync(long departmentId)
        {
            try
            {
                // This assumes AccountAuthData holds at least one entry with a numeric account
                // PID. If the index or the conversion throws, the catch below reports it.
                var companyPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var rememberKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                IsLoading = true;
                var result = await _departmentService.GetDepartmentByIdAsync(companyPid, rememberKey, departmentId);
                IsLoading = false;
                if (result != null)
                {
                    DepartmentName.Value = result.DepartmentName;
                    DepartmentCode.Value = result.DepartmentCode;
                    DepartmentID = TryConvert.ToInt64(result.DepartmentID);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                IsLoading = false;
                // When ShowCrashAlert returns true the modal page is closed; otherwise the contact
                // page opens over it.
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                // Clears the loading state on every exit path, including an exception or a null
                // result.
                IsLoading = false;
            }
        }

        //get save task for save button.
        private async Task SaveCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    // Save is disabled before validation so repeated taps cannot start a second
                    // save. The finally block turns it back on, even after the early return on
                    // failed validation.
                    IsSaveEnabled = false;
                    if (!Validate())
                    {
                        await Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."}\n\n{string.Join("\n", _errors)}", "Ok");
                        return;
                    }
                    await SaveDepartmentAsync();
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        //method to save departments.
        private async Task SaveDepartmentAsync()
        {
            try
            {
                var companyPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var rememberKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                // Department code has no validation rule and may be left blank; null is sent as an empty
                // string.
                if (DepartmentCode.Value == null)
                {
                    DepartmentCode.Value = "";
                }
                IsLoading = true;
                var isSuccess = await _departmentService.SaveDepartmentAsync(companyPid, rememberKey, DepartmentID, DepartmentName.Value, DepartmentCode.Value);
                IsLoading = false;
                // DepartmentID is only set from a loaded department, so "0" here means a new department was
                // added. A new department gets a toast; an existing one gets the rename warning, since
                // its name may already appear on timecards.
                var departmentReturnId = DepartmentID.ToString();
                if (isSuccess)
                {
                    if (departmentReturnId == null || departmentReturnId == "0")
                    {
                        // Tells the department list to reload once this modal page closes.
                        SettingHelper.RefreshListItem = "True";
                        DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        SettingHelper.RefreshListItem = "True";
                        await Application.Current.MainPage.DisplayAlert("Warning", "Modifying a Department name can affect your timecard reporting filters. If this Department name is currently showing up on a timecard, you may need to edit those timecards to reflect the new Department name.", "Ok");
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                }
                else
                {
                    IsSaveEnabled = true;
                    await Application.Current.MainPage.DisplayAlert("Save failed", "Save failed.", "Ok");
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        // runs when the delete button is clicked
        private async Task DeleteCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    var isConfirm = await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to delete this record?", "Delete", "Cancel");
                    if (!isConfirm) return;
                    IsSaveEnabled = false;
                    var companyPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    var rememberKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                    IsLoading = true;
                    // Cancelling the confirmation returns before any server call, and the finally
                    // block still resets the flags.
                    var isSuccess = await _departmentService.DeleteDepartmentAsync(companyPid, rememberKey, DepartmentID);
                    if (isSuccess)
                    {
                        // RefreshListItem is set only after a successful delete, so a failed
                        // delete leaves the list as it was.
                        SettingHelper.RefreshListItem = "True";
                        DependencyService.Get<ICustomToast>().ShortAlert("Deleted successfully.");
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Unable to delete this item.", "Ok");
                    }
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }
        /// <summary>
        ///  back button navigation.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            // Only when IsDepartmentEdit is set does the user confirm discarding changes. Returning false
            // keeps the page open.
            if (IsDepartmentEdit)
            {
                var check = await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel");
                if (check)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    return false;
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            return true;
        }
    }
}
