/*
 * Loads app-wide settings for an account and the answer choices for signup questions, each from a
 * POST endpoint whose relative path the config fetcher supplies under a fixed key. The constructor
 * starts that lookup without awaiting it. Each request unwraps an APIResponse envelope and returns
 * Data only on success. It returns null on remote failure, on a false Success flag, or on any
 * caught exception, which is reported to App Center.
 */
using ZenlaNor.Api;
using ZenlaNor.Constants;
using Global = ZenlaNor.Helpers.Global;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.AppSettingService))]

namespace ZenlaNor.Services
{
    public class AppSettingService : BaseApi, IAppSetting
    {
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// GetConfigAsync sets these fields. Each property below adds the BaseUrl prefix on every
        /// read, so it always reflects the current BaseUrl.
        /// </summary>
        private string _appSettingsPath;
        private string _getSignupQuestionChoicesPath;

        private string GetAppSettingsPath => BaseUrl + _appSettingsPath;
        private string GetSignupQuestionChoicesPath => BaseUrl + _getSignupQuestionChoicesPath;

        public AppSettingService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            _appSettingsPath = await _configFetcher.GetAsync("GetAppSettings");
            _getSignupQuestionChoicesPath = await _configFetcher.GetAsync("GetSignupQuestionChoices");
        }

        /// <summary>
        /// The account is sent as Id and Key rather than the AccountId and AccountKey names used by
        /// the account settings request, together with the four role IDs passed in.
        /// </summary>
        public async Task<AppSetting> GetAppSettings(long accountId, string accountKey, long primaryAdmin, long additionalAdmin, long managerID, long employeeID)
        {
            try
            {
                var result = await GetClient().PostAsync<APIResponse<AppSetting>>(GetAppSettingsPath,
                new
                {
                    Id = accountId,
                    Key = accountKey,
                    DeviceInfo = Global.DeviceInfoJson,
                    PrimaryAdminId = primaryAdmin,
                    AdditionalAdminId = additionalAdmin,
                    ManagerId = managerID,
                    EmployeeId = employeeID
                });

                if (result.IsRemoteSuccess)
                    return result.Value != null ? (result.Value.Success ? result.Value.Data : null) : GetValueFromResponseSuccess(result.Content) ? result.Value.Data : null;
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Takes no arguments; the body carries only the device info JSON, so no account or session
        /// data is needed.
        /// </summary>
        public async Task<SignUpQuestionChoices> GetSignupQuestionChoices()
        {
            try
            {
                var result = await GetClient().PostAsync<APIResponse<SignUpQuestionChoices>>(GetSignupQuestionChoicesPath,
                new
                { 
                    DeviceInfo = Global.DeviceInfoJson,
                });

                if (result.IsRemoteSuccess)
                {
                    // Same unwrapping as the other requests, written as an if/else instead of a
                    // nested conditional.
                    if (result.Value != null)
                        return result.Value.Success ? result.Value.Data : null;
                    else
                        return GetValueFromResponseSuccess(result.Content) ? result.Value.Data : null;
                }
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }
    }
}
