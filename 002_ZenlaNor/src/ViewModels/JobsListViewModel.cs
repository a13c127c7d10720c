/*
 * Adapts a generic code/name list view model to jobs: the base LoadRecordsAsync calls these
 * overrides to fetch an account's jobs through the IJob service from DependencyService, unwrap the
 * Jobs result, name each job and open a modal settings page for a chosen one. Loaded records go
 * through Records into the bindable JobList.
 */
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
    public class JobsListViewModel : CodeNameListViewModel<Job, Jobs>
    {
        private readonly IJob _jobService;

        private List<Job> _jobList;
        private Job _jobSelectedItem;

        public List<Job> JobList
        {
            get => _jobList;
            set
            {
                _jobList = value;
                OnPropertyChanged(nameof(JobList));
            }
        }

        public Job JobSelectedItem
        {
            get => _jobSelectedItem;
            set
            {
                _jobSelectedItem = value;
                ListviewItemSelected(value);
                // The selection is cleared right after it is handled, and the change is raised, so
                // the bound list shows no selection and the same job can be picked again.
                _jobSelectedItem = null;
                OnPropertyChanged(nameof(JobSelectedItem));
            }
        }

        public JobsListViewModel()
        {
            _jobService = DependencyService.Get<IJob>();
        }

        /// <summary>
        /// Forwarding through JobList means every assignment by the base class raises change for
        /// JobList.
        /// </summary>
        protected override List<Job> Records
        {
            get => JobList;
            set => JobList = value;
        }

        /// <summary>
        /// Method to load Jobs
        /// </summary>
        /// <returns>Task.</returns>
        public async Task LoadJobsAsync()
        {
            await LoadRecordsAsync();
        }

        protected override Task<Jobs> GetAllRecordsAsync(long accountPID, string accountKey)
        {
            return _jobService.GetAllJobsAsync(accountPID, accountKey);
        }

        protected override List<Job> ListOf(Jobs result)
        {
            return result.JobList;
        }

        protected override string NameOf(Job record)
        {
            return record.JobName;
        }

        protected override void PushSettingsPage(Job record)
        {
            App.PushModalPage(new JobSetting(), new JobsSettingViewModel(record), true, true);
        }
    }
}
