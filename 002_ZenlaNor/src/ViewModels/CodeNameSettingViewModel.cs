using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Interfaces;
using ZenlaNor.Helpers;
using ZenlaNor.Views;
using RulesEngine.Base;
using RulesEngine.Rules;
using Xamarin.Forms;
namespace ZenlaNor.ViewModels
{
    
    /// <summary>
    /// What the add or edit pages for a record with a name and a code (a job or a department) share:
    /// the required name, the load, save, delete and back flows. Each kind gives its service calls,
    /// its word for the titles and messages, and shows the name, code, id and edited flag under its
    /// own names (JobName, JobCode, JobID, IsJobEdit...).
    /// </summary>
    public abstract class CodeNameSettingViewModel<TRecord> : BaseViewModel where TRecord : class
    {
        private Command _backCommand;
        private Command _saveCommand;
        private Command _deleteCommand;
        private string _pageTitle;
        private bool _isSaveEnabled;
        private bool _isEditMode;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));
        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandAssetCommandAsync()));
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

        /// <summary>
        /// The kind's word in the titles and messages: "Job" or "Department".
        /// </summary>
        protected abstract string KindName { get; }

        /// <summary>
        /// The name entry (JobName...); it must exist before this constructor runs.
        /// </summary>
        protected abstract ValidatableObject<string> NameEntry { get; }

        /// <summary>
        /// The code entry (JobCode...).
        /// </summary>
        protected abstract ValidatableObject<string> CodeEntry { get; }

        /// <summary>
        /// The id of the loaded record (JobID...); 0 for a new one.
        /// </summary>
        protected abstract long RecordID { get; }

        /// <summary>
        /// Whether the form was changed since it was opened (IsJobEdit...); Back asks before discarding.
        /// </summary>
        protected abstract bool IsEdited { get; }

        /// <summary>
        /// Reads the record from the kind's service.
        /// </summary>
        protected abstract Task<TRecord> GetRecordByIdAsync(long companyPid, string rememberKey, long recordId);

        /// <summary>
        /// Shows a loaded record's name, code and id.
        /// </summary>
        protected abstract void ShowRecord(TRecord result);

        /// <summary>
        /// Saves the record through the kind's service; true when it was saved.
        /// </summary>
        protected abstract Task<bool> SaveRecordAsync(long companyPid, string rememberKey);

        /// <summary>
        /// Deletes the record through the kind's service; true when it was deleted.
        /// </summary>
        protected abstract Task<bool> DeleteRecordAsync(long companyPid, string rememberKey);

        protected CodeNameSettingViewModel() : base(null)
        {
            AddValidations();
            IsSaveEnabled = true;
        }

        /// <summary>
        /// Opens the record with the id <paramref name="recordId"/> gives for editing, or an empty add form.
        /// </summary>
        protected void OpenRecord(bool isEdit, Func<long> recordId)
        {
            if (isEdit)
            {
                PageTitle = "Edit " + KindName;
                IsEditMode = true;
                // The constructor does not wait for this load, so the name, code and id keep
                // their empty defaults until the server answers.
                LoadRecordAsync(recordId());
            }
            else
            {
                PageTitle = "Add " + KindName;
            }
        }
        /// <summary>
        /// When offline, only the network alert is shown and the form stays empty.
        /// </summary>
        private async Task LoadRecordAsync(long recordId)
        {
            if (App.IsConnected)
            {
                await GetRecordAsync(recordId);
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }
        //adds the validation rules to the list;
        private void AddValidations()
        {
            // Only the name is required. The code is not in _validatableEntries, so it is never
            // validated.
            NameEntry.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = KindName + " name is required"
            });
            _validatableEntries.Add(NameEntry);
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

        private async Task GetRecordAsync(long recordId)
        {
            try
            {
                // This assumes AccountAuthData holds at least one entry with a numeric account
                // PID. If the index or the conversion throws, the catch below reports it.
                var companyPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var rememberKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                IsLoading = true;
                var result = await GetRecordByIdAsync(companyPid, rememberKey, recordId);
                IsLoading = false;
                if (result != null)
                {
                    ShowRecord(result);
                }
            }
            catch (Exception e)
            {
                await ReportCrashAsync(e);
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
                    await SaveAsync();
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception e)
            {
                await ReportCrashAsync(e);
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        //method to save the record.
        private async Task SaveAsync()
        {
            try
            {
                var companyPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var rememberKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                // The code has no validation rule and may be left blank; null is sent as an empty
                // string.
                if (CodeEntry.Value == null)
                {
                    CodeEntry.Value = "";
                }
                IsLoading = true;
                var isSuccess = await SaveRecordAsync(companyPid, rememberKey);
                IsLoading = false;
                // The id is only set from a loaded record, so "0" here means a new one was added. A
                // new record gets a toast; an existing one gets the rename warning, since its name
                // may already appear on timecards.
                var recordReturnId = RecordID.ToString();
                if (isSuccess)
                {
                    if (recordReturnId == null || recordReturnId == "0")
                    {
                        // Tells the list to reload once this modal page closes.
                        SettingHelper.RefreshListItem = "True";
                        DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        SettingHelper.RefreshListItem = "True";
                        await Application.Current.MainPage.DisplayAlert("Warning", $"Modifying a {KindName} name can affect your timecard reporting filters. If this {KindName} name is currently showing up on a timecard, you may need to edit those timecards to reflect the new {KindName} name.", "Ok");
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
                await ReportCrashAsync(e);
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
                    var isSuccess = await DeleteRecordAsync(companyPid, rememberKey);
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
                await ReportCrashAsync(e);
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
            // Only when the form was edited does the user confirm discarding changes. Returning
            // false keeps the page open.
            if (IsEdited)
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
