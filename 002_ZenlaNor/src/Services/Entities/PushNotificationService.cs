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

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.PushNotificationService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Push registrations per device against the app's server.
    /// </summary>
    public class PushNotificationService : BaseApi, IPushNotification
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getPushRegistrationIdOrRequestNewOnePath;
        private string _createOrUpdatePushRegistrationPath;
        private string _sendPushNotificationPath;
        private string _deletePushRegistrationPath;

        private string GetPushRegistrationIdOrRequestNewOnePath => BaseUrl + _getPushRegistrationIdOrRequestNewOnePath;
        private string CreateOrUpdatePushRegistrationPath => BaseUrl + _createOrUpdatePushRegistrationPath;
        private string SendPushNotificationPath => BaseUrl + _sendPushNotificationPath;
        private string DeletePushRegistrationPath => BaseUrl + _deletePushRegistrationPath;

        public PushNotificationService()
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
            _getPushRegistrationIdOrRequestNewOnePath = await _configFetcher.GetAsync("GetPushRegistrationIdOrRequestNewOne", false);
            _createOrUpdatePushRegistrationPath = await _configFetcher.GetAsync("CreateOrUpdatePushRegistration", false);
            _sendPushNotificationPath = await _configFetcher.GetAsync("SendPushNotification", false);
            _deletePushRegistrationPath = await _configFetcher.GetAsync("DeletePushRegistration", false);
        }

        public async Task<GetPushRegistrationIDResponse> GetPushRegistrationIdOrRequestNewOne(long accountId, string accountKey, string handle)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<GetPushRegistrationIDResponse>>(GetPushRegistrationIdOrRequestNewOnePath, new { AccountID = accountId, AccountKey = accountKey, Handle = handle, DeviceInfo = Global.DeviceInfoJson });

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

        public async Task<bool> CreateOrUpdatePushRegistration(long accountId, string accountKey, string userRole, string registrationID, long additionalAdminID, long managerID, long employeeID, DeviceRegistration deviceRegistration)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(CreateOrUpdatePushRegistrationPath, new { AccountID = accountId, AccountKey = accountKey, UserRole = userRole, RegistrationID = registrationID, AdditionalAdminID = additionalAdminID, ManagerID = managerID, EmployeeID = employeeID, DeviceRegistration = deviceRegistration, DeviceInfo = Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    var success = GetValueFromResponseSuccess(response.Content);
                    return success ? GetValuefromResponse(response.Content) : success;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }

        public async Task<bool> SendPushNotification(long accountId, string accountKey, string title, string message, List<string> tags)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(SendPushNotificationPath, new { AccountID = accountId, AccountKey = accountKey, Title = title, Message = message, Tags = tags, DeviceInfo = Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    var success = GetValueFromResponseSuccess(response.Content);
                    return success ? GetValuefromResponse(response.Content) : success;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }

        public async Task<bool> DeletePushRegistration(long accountId, string accountKey, string registrationID)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(DeletePushRegistrationPath, new { AccountID = accountId, AccountKey = accountKey, RegistrationID = registrationID, DeviceInfo = Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    var success = GetValueFromResponseSuccess(response.Content);
                    return success ? GetValuefromResponse(response.Content) : success;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }
    }
}
