/*
 * Sends mobile event log entries to the remote API and registers itself with DependencyService as
 * the IEventLog implementation. The constructor starts an Initialize that is not awaited and
 * fetches the SaveMobileEventLog path from the config fetcher. LogEventAsync builds an EventLog
 * from the first entry of SettingHelper.AccountAuthData plus the current UTC time and hands it to
 * SaveEventLogAsync. SaveEventLogAsync posts the entry with DeviceInfo and reports only the
 * envelope's Success flag.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.EventLogService))]

namespace ZenlaNor.Services.Entities
{
    public class EventLogService : BaseApi, IEventLog
    {
        private readonly IConfigFetcher _configFetcher;

        private string _saveMobileEventLogPath;
        /// <summary>
        /// Until GetConfigAsync has set the field, this property yields BaseUrl alone.
        /// </summary>
        public string SaveMobileEventLogPath => BaseUrl + _saveMobileEventLogPath;

        public EventLogService()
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
            _saveMobileEventLogPath = await _configFetcher.GetAsync("SaveMobileEventLog");
        }

        /// <summary>
        /// Reads identity only from AccountAuthData[0]. If that list is null or empty, or a
        /// Convert.ToInt64 call cannot parse a field, the exception is caught and reported and no
        /// log is sent. The boolean from SaveEventLogAsync is discarded, so callers never learn
        /// whether delivery succeeded.
        /// </summary>
        public async Task LogEventAsync(string title, string body, string logTablesList)
        {
            try
            {
                long accountID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                long employeePID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                long managerPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                long additionalAdminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                string userName = SettingHelper.AccountAuthData[0].UserName;
                string userRole = SettingHelper.AccountAuthData[0].UserRole;
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                // DeviceDateTime is stamped with DateTime.UtcNow when the entry is built, so it
                // carries the device clock in UTC rather than the time the server receives it.
                EventLog eventLog = new EventLog
                {
                    AccountID = accountID,
                    AccountKey = accountKey,
                    EmployeePID = employeePID,
                    ManagerPID = managerPID,
                    AdditionalAdminPID = additionalAdminPID,
                    UserName = userName,
                    UserRole = userRole,
                    DeviceDateTime = DateTime.UtcNow,
                    LogTablesList = logTablesList,
                    Title = title,
                    Body = body
                };

                await SaveEventLogAsync(eventLog);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns the envelope's Success flag and ignores Data. In the Content fallback, the
        /// BaseApi success helper decides instead.
        /// </summary>
        public async Task<bool> SaveEventLogAsync(EventLog eventLog)
        {
            try
            {

                var response = await GetClient().PostAsync<APIResponse<bool>>(SaveMobileEventLogPath, new
                {
                    AccountID = eventLog.AccountID,
                    AccountKey = eventLog.AccountKey,
                    EmployeePID = eventLog.EmployeePID,
                    ManagerPID = eventLog.ManagerPID,
                    AdditionalAdminPID = eventLog.AdditionalAdminPID,
                    UserName = eventLog.UserName,
                    UserRole = eventLog.UserRole,
                    LogTablesList = eventLog.LogTablesList,
                    DeviceDateTime = eventLog.DeviceDateTime,
                    Title = eventLog.Title,
                    Body = eventLog.Body,
                    DeviceInfo = Global.DeviceInfoJson
                });


                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success;
                    }
                    return GetValueFromResponseSuccess(response.Content);
                }
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }
    }
}
