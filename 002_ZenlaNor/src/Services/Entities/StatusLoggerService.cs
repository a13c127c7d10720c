using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
            return await PostForDataAsync<MobileStatusLogResponse>(SaveStatusListPath, () => mobileStatusLogs);
        }

        public async Task<MobileStatusLogResponse> SaveStatusAsync(MobileStatusLog mobileStatusLog)
        {
            return await PostForDataAsync<MobileStatusLogResponse>(SaveStatusPath, () => mobileStatusLog);
        }
    }
}
