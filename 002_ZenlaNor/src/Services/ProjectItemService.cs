/*
 * Reads and saves an account's project items, together with the custom names for customer, project
 * and task, through two POST endpoints whose paths are fetched by config key. The read returns the
 * ProjectItemsDto payload or null. The save returns a bool, which is false on any failure or
 * exception, and every exception is reported to App Center. The constructor starts the config
 * lookup without awaiting it, so awaiting Initialize is the way to know the paths are set.
 */
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZenlaNor.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Constants;
using Global = ZenlaNor.Helpers.Global;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.ProjectItemService))]

namespace ZenlaNor.Services
{
    public class ProjectItemService : BaseApi, IProjectItem
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getProjectItemsPath;
        private string _saveProjectItemsPath;

        /// <summary>
        /// Declared before the constructor but run from it through Initialize; fills both path
        /// fields in order.
        /// </summary>
        private async Task GetConfigAsync()
        {
            _getProjectItemsPath = await _configFetcher.GetAsync("GetProjectItems");
            _saveProjectItemsPath = await _configFetcher.GetAsync("SaveProjectItems");
        }

        private string GetProjectItemsPath => BaseUrl + _getProjectItemsPath;
        private string SaveProjectItemsPath => BaseUrl + _saveProjectItemsPath;

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        public ProjectItemService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            Initialize();
        }

        public async Task<ProjectItemsDto> GetProjectItemsAsync(long accountID, string accountKey)
        {
            try
            {
                var result = await GetClient().PostAsync<APIResponse<ProjectItemsDto>>(GetProjectItemsPath,
                new
                {
                    Id = accountID,
                    Key = accountKey,
                    DeviceInfo = Global.DeviceInfoJson
                });

                if (result.IsRemoteSuccess)
                    return result.Value != null ? (result.Value.Success ? result.Value.Data : null) : GetValueFromResponseSuccess(result.Content) ? result.Value.Data : null;
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        public async Task<bool> SaveProjectItemsAsync(long accountId, string accountKey, string customerReName, string projectReName, string taskReName, List<ProjectItem> items, bool shouldSaveSettingsOnly)
        {
            try
            {
                // The items are serialized to a JSON string and sent as a single property, so the
                // list travels as JSON text inside the JSON body rather than as a nested array.
                var body = new
                {
                    AccountID = accountId,
                    AccountKey = accountKey,
                    ItemsJson = JsonConvert.SerializeObject(items),
                    CustomerReName = customerReName,
                    ProjectReName = projectReName,
                    TaskReName = taskReName,
                    DeviceInfo = Global.DeviceInfoJson,
                    ShouldSaveSettingsOnly = shouldSaveSettingsOnly
                };

                var result = await GetClient().PostAsync<APIResponse<bool>>(SaveProjectItemsPath, body);

                // With an envelope, a true Success flag returns Data and a false one returns
                // Success itself, which is false. For example, Success true with Data false still
                // yields false. Without an envelope, the raw content check decides the result
                // directly.
                if (result.IsRemoteSuccess)
                    return result.Value != null ? (result.Value.Success ? result.Value.Data : result.Value.Success) : GetValueFromResponseSuccess(result.Content);
                return false;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return false;
            }
        }
    }
}
