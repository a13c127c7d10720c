/*
 * Sends administrator requests to the server. The constructor starts loading six endpoint paths
 * from the config fetcher, and each path property joins BaseUrl with its loaded path at the moment
 * it is read. Each public method builds its request body as an anonymous object, always including
 * DeviceInfo from Global.DeviceInfoJson, and hands it with the URL to a BaseApi helper.
 * PostForDataAsync yields the type named in its type argument, and PostForBoolAsync yields a bool.
 * The class is registered with Xamarin's DependencyService through the assembly attribute.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.AdministratorService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Administrators: list, read, save, delete and e-mail checks against the app's server.
    /// </summary>
    public class AdministratorService : BaseApi, IAdministrator
    {
        /// <summary>
        /// Resolved once in the constructor and used only by GetConfigAsync.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// Each path is null until GetConfigAsync fills it in. They are set one at a time, so for a
        /// while some may be loaded and others not.
        /// </summary>
        private string _getAllAdministratorPath;
        private string _getAdministratorByIdPath;
        private string _saveAdministratorByIdPath;
        private string _sendEmailAdministratorPath;
        private string _checkAdministratorEmailExistPath;
        private string _deleteAdministratorByIdPath;

        /// <summary>
        /// Computed on each read rather than stored, so a path loaded after construction, or a
        /// changed BaseUrl, takes effect on the next call.
        /// </summary>
        private string GetAllAdministratorPath => BaseUrl + _getAllAdministratorPath;
        private string GetAdministratorByIdPath => BaseUrl + _getAdministratorByIdPath;
        private string SaveAdministratorByIdPath => BaseUrl + _saveAdministratorByIdPath;
        private string SendEmailAdministratorPath => BaseUrl + _sendEmailAdministratorPath;
        private string CheckAdministratorEmailExistPath => BaseUrl + _checkAdministratorEmailExistPath;
        private string DeleteAdministratorByIdPath => BaseUrl + _deleteAdministratorByIdPath;

        public AdministratorService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        /// <summary>
        /// Public, so a caller can await it to be sure every path is loaded; each call fetches all
        /// six paths again.
        /// </summary>
        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            // The fetches run one after another. If one throws, the paths after it keep their
            // previous value, which is null on the first load.
            _getAllAdministratorPath = await _configFetcher.GetAsync("GetAllAdministrator", false);
            _getAdministratorByIdPath = await _configFetcher.GetAsync("GetAdministratorById", false);
            _saveAdministratorByIdPath = await _configFetcher.GetAsync("SaveAdministratorById", false);
            _sendEmailAdministratorPath = await _configFetcher.GetAsync("SendEmailAdministrator", false);
            _checkAdministratorEmailExistPath = await _configFetcher.GetAsync("CheckAdministratorEmailExist", false);
            _deleteAdministratorByIdPath = await _configFetcher.GetAsync("DeleteAdministratorById", false);
        }

        public async Task<Administrators> GetAllAdministratorAsync(long accountID, string accountKey)
        {
            // The body is passed as a lambda, so its values, including Global.DeviceInfoJson, are
            // read each time BaseApi invokes it.
            return await PostForDataAsync<Administrators>(GetAllAdministratorPath, () => new { AccountID = accountID, AccountKey = accountKey, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<Administrator> GetAdministratorByIdAsync(long accountID, string accountKey, long administratorID, string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId)
        {
            // The caller's own e-mail, role and support id travel with the request, beside the id
            // of the administrator being fetched.
            return await PostForDataAsync<Administrator>(GetAdministratorByIdPath, () => new { AccountID = accountID, AccountKey = accountKey, AdministratorID = administratorID, CurrentUserEmailAddress = currentUserEmailAddress, CurrentUserRole = currentUserRole, CurrentUserSupportId = currentUserSupportId, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SaveAdministratorByIdAsync(long accountID, string accountKey, long administratorID, string firstName, string lastName, string emailAddress,
           string password, string mobilePhone, bool shouldSendEmailInvite, bool shouldSendTextInvite, bool allowPersonalEdit, bool isUnlinking, string unlinkingFromUsername)
        {
            // Each argument is sent under its own name in PascalCase; the password and unlinking
            // values go as given, with no checking in this method.
            return await PostForBoolAsync(SaveAdministratorByIdPath, () => new
            {
                AccountID = accountID, AccountKey = accountKey, AdministratorID = administratorID, FirstName = firstName, LastName = lastName, EmailAddress = emailAddress,
                Password = password, MobilePhone = mobilePhone, ShouldSendEmailInvite = shouldSendEmailInvite, ShouldSendTextInvite = shouldSendTextInvite,
                AllowPersonalEdit = allowPersonalEdit, IsUnlinking = isUnlinking, UnlinkingFromUsername = unlinkingFromUsername, DeviceInfo = Global.DeviceInfoJson
            });
        }

        public async Task<bool> SendEmailAdministratorAsync(long accountID, string accountKey, string name, string emailAddress, string mobilePhone, string subject, string details)
        {
            return await PostForBoolAsync(SendEmailAdministratorPath, () => new { AccountID = accountID, AccountKey = accountKey, Name = name, EmailAddress = emailAddress, MobilePhone = mobilePhone, Subject = subject, Details = details, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// True when the address is taken; false also when the call failed.
        /// </summary>
        public async Task<bool> CheckAdministratorEmailExist(string administratorID, string administratorEmail)
        {
            // Unlike the other calls, this body has no AccountID or AccountKey, and the
            // administrator id is passed as text.
            return await PostForBoolAsync(CheckAdministratorEmailExistPath, () => new { AdministratorID = administratorID, AdministratorEmail = administratorEmail, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> DeleteAdministratorByIdAsync(long accountId, string accountKey, long administratorId)
        {
            // Sent under the same AccountID, AccountKey and AdministratorID names as the read
            // call, although the parameters here are spelled accountId and administratorId.
            return await PostForBoolAsync(DeleteAdministratorByIdPath, () => new { AccountID = accountId, AccountKey = accountKey, AdministratorID = administratorId, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
