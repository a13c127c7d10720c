/*
 * Fetches, saves and deletes job records for an account by posting JSON bodies to server endpoints
 * whose relative paths are read from remote configuration. The constructor resolves the config
 * fetcher and starts loading the four paths. Each public method joins BaseUrl with its loaded path
 * on every call, sends the account ID, account key and Global.DeviceInfoJson, and unwraps an
 * APIResponse envelope. Any failure is turned into null for lookups or false for save and delete,
 * and exceptions are also reported to App Center.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.JobsService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// The assembly-level Dependency attribute registers this class with Xamarin.Forms
    /// DependencyService so it can be resolved through IJob.
    /// </summary>
    public class JobsService : BaseApi, IJob
    {
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// These four relative paths stay null until GetConfigAsync has stored them.
        /// </summary>
        private string _getAllJobPath;
        private string _getJobByIdPath;
        private string _saveJobPath;
        private string _deleteJobPath;

        /// <summary>
        /// Recomputed on each access, so a later change to BaseUrl or to a loaded path takes effect
        /// on the next request.
        /// </summary>
        private string GetAllJobsPath => BaseUrl + _getAllJobPath;
        private string GetJobsByIdPath => BaseUrl + _getJobByIdPath;
        private string SaveJobsPath => BaseUrl + _saveJobPath;
        private string DeleteJobsPath => BaseUrl + _deleteJobPath;

        public JobsService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // The returned task is not awaited, so the constructor returns before the paths are
            // loaded and they are filled in later.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            // The keys are fetched one after another, each call passing false as its second
            // argument.
            _getAllJobPath = await _configFetcher.GetAsync("GetJobList", false);
            _getJobByIdPath = await _configFetcher.GetAsync("GetJob", false);
            _saveJobPath = await _configFetcher.GetAsync("SaveJob", false);
            _deleteJobPath = await _configFetcher.GetAsync("DeleteJob", false);
        }

        /// <summary>
        /// Get Jobs Data 
        /// </summary>
        public async Task<Jobs> GetAllJobsAsync(long accountID, string accountKey)
        {
            try
            {
                // Credentials, the device info JSON and any extra identifiers travel together in
                // one anonymous body object.
                ServiceResponse<APIResponse<Jobs>> response = await GetClient().PostAsync<APIResponse<Jobs>>(GetAllJobsPath, new { accountID, accountKey, Global.DeviceInfoJson });

                // A failed remote call gives null; a parsed envelope gives Data only when Success
                // is true; otherwise the raw Content is checked instead.
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported to App Center and swallowed, so callers get the same
                // null as for a rejected request.
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Get Job By Id
        /// </summary>
        public async Task<Job> GetJobsByIdAsync(long accountID, string accountKey, long JobsID)
        {
            try
            {
                // The body carries JobsID with the capitalisation of the parameter, beside
                // accountID and accountKey.
                ServiceResponse<APIResponse<Job>> response = await GetClient().PostAsync<APIResponse<Job>>(GetJobsByIdPath, new { accountID, accountKey, JobsID, Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Add/Edit Jobs
        /// </summary>
        public async Task<bool> SaveJobsAsync(long accountId, string accountKey, long jobsID, string jobName, string jobCode)
        {
            try
            {
                // Save and delete name the account field accountId, while the two lookups send
                // accountID.
                ServiceResponse<APIResponse<bool>> response =
                    await GetClient().PostAsync<APIResponse<bool>>(SaveJobsPath, new { accountId, accountKey, jobsID, jobName, jobCode, Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // Returns Data only when Success is true: Success true with Data false
                        // gives false, and Success false gives false whatever Data holds.
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }

                    // When the envelope did not deserialize, the result is whatever
                    // GetValueFromResponseSuccess reports for the raw content.
                    return GetValueFromResponseSuccess(response.Content);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Delete Job
        /// </summary>
        public async Task<bool> DeleteJobsAsync(long accountId, string accountKey, long jobId, string jobName)
        {
            try
            {
                // Deletion sends both jobId and jobName along with the account credentials.
                ServiceResponse<APIResponse<bool>> response =
                    await GetClient().PostAsync<APIResponse<bool>>(DeleteJobsPath, new { accountId, accountKey, jobId, jobName, Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }

                    return GetValueFromResponseSuccess(response.Content);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // As with save, a thrown exception is reported and mapped to false, which looks
                // the same as a refused delete.
                Crashes.TrackError(ex);
                return false;
            }
        }
    }
}
