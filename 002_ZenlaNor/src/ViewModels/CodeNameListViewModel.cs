using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Views;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// What the job and department lists share: the load, the search by name and opening the settings
    /// page for adding or editing. Each kind gives its service call and settings page, and shows the
    /// list and the selection under its own names (JobList, JobSelectedItem...).
    /// </summary>
    /// <typeparam name="TRecord">A listed record (Job...).</typeparam>
    /// <typeparam name="TResult">What the service returns for the whole list (Jobs...).</typeparam>
    public abstract class CodeNameListViewModel<TRecord, TResult> : BaseViewModel where TRecord : class where TResult : class
    {
        public List<TRecord> StoreEmployees;

        public ICommand EntryChanged { get; set; }
        private bool _noData;
        private Command _backCommand;
        private Command _addCommand;

        public Command BackCommand =>
            _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command AddCommand =>
            _addCommand ?? (_addCommand = new Command(async () => await AddCommandAssetCommand()));

        public bool NoData
        {
            get => _noData;
            set
            {
                _noData = value;
                OnPropertyChanged(nameof(NoData));
            }
        }

        /// <summary>
        /// The shown list (JobList...).
        /// </summary>
        protected abstract List<TRecord> Records { get; set; }

        /// <summary>
        /// Reads the whole list from the kind's service; null when the call failed.
        /// </summary>
        protected abstract Task<TResult> GetAllRecordsAsync(long accountPID, string accountKey);

        /// <summary>
        /// The records in what <see cref="GetAllRecordsAsync"/> returned.
        /// </summary>
        protected abstract List<TRecord> ListOf(TResult result);

        /// <summary>
        /// The name the search matches (JobName...).
        /// </summary>
        protected abstract string NameOf(TRecord record);

        /// <summary>
        /// Opens the settings page for the record, or for a new one when it is null.
        /// </summary>
        protected abstract void PushSettingsPage(TRecord record);

        protected CodeNameListViewModel() : base(null)
        {
            IsLoading = true;
            EntryChanged = new Command<string>(TextChangedAction);
        }

        /// <summary>
        /// Method is used to open the add page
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
                // A null record tells the settings page to create a new one.
                PushSettingsPage(null);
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
        /// Method to load the records
        /// </summary>
        /// <returns>Task.</returns>
        protected async Task LoadRecordsAsync()
        {

            if (App.IsConnected)
            {
                await GetRecordsAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        #endregion

        #region-Get  Method

        /// <summary>
        /// Method is used to get all records.
        /// </summary>
        private async Task GetRecordsAsync()
        {
            // Only the first entry of the stored account data supplies the account id and key.
            var AccountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var AccountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            IsLoading = true;
            var recordResult = await GetAllRecordsAsync(AccountPID, AccountKey);
            // A null result leaves the current list, NoData and IsLoading unchanged.
            if (recordResult != null)
            {
                IsLoading = false;
                Records = ListOf(recordResult);
                // StoreEmployees keeps the full unfiltered list that each search filters from;
                // the shown list and StoreEmployees start as the same list instance.
                StoreEmployees = ListOf(recordResult);
                IsLoading = false;
                if (Records.Count == 0)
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
                    // LoadRecordsAsync is not awaited here, so IsLoading is set back to false before
                    // the reload finishes.
                    LoadRecordsAsync();
                }
            }

            else
            {
                // An empty or null search text restores the full list by reloading from the
                // service rather than reusing StoreEmployees.
                LoadRecordsAsync();
            }

            IsLoading = false;
        }

        private void FilterCollection(string textStr)
        {
            var recordList = new List<TRecord>();
            // The filter runs on a worker thread, so the list is assigned off the UI thread and the
            // list seen by the binding is a fresh copy, not the one being filled.
            Task.Run(() =>
            {
                // StoreEmployees is only set after a successful load, so searching before any records
                // have arrived has no list to iterate.
                foreach (var item in StoreEmployees)
                {
                    // Matching ignores case by lowering both sides, so "Clean" matches "clean".
                    if (NameOf(item).ToLower().Contains(textStr.ToLower()))
                    {
                        recordList.Add(item);
                    }
                }

                Records = new List<TRecord>(recordList);
            });
        }

        #endregion
        protected void ListviewItemSelected(TRecord value)
        {
            if (value != null)
            {
                PushSettingsPage(value);
            }
        }
    }
}
