/*
 * Sends an email invite through one configured endpoint. The path is read from the config fetcher
 * when the service is created and joined onto BaseUrl at call time. The request posts the account
 * ID and key, device info JSON, and the email address, first name, user name, password and role. A
 * failed remote call or a caught exception gives false, and the exception is reported to App
 * Center Crashes.
 */
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.EmailService))]

namespace ZenlaNor.Services.Entities
{
    public class EmailService : BaseApi, IEmail
    {
        private readonly IConfigFetcher _configFetcher;
        private string _sendEmailInvitePath;

        string SendEmailInvitePath => BaseUrl + _sendEmailInvitePath;

        public EmailService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Initialize is not awaited, so SendEmailInvitePath is BaseUrl alone until the lookup
            // completes.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            _sendEmailInvitePath = await _configFetcher.GetAsync("SendEmailInvite", false);
        }

        public async Task<bool> SendEmailInviteAsync(long accountID, string accountKey, string emailAddress, string firstName, string userName, string password, string userRole)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(SendEmailInvitePath, new { AccountID = accountID, AccountKey = accountKey, DeviceInfo = Global.DeviceInfoJson, emailaddress = emailAddress, FirstName = firstName, UserName = userName, Password = password, UserRole = userRole });

                if (response.IsRemoteSuccess)
                {
                    //Handling response if compatabilty issue.
                    if (response.Value != null)
                    {
                        // The result is the payload's Data value as the server returned it.
                        return response.Value.Data;
                    }
                    else
                    {
                        return GetValueFromResponseSuccess(response.Content);
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            return false;
        }
    }
}
