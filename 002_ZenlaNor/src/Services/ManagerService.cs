/*
 * Handles manager records through the app's server: listing them, reading one, saving, deleting,
 * and checking whether an e-mail address is already in use. As in the other services, the class
 * registers with DependencyService and resolves an IConfigFetcher in the constructor. It then
 * starts fetching five endpoint paths without waiting. Each call joins BaseUrl with its path when
 * made and posts an anonymous body through the BaseApi helpers, always adding
 * Global.DeviceInfoJson. Only the e-mail check sends no account ID or key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.ManagerService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Managers: list, read, save, delete and e-mail checks against the app's server.
    /// </summary>
    public class ManagerService : BaseApi, IManager
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getAllManagersPath;
        private string _getManagerByIdPath;
        private string _saveManagerPath;
        private string _checkManagerEmailExistsPath;
        private string _deleteManagerPath;

        /// <summary>
        /// Evaluated on each read, so the fetched relative path is picked up as soon as it is
        /// assigned.
        /// </summary>
        private string GetAllManagersPath => BaseUrl + _getAllManagersPath;
        private string GetManagerByIdPath => BaseUrl + _getManagerByIdPath;
        private string SaveManagerPath => BaseUrl + _saveManagerPath;
        private string CheckManagerEmailExistsPath => BaseUrl + _checkManagerEmailExistsPath;
        private string DeleteManagerPath => BaseUrl + _deleteManagerPath;

        public ManagerService()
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
            // Fetched in this order, one at a time; if a fetch throws, the paths after it remain
            // null.
            _getAllManagersPath = await _configFetcher.GetAsync("GetAllManagers", false);
            _getManagerByIdPath = await _configFetcher.GetAsync("GetManagerById", false);
            _saveManagerPath = await _configFetcher.GetAsync("SaveManager", false);
            _checkManagerEmailExistsPath = await _configFetcher.GetAsync("CheckManagerEmailExists", false);
            _deleteManagerPath = await _configFetcher.GetAsync("DeleteManager", false);
        }

        public async Task<Managers> GetAllManagersAsync(long accountID, string accountKey)
        {
            // Only the account and key identify what to list; no filter is sent.
            return await PostForDataAsync<Managers>(GetAllManagersPath, () => new { AccountID = accountID, AccountKey = accountKey, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<Manager> GetManagerByIdAsync(long accountID, string accountKey, long managerid, string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId)
        {
            // Along with the manager ID, the current user's e-mail, role and support ID are sent.
            // currentUserRole goes in as the SELLATIXRole value itself, and how it appears in the
            // body is up to the serializer.
            return await PostForDataAsync<Manager>(GetManagerByIdPath, () => new { AccountID = accountID, AccountKey = accountKey, ManagerID = managerid, CurrentUserEmailAddress = currentUserEmailAddress, CurrentUserRole = currentUserRole, CurrentUserSupportId = currentUserSupportId, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SaveManagerAsync(long accountID, string accountKey, long managerId, string firstname, string lastname, string email, string password, string employeepermission, string timecardpermission, string mobilePhoneNumber, bool shouldSendEmailInvite, bool shouldSendTextInvite, bool allowPersonalEdit, bool isUnlinking, string unlinkingFromUsername)
        {
            // Every argument maps one to one onto a body field, and nothing is validated here.
            // Empty names, e-mail or password reach the helper as passed. isUnlinking and
            // unlinkingFromUsername are not checked against each other.
            return await PostForBoolAsync(SaveManagerPath, () => new
            {
                AccountID = accountID, AccountKey = accountKey, ManagerID = managerId, FirstName = firstname, LastName = lastname, Email = email, Password = password,
                EmployeePermission = employeepermission, TimeCardPermission = timecardpermission, MobilePhoneNumber = mobilePhoneNumber,
                ShouldSendEmailInvite = shouldSendEmailInvite, ShouldSendTextInvite = shouldSendTextInvite, AllowPersonalEdit = allowPersonalEdit,
                IsUnlinking = isUnlinking, UnlinkingFromUsername = unlinkingFromUsername, DeviceInfo = Global.DeviceInfoJson
            });
        }

        /// <summary>
        /// True when the address is taken; false also when the call failed.
        /// </summary>
        public async Task<bool> CheckManagerEmailExists(string email, string managerId)
        {
            // managerId is a string here, unlike the long used by the other calls, and goes into
            // the body as that string.
            return await PostForBoolAsync(CheckManagerEmailExistsPath, () => new { Email = email, ManagerID = managerId, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> DeleteManagerAsync(long accountId, string accountKey, long managerId, string firstName, string lastName)
        {
            // The first and last names travel alongside the manager ID, as passed; this method
            // does not compare them with any stored record.
            return await PostForBoolAsync(DeleteManagerPath, () => new { AccountID = accountId, AccountKey = accountKey, ManagerID = managerId, FirstName = firstName, LastName = lastName, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
