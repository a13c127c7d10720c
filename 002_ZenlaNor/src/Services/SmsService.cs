using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.SmsService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Asks the app's server to text an invite with the sign-in details.
    /// </summary>
    public class SmsService : BaseApi, ISMS
    {
        private readonly IConfigFetcher _configFetcher;
        private string _sendTextInvitePath;

        private string SendTextInvitePath => BaseUrl + _sendTextInvitePath;

        public SmsService()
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
            _sendTextInvitePath = await _configFetcher.GetAsync("SendTextInvite", false);
        }

        public async Task<bool> SendTextInviteAsync(long accountID, string accountKey, long employeeID, string mobilePhoneNumber, string signedInUserName, string firstName, string userNameOrEmail, string password, string userRole)
        {
            return await PostForBoolAsync(SendTextInvitePath, () => new { AccountID = accountID, AccountKey = accountKey, EmployeeID = employeeID, MobilePhoneNumber = mobilePhoneNumber, SignedInUserName = signedInUserName, FirstName = firstName, UserNameOrEmail = userNameOrEmail, Password = password, UserRole = userRole, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
