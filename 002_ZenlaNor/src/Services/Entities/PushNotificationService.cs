/*
 * Wraps the server's push-registration endpoints. The class registers itself with Xamarin's
 * DependencyService. Its constructor resolves an IConfigFetcher and starts loading four relative
 * endpoint paths from it. Each public call joins BaseUrl with one of those paths at the moment of
 * the call and posts an anonymous body through the BaseApi helpers. Every body carries
 * Global.DeviceInfoJson. The class does no checking of the arguments or the results itself, so
 * those depend on the helpers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
        /// <summary>
        /// Resolved once in the constructor; GetConfigAsync reads every endpoint path through it.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// Relative paths filled in by GetConfigAsync; each stays null, the default for a string
        /// field, until its own fetch completes.
        /// </summary>
        private string _getPushRegistrationIdOrRequestNewOnePath;
        private string _createOrUpdatePushRegistrationPath;
        private string _sendPushNotificationPath;
        private string _deletePushRegistrationPath;

        /// <summary>
        /// Built on every read rather than stored, so a path that arrives after construction is
        /// used by the next call with nothing to rebuild.
        /// </summary>
        private string GetPushRegistrationIdOrRequestNewOnePath => BaseUrl + _getPushRegistrationIdOrRequestNewOnePath;
        private string CreateOrUpdatePushRegistrationPath => BaseUrl + _createOrUpdatePushRegistrationPath;
        private string SendPushNotificationPath => BaseUrl + _sendPushNotificationPath;
        private string DeletePushRegistrationPath => BaseUrl + _deletePushRegistrationPath;

        public PushNotificationService()
        {
            // Assigned before Initialize starts, since GetConfigAsync uses this field straight
            // away.
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        /// <summary>
        /// Public so a caller can await it: once it completes, all four paths have been assigned.
        /// Calling it again fetches them anew and overwrites the fields.
        /// </summary>
        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            // The fetches run one after another, so while they are under way some calls may
            // already have a path and others not. If one fetch throws, the method ends and the
            // later paths stay unset.
            _getPushRegistrationIdOrRequestNewOnePath = await _configFetcher.GetAsync("GetPushRegistrationIdOrRequestNewOne", false);
            _createOrUpdatePushRegistrationPath = await _configFetcher.GetAsync("CreateOrUpdatePushRegistration", false);
            _sendPushNotificationPath = await _configFetcher.GetAsync("SendPushNotification", false);
            _deletePushRegistrationPath = await _configFetcher.GetAsync("DeletePushRegistration", false);
        }

        public async Task<GetPushRegistrationIDResponse> GetPushRegistrationIdOrRequestNewOne(long accountId, string accountKey, string handle)
        {
            // The body is handed over as a delegate, so its values, Global.DeviceInfoJson
            // included, are read whenever the helper invokes it rather than when this line runs.
            return await PostForDataAsync<GetPushRegistrationIDResponse>(GetPushRegistrationIdOrRequestNewOnePath, () => new { AccountID = accountId, AccountKey = accountKey, Handle = handle, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> CreateOrUpdatePushRegistration(long accountId, string accountKey, string userRole, string registrationID, long additionalAdminID, long managerID, long employeeID, DeviceRegistration deviceRegistration)
        {
            // The anonymous type's property names, such as AccountID for accountId, name the
            // body's fields; renaming a parameter does not change them.
            return await PostForBoolAsync(CreateOrUpdatePushRegistrationPath, () => new { AccountID = accountId, AccountKey = accountKey, UserRole = userRole, RegistrationID = registrationID, AdditionalAdminID = additionalAdminID, ManagerID = managerID, EmployeeID = employeeID, DeviceRegistration = deviceRegistration, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SendPushNotification(long accountId, string accountKey, string title, string message, List<string> tags)
        {
            // The tag list is passed as given; a null or empty list is not checked here.
            return await PostForBoolAsync(SendPushNotificationPath, () => new { AccountID = accountId, AccountKey = accountKey, Title = title, Message = message, Tags = tags, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> DeletePushRegistration(long accountId, string accountKey, string registrationID)
        {
            // The registration ID is sent as given; an empty one is not rejected here.
            return await PostForBoolAsync(DeletePushRegistrationPath, () => new { AccountID = accountId, AccountKey = accountKey, RegistrationID = registrationID, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
