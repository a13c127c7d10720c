/*
 * Builds the request body for each conversation and message call and posts it through BaseApi to a
 * path read from configuration. The constructor gets the config fetcher from DependencyService and
 * starts fetching the ten path suffixes. Each public call joins BaseUrl with its suffix at the
 * moment of the call. It then hands BaseApi a factory for an anonymous body carrying the account
 * ID and key, the IDs the call needs and Global.DeviceInfoJson. Calls that return records go
 * through PostForDataAsync, and those that return only success go through PostForBoolAsync; the
 * path fields are the only state, written by each Initialize run and read by every call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.MessagingService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Conversations and their messages against the app's server; the real-time side is ChatService.
    /// </summary>
    public class MessagingService : BaseApi, IMessaging
    {
        /// <summary>
        /// Resolved once in the constructor; GetConfigAsync reads every path suffix through it.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// Path suffixes as returned by the config fetcher for the matching key; each is null until
        /// GetConfigAsync has reached that key.
        /// </summary>
        private string _getConversationsPath;
        private string _saveConversationPath;
        private string _getConversationUsersPath;
        private string _saveConversationUsersPath;
        private string _getConversationUserDetailsPath;
        private string _getConversationMessagesPath;
        private string _getConversationMessagesPagePath;
        private string _updateConversationReadPath;
        private string _saveConversationMessagePath;
        private string _getUniqueUserIdPath;

        /// <summary>
        /// Recomputed on every read, so a call picks up a suffix as soon as GetConfigAsync stores
        /// it. No separator is inserted: with BaseUrl "B/" and suffix "GetConversations" the result
        /// is "B/GetConversations", so the slash must come from one of the two parts.
        /// </summary>
        private string GetConversationsPath => BaseUrl + _getConversationsPath;
        private string SaveConversationPath => BaseUrl + _saveConversationPath;
        private string GetConversationUsersPath => BaseUrl + _getConversationUsersPath;
        private string SaveConversationUsersPath => BaseUrl + _saveConversationUsersPath;
        private string GetConversationUserDetailsPath => BaseUrl + _getConversationUserDetailsPath;
        private string GetConversationMessagesPath => BaseUrl + _getConversationMessagesPath;
        private string GetConversationMessagesPagePath => BaseUrl + _getConversationMessagesPagePath;
        private string UpdateConversationReadPath => BaseUrl + _updateConversationReadPath;
        private string SaveConversationMessagePath => BaseUrl + _saveConversationMessagePath;
        private string GetUniqueUserIdPath => BaseUrl + _getUniqueUserIdPath;

        public MessagingService()
        {
            // Must be assigned before Initialize runs, since GetConfigAsync uses it on its first
            // await.
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        /// <summary>
        /// Public, so calling it again re-reads all ten suffixes and overwrites the fields.
        /// </summary>
        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            // The keys are fetched one after another, not together. An early call can find the
            // first suffixes set and the later ones still null, and if a fetch throws, every field
            // after it stays unset.
            _getConversationsPath = await _configFetcher.GetAsync("GetConversations", false);
            _saveConversationPath = await _configFetcher.GetAsync("SaveConversation", false);
            _getConversationUsersPath = await _configFetcher.GetAsync("GetConversationUsers", false);
            _saveConversationUsersPath = await _configFetcher.GetAsync("SaveConversationUsers", false);
            _getConversationUserDetailsPath = await _configFetcher.GetAsync("GetConversationUserDetails", false);
            _getConversationMessagesPath = await _configFetcher.GetAsync("GetConversationMessages", false);
            _getConversationMessagesPagePath = await _configFetcher.GetAsync("GetConversationMessagesPage", false);
            _updateConversationReadPath = await _configFetcher.GetAsync("UpdateConversationRead", false);
            _saveConversationMessagePath = await _configFetcher.GetAsync("SaveConversationMessage", false);
            _getUniqueUserIdPath = await _configFetcher.GetAsync("GetUniqueUserId", false);
        }

        /// <summary>
        /// Each body is built by a lambda rather than passed as an object, so its values,
        /// Global.DeviceInfoJson included, are read when BaseApi invokes the factory, not when the
        /// method is entered. The caller's identity travels as four IDs, AccountUserID,
        /// AdministratorID, ManagerID and EmployeeID, alongside the account ID and key.
        /// </summary>
        public async Task<List<Conversation>> GetConversations(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID)
        {
            return await PostForDataAsync<List<Conversation>>(GetConversationsPath, () => new { AccountID = accountID, AccountKey = accountKey, AccountUserID = accountUserID, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// The first of the conversation's users is its creator.
        /// </summary>
        public async Task<Conversation> SaveConversation(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, Conversation conversation)
        {
            return await PostForDataAsync<Conversation>(SaveConversationPath, () => new { AccountID = accountID, AccountKey = accountKey, AccountUserID = accountUserID, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, Conversation = conversation, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// Only the account and the conversation identify this request; no user or role IDs are
        /// sent.
        /// </summary>
        public async Task<List<ConversationUser>> GetConversationUsers(long accountID, string accountKey, long conversationID)
        {
            return await PostForDataAsync<List<ConversationUser>>(GetConversationUsersPath, () => new { AccountID = accountID, AccountKey = accountKey, ConversationID = conversationID, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SaveConversationUsersAsync(long accountID, string accountKey, List<ConversationUser> conversationUsers)
        {
            // The whole list is sent in one body under ConversationUsers, and a single bool comes
            // back for the list as a whole.
            return await PostForBoolAsync(SaveConversationUsersPath, () => new { AccountID = accountID, AccountKey = accountKey, ConversationUsers = conversationUsers, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<ConversationUser> GetConversationUserDetails(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, long conversationID)
        {
            // Sends the same identity IDs as GetConversations plus ConversationID, and a single
            // ConversationUser comes back rather than a list.
            return await PostForDataAsync<ConversationUser>(GetConversationUserDetailsPath, () => new { AccountID = accountID, AccountKey = accountKey, AccountUserID = accountUserID, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, ConversationID = conversationID, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<List<ConversationMessage>> GetConversationMessages(long accountID, string accountKey, long conversationID, long accountUserID, long administratorID, long managerID, long employeeID)
        {
            return await PostForDataAsync<List<ConversationMessage>>(GetConversationMessagesPath, () => new { AccountID = accountID, AccountKey = accountKey, ConversationID = conversationID, AccountUserID = accountUserID, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// Sends the same fields as GetConversationMessages plus ConversationMessageID, which is
        /// the only field that tells one page request from another for the same conversation.
        /// </summary>
        public async Task<List<ConversationMessage>> GetConversationMessagesPage(long accountID, string accountKey, long conversationID, long conversationMessageID, long accountUserID, long administratorID, long managerID, long employeeID)
        {
            return await PostForDataAsync<List<ConversationMessage>>(GetConversationMessagesPagePath, () => new { AccountID = accountID, AccountKey = accountKey, ConversationID = conversationID, ConversationMessageID = conversationMessageID, AccountUserID = accountUserID, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// Returns only a success flag; the body carries the same IDs as
        /// GetConversationUserDetails.
        /// </summary>
        public async Task<bool> UpdateConversationRead(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, long conversationID)
        {
            return await PostForBoolAsync(UpdateConversationReadPath, () => new { AccountID = accountID, AccountKey = accountKey, AccountUserID = accountUserID, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, ConversationID = conversationID, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SaveConversationMessage(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, long conversationID, string message, string currentUserUniqueid, List<ConversationUser> conversationUsers, string pushNotificationtitle, string pushNotificationBody)
        {
            // The anonymous object's property names, not the parameter names, label each value:
            // currentUserUniqueid goes out as CurrentUserUniqueId and pushNotificationtitle as
            // PushNotificationTitle. The push title and body and the ConversationUser list travel
            // in the same request as the message text.
            return await PostForBoolAsync(SaveConversationMessagePath, () => new
            {
                AccountID = accountID, AccountKey = accountKey, AccountUserID = accountUserID, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, ConversationID = conversationID, Message = message,
                CurrentUserUniqueId = currentUserUniqueid, ConversationUsers = conversationUsers,
                PushNotificationTitle = pushNotificationtitle, PushNotificationBody = pushNotificationBody, DeviceInfo = Global.DeviceInfoJson
            });
        }

        public async Task<string> GetUniqueUserId(long accountID, string accountKey, long administratorID, long managerID, long employeeID)
        {
            // Unlike the other calls that carry role IDs, no AccountUserID is sent, and the result
            // is a bare string rather than an entity.
            return await PostForDataAsync<string>(GetUniqueUserIdPath, () => new { AccountID = accountID, AccountKey = accountKey, AdministratorID = administratorID, ManagerID = managerID, EmployeeID = employeeID, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
