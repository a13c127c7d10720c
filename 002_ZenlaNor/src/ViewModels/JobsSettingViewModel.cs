/*
 * Holds the edit screen state for one job's name and code on top of a generic code-and-name
 * settings view model. The overridden hooks hand the base the same bindable objects the view uses.
 * Loading, saving and deleting go to an IJob service resolved through Xamarin's DependencyService,
 * and each call carries the company id and remember key supplied by the caller.
 */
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
    
    public class JobsSettingViewModel : CodeNameSettingViewModel<Job>
    {
        private readonly IJob _jobService;
        /// <summary>
        /// Initialized at construction so NameEntry and ShowRecord have a non-null object before
        /// any setter runs.
        /// </summary>
        private ValidatableObject<string> _jobName = new ValidatableObject<string>();
        private ValidatableObject<string> _jobCode = new ValidatableObject<string>();
        private long _jobID;
        private bool _isJobEdit;
        public ValidatableObject<string> JobName
        {
            get => _jobName;
            set
            {
                _jobName = value;
                OnPropertyChanged(nameof(JobName));
            }
        }

        public ValidatableObject<string> JobCode
        {
            get => _jobCode;
            set
            {
                _jobCode = value;
                OnPropertyChanged(nameof(JobCode));
            }
        }

        public long JobID
        {
            get => _jobID;
            set
            {
                _jobID = value;
                OnPropertyChanged(nameof(JobID));
            }
        }

        public bool IsJobEdit
        {
            get => _isJobEdit;
            set
            {
                _isJobEdit = value;
                OnPropertyChanged(nameof(IsJobEdit));
            }
        }

        /// <summary>
        /// These hooks read the current properties on each access, so replacing JobName or JobCode
        /// through their setters changes what the base class sees.
        /// </summary>
        protected override string KindName => "Job";

        protected override ValidatableObject<string> NameEntry => JobName;

        protected override ValidatableObject<string> CodeEntry => JobCode;

        protected override long RecordID => JobID;

        protected override bool IsEdited => IsJobEdit;

        public JobsSettingViewModel(Job job)
        {
            _jobService = DependencyService.Get<IJob>();
            // The ID is wrapped in a delegate instead of being read here, so job.JobID is not
            // evaluated in this constructor when job is null.
            OpenRecord(job != null, () => TryConvert.ToInt64(job.JobID));
        }

        protected override Task<Job> GetRecordByIdAsync(long companyPid, string rememberKey, long jobId)
        {
            return _jobService.GetJobsByIdAsync(companyPid, rememberKey, jobId);
        }

        protected override void ShowRecord(Job result)
        {
            JobName.Value = result.JobName;
            JobCode.Value = result.JobCode;
            // Taking JobID from the loaded record means RecordID and later save or delete calls
            // use the stored ID.
            JobID = TryConvert.ToInt64(result.JobID);
        }

        protected override Task<bool> SaveRecordAsync(long companyPid, string rememberKey)
        {
            return _jobService.SaveJobsAsync(companyPid, rememberKey, JobID, JobName.Value, JobCode.Value);
        }

        protected override Task<bool> DeleteRecordAsync(long companyPid, string rememberKey)
        {
            // A null name is sent as an empty string.
            return _jobService.DeleteJobsAsync(companyPid, rememberKey, JobID, JobName.Value ?? "");
        }
    }
}
