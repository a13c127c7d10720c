/*
 * Fetches and saves an account's settings through two POST endpoints, each at a relative path
 * looked up by config key and appended to BaseUrl. The constructor starts that lookup without
 * awaiting it, so the path fields stay null until both GetAsync calls finish; awaiting Initialize
 * is the way to be sure they are set. Both requests post an anonymous body that carries the device
 * info JSON and unwrap an APIResponse envelope. Any failure, including a caught exception, becomes
 * a null result that callers cannot tell apart from a rejected request.
 */
using ZenlaNor.Api;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZenlaNor.Models.Entities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Constants;
using Global = ZenlaNor.Helpers.Global;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.AccountSettingService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// The assembly attribute above registers this class with the Xamarin.Forms DependencyService,
    /// so it can be resolved through IAccountSetting instead of being constructed directly.
    /// </summary>
    public class AccountSettingService : BaseApi, IAccountSetting
    {
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// GetConfigAsync fills these relative paths. While a field is still null, its property
        /// below yields BaseUrl alone, because C# string concatenation treats null as empty.
        /// </summary>
        private string _getSettingsPath;
        private string _saveSettingsPath;
        private string GetSettingsPath => BaseUrl + _getSettingsPath;
        private string SaveSettingsPath => BaseUrl + _saveSettingsPath;

        public AccountSettingService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited: the constructor returns while the two config lookups are still running.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            // The lookups run one after the other, so the save path is set only after the get
            // path.
            _getSettingsPath = await _configFetcher.GetAsync("GetSettings");
            _saveSettingsPath = await _configFetcher.GetAsync("SaveSettings");
        }

        public async Task<AccountSetting> GetSettings(long accountId, string accountKey, string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId)
        {
            try
            {
                var result = await GetClient().PostAsync<APIResponse<AccountSetting>>(GetSettingsPath,
                new
                {
                    CurrentUserEmailAddress = currentUserEmailAddress,
                    CurrentUserRole = currentUserRole,
                    CurrentUserSupportId=currentUserSupportId,
                    AccountId = accountId,
                    AccountKey = accountKey,
                    DeviceInfo = Global.DeviceInfoJson
                });

                // A populated envelope yields Data only when its Success flag is true and null
                // otherwise. When nothing was deserialized, the raw content is checked instead
                // with GetValueFromResponseSuccess from BaseApi.
                if (result.IsRemoteSuccess)
                    return result.Value != null ? (result.Value.Success ? result.Value.Data : null) : GetValueFromResponseSuccess(result.Content) ? result.Value.Data : null;
                return null;
            }
            catch (Exception e)
            {
                // Any exception, whether from the network or from parsing, is reported to App
                // Center and mapped to null, the same value as a rejected request.
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// signupPurpose and employeeCount default to empty strings, so callers that have no signup
        /// details can leave them out.
        /// </summary>
        public async Task<AccountSetting> SaveSettingAsync(long accountId, string accountKey, string localUTCOffset,
            string payPeriodType, string payPeriodFirstStartDay, string payPeriodSecondStartDay, string payPeriodStartDate,
            string payPeriodStartDayOfWorkWeek, string punchRounding, string auditTrail, string email, string password, string companyName,
            long employeePID, long managerPID, long additionalAdminPID, string userName, bool allowPersonalEdit,bool isUnlinking, string unlinkingFromUsername, 
            string signupPurpose="", string employeeCount="")
        {
            try
            {
                // The current user's email comes from SettingHelper.SessionData at call time, not
                // from a parameter. If SessionData is null, the resulting exception is caught and
                // null is returned.
                var result = await GetClient().PostAsync<APIResponse<AccountSetting>>(SaveSettingsPath,
                new
                {
                    Email = email,
                    Password = password,
                    AccountID = accountId,
                    AccountKey = accountKey,
                    LocalUTCOffset = localUTCOffset,
                    PayPeriodType = payPeriodType,
                    PayPeriodFirstStartDay = payPeriodFirstStartDay,
                    PayPeriodSecondStartDay = payPeriodSecondStartDay,
                    PayPeriodStartDate = payPeriodStartDate,
                    PayPeriodStartDayOfWorkWeek = payPeriodStartDayOfWorkWeek,
                    PunchRounding = punchRounding,
                    AuditTrail = auditTrail,
                    CompanyName = companyName,
                    EmployeePID = employeePID,
                    ManagerPID = managerPID,
                    AdditionalAdminPID = additionalAdminPID,
                    UserName = userName,
                    AllowPersonalEdit = allowPersonalEdit,
                    CurrentUserEmailAddress=SettingHelper.SessionData.Email,
                    IsUnlinking =  isUnlinking,
                    UnlinkingFromUsername = unlinkingFromUsername,
                    DeviceInfo = Global.DeviceInfoJson,
                    SignupPurpose=signupPurpose,
                    EmployeeCount=employeeCount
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
    }
}
