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
    /// Lists the account's jobs, filters them by name and opens the job settings page for adding or
    /// editing.
    /// </summary>
    public class JobsListViewModel : BaseViewModel
    {
        private readonly IJob _jobService;
        public List<Job> StoreEmployees;

        private List<Job> _jobList;
        public ICommand EntryChanged { get; set; }
        private Job _jobSelectedItem;
        private bool _noData;
        private Command _backCommand;
        private Command _addCommand;

        public Command BackCommand =>
            _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command AddCommand =>
            _addCommand ?? (_addCommand = new Command(async () => await AddCommandAssetCommand()));

        public List<Job> JobList
        {
            get => _jobList;
            set
            {
                _jobList = value;
                OnPropertyChanged(nameof(JobList));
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

        public Job JobSelectedItem
        {
            get => _jobSelectedItem;
            set
            {
                _jobSelectedItem = value;
                JobListviewItemSelected(value);
                // The selection is cleared right after the settings page opens, so tapping the
                // same job again raises a new selection instead of being ignored.
                _jobSelectedItem = null;
                OnPropertyChanged(nameof(JobSelectedItem));
            }
        }

        public JobsListViewModel() : base(null)
        {
            IsLoading = true;
            _jobService = DependencyService.Get<IJob>();

            EntryChanged = new Command<string>(TextChangedAction);
        }

        /// <summary>
        /// Method is used to navigte to addjob page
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
                // A null job tells the settings page to create a new job.
                App.PushModalPage(new JobSetting(), new JobsSettingViewModel(null), true, true);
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
        /// Method to load Jobs
        /// </summary>
        /// <returns>Task.</returns>
        public async Task LoadJobsAsync()
        {

            if (App.IsConnected)
            {
                await GetJobsAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        #endregion

        #region-Get  Method

        /// <summary>
        /// Method is used to get all Jobs.
        /// </summary>
        private async Task GetJobsAsync()
        {
            // Only the first entry of the stored account data supplies the account id and key.
            var AccountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var AccountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            IsLoading = true;
            var jobResult = await _jobService.GetAllJobsAsync(AccountPID, AccountKey);
            // A null result leaves the current list, NoData and IsLoading unchanged.
            if (jobResult != null)
            {
                IsLoading = false;
                JobList = jobResult.JobList;
                // StoreEmployees keeps the full unfiltered list that each search filters from;
                // JobList and StoreEmployees start as the same list instance.
                StoreEmployees = jobResult.JobList;
                IsLoading = false;
                if (JobList.Count == 0)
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
                    // LoadJobsAsync is not awaited here, so IsLoading is set back to false before
                    // the reload finishes.
                    LoadJobsAsync();
                }
            }

            else
            {
                // An empty or null search text restores the full list by reloading from the
                // service rather than reusing StoreEmployees.
                LoadJobsAsync();
            }

            IsLoading = false;
        }

        private void FilterCollection(string textStr)
        {
            var jobList = new List<Job>();
            // The filter runs on a worker thread, so JobList is assigned off the UI thread and the
            // list seen by the binding is a fresh copy, not the one being filled.
            Task.Run(() =>
            {
                // StoreEmployees is only set after a successful load, so searching before any jobs
                // have arrived has no list to iterate.
                foreach (var item in StoreEmployees)
                {
                    // Matching ignores case by lowering both sides, so "Clean" matches "clean".
                    if (item.JobName.ToLower().Contains(textStr.ToLower()))
                    {
                        jobList.Add(item);
                    }
                }

                JobList = new List<Job>(jobList);
            });
        }

        #endregion
        private void JobListviewItemSelected(Job value)
        {
            if (value != null)
            {
                App.PushModalPage(new JobSetting(), new JobsSettingViewModel(value), true, true);
            }
        }
    }
}
