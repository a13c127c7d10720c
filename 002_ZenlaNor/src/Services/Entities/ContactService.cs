using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.ContactService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Sends a contact-us request to the app's server.
    /// </summary>
    public class ContactService : BaseApi, IContact
    {
        private readonly IConfigFetcher _configFetcher;
        private string _saveContactUsPath;

        private string SaveContactUsPath => BaseUrl + _saveContactUsPath;

        public ContactService()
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
            _saveContactUsPath = await _configFetcher.GetAsync("SaveContactUs", false);
        }

        public async Task<bool> SaveContactUSAsync(long accountId, string accountKey, string name, string email, string phone, string subject, string details, string issueType)
        {
            return await PostForBoolAsync(SaveContactUsPath, () => new { AccountID = accountId, AccountKey = accountKey, Name = name, Email = email, Phone = phone, Subject = subject, Details = details, IssueType = issueType, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
