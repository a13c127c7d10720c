using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.StatusLoggerService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Uploads the device's status log entries to the app's server.
    /// </summary>
    public class StatusLoggerService : BaseApi, IStatusLogger
    {
        private readonly IConfigFetcher _configFetcher;
        private string _saveStatusListPath;
        private string _saveStatusPath;

        private string SaveStatusListPath => BaseUrl + _saveStatusListPath;
        private string SaveStatusPath => BaseUrl + _saveStatusPath;

        public StatusLoggerService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            _saveStatusListPath = await _configFetcher.GetAsync("SaveStatusList", false);
            _saveStatusPath = await _configFetcher.GetAsync("SaveStatus", false);
        }

        /// <summary>
        /// The logs carry their own account and key and are sent as they are.
        /// </summary>
        public async Task<MobileStatusLogResponse> SaveStatusListAsync(MobileStatusLogs mobileStatusLogs)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<MobileStatusLogResponse>>(SaveStatusListPath, mobileStatusLogs);

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        public async Task<MobileStatusLogResponse> SaveStatusAsync(MobileStatusLog mobileStatusLog)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<MobileStatusLogResponse>>(SaveStatusPath, mobileStatusLog);

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }
    }
}
