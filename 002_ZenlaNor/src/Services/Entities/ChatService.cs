/*
 * Keeps three separate SignalR connections, each with its own hub proxy: one for a single
 * conversation, one for conversation-list updates and one for dashboard updates. Each Create
 * method stops that kind's old connection, builds a new one, attaches its handlers and then starts
 * it. JoinConversation, RegisterForConversationUpdates and SendUpdateNotification rebuild their
 * connection when it is not connected before they invoke the hub. The conversation GUID and the
 * two flags carry state between these calls. StopHubConnection and Dispose tear all three
 * connections down.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNor.Api;
using ZenlaNor.Events;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.ChatService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Real-time chat through ASP.NET SignalR 2 hubs at the address the app settings give
    /// (AppSetting.ChatHubUrl, kept in SettingHelper.ChatHubUrl; used as the full endpoint, no
    /// "/signalr" is added). Nothing connects while that address is empty.
    /// Hubs, the methods the app invokes and the events it listens to:
    ///   ConversationHub:   JoinConversation(conversationGuid, ConversationUser), SendMessage(conversationGuid, ConversationMessage, ConversationUser)
    ///                      events NewMessage(ConversationMessage), UsersJoined(List&lt;ConversationUser&gt;)
    ///   MessageUpdatesHub: RegisterForConversationUpdates(uniqueUserId), SendUpdateNotification(List&lt;uniqueUserId&gt;, Conversation or null)
    ///                      event ConversationUpdated(Conversation)
    ///   DashboardHub:      RegisterForDashboardUpdates(accountId)
    ///                      event DashboardDataUpdate(any JSON, e.g. the RealtimeDataChangeType)
    /// Events are raised on the connection's thread.
    /// </summary>
    public class ChatService : IChat
    {
        /// <summary>
        /// These names must match the server's hub names, because CreateHubProxy binds a proxy by
        /// name.
        /// </summary>
        public const string ConversationHubName = "ConversationHub";
        public const string MessageUpdatesHubName = "MessageUpdatesHub";
        public const string DashboardHubName = "DashboardHub";

        /// <summary>
        /// Each connection is paired with the proxy made from it. A proxy is only usable while its
        /// own connection is started.
        /// </summary>
        private HubConnection _conversationConnection;
        private IHubProxy _conversationHub;
        private HubConnection _updatesConnection;
        private IHubProxy _updatesHub;
        private HubConnection _dashboardConnection;
        private IHubProxy _dashboardHub;
        /// <summary>
        /// Kept so that JoinConversation and SendMessage can reach the same conversation later, and
        /// so that JoinConversation can rebuild a dropped connection for it.
        /// </summary>
        private string _conversationGuid;

        public event EventHandler<NewMessageEventArgs> NewMessage;
        public event EventHandler<UsersJoinedEventArgs> UsersJoined;
        public event EventHandler<ConversationUpdateEventArgs> ConversationUpdated;
        public event EventHandler<ChatHubStatusChangedEventArgs> ChatHubStatusChanged;
        public event EventHandler<DashboardUpdateEventArgs> DashboardDataUpdate;

        /// <summary>
        /// Reflects only the conversation connection; the updates connection has its own private
        /// check and the dashboard connection has none.
        /// </summary>
        public bool IsConnected => _conversationConnection?.State == ConnectionState.Connected;

        /// <summary>
        /// True only once a JoinConversation invoke has completed on the current conversation
        /// connection. Replacing or stopping that connection sets it back to false.
        /// </summary>
        public bool HasJoinedConversation { get; private set; }

        /// <summary>
        /// True only once RegisterForConversationUpdates has invoked the hub. A connection rebuilt
        /// by SendUpdateNotification leaves it false.
        /// </summary>
        public bool IsGettingConversationUpdates { get; private set; }

        public async Task CreateConnection(string conversationGuid)
        {
            try
            {
                // The old connection is stopped first so that its handlers stop raising NewMessage
                // for the previous conversation. The ref call also nulls the field.
                StopConnection(ref _conversationConnection);
                HasJoinedConversation = false;
                // Stored before any connection is attempted, so the GUID is kept even when no hub
                // address is set.
                _conversationGuid = conversationGuid;

                _conversationConnection = NewConnection();
                if (_conversationConnection == null)
                    return;

                // The proxy and its On handlers must exist before Start, since a SignalR 2 client
                // only subscribes to hubs that were set up before it started.
                _conversationHub = _conversationConnection.CreateHubProxy(ConversationHubName);
                _conversationHub.On<ConversationMessage>("NewMessage", message => NewMessage?.Invoke(this, new NewMessageEventArgs(message)));
                _conversationHub.On<List<ConversationUser>>("UsersJoined", users => UsersJoined?.Invoke(this, new UsersJoinedEventArgs(users)));

                // If Start throws, the catch below handles it. The connection stays in the field
                // without being connected, so IsConnected is false and a later JoinConversation
                // rebuilds it.
                await _conversationConnection.Start();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task CreateConversationUpdatesConnection()
        {
            try
            {
                StopConnection(ref _updatesConnection);
                // The registration was made over the connection being replaced, so it is no longer
                // in force.
                IsGettingConversationUpdates = false;

                _updatesConnection = NewConnection();
                if (_updatesConnection == null)
                    return;

                _updatesHub = _updatesConnection.CreateHubProxy(MessageUpdatesHubName);
                _updatesHub.On<Conversation>("ConversationUpdated", conversation => ConversationUpdated?.Invoke(this, new ConversationUpdateEventArgs(conversation)));

                await _updatesConnection.Start();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Connects and registers for the signed-in account's dashboard updates.
        /// </summary>
        public async Task CreateDashboardUpdatesConnection()
        {
            try
            {
                StopConnection(ref _dashboardConnection);

                _dashboardConnection = NewConnection();
                if (_dashboardConnection == null)
                    return;

                _dashboardHub = _dashboardConnection.CreateHubProxy(DashboardHubName);
                // Taking the payload as JToken lets any JSON shape bind. It is passed on as
                // compact text, so {"a": 1} arrives as {"a":1}, and a null payload arrives as
                // null.
                _dashboardHub.On<JToken>("DashboardDataUpdate", data => DashboardDataUpdate?.Invoke(this, new DashboardUpdateEventArgs(data?.ToString(Formatting.None))));

                await _dashboardConnection.Start();

                long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                // Registration needs a started connection, so it comes after Start. If
                // AccountAuthData has no entries, the indexer throws and the catch below handles
                // it.
                await _dashboardHub.Invoke("RegisterForDashboardUpdates", accountId);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task JoinConversation(ConversationUser connectedUser)
        {
            try
            {
                // A connection is rebuilt only when a GUID is known. After Dispose the GUID is
                // null, so this returns without joining.
                if (!IsConnected && !string.IsNullOrEmpty(_conversationGuid))
                {
                    await CreateConnection(_conversationGuid);
                }
                if (!IsConnected)
                    return;

                await _conversationHub.Invoke("JoinConversation", _conversationGuid, connectedUser);
                // Set only after the invoke returns; a hub error leaves it false.
                HasJoinedConversation = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task RegisterForConversationUpdates(string uniqueUserID)
        {
            try
            {
                // Unlike JoinConversation, no GUID is needed here, so a connection is always
                // rebuilt when it is not connected.
                if (!IsUpdatesConnected)
                {
                    await CreateConversationUpdatesConnection();
                }
                if (!IsUpdatesConnected)
                    return;

                await _updatesHub.Invoke("RegisterForConversationUpdates", uniqueUserID);
                IsGettingConversationUpdates = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The message goes to the conversation's group (those on the conversation page), then the
        /// conversation goes to the listed users (those on the conversation list).
        /// </summary>
        public async Task SendMessage(ConversationMessage conversationMessage, ConversationUser currentUser, List<string> uniqueUserIds, Conversation conversation)
        {
            try
            {
                // This send never rebuilds the conversation connection; the message is skipped
                // while disconnected. The update notification is still sent.
                if (IsConnected)
                {
                    // If this invoke throws, the catch skips the notification below.
                    await _conversationHub.Invoke("SendMessage", _conversationGuid, conversationMessage, currentUser);
                }
                await SendUpdateNotification(uniqueUserIds, conversation);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task SendUpdateNotification(List<string> uniqueUserIds)
        {
            // A null conversation still notifies the listed users, just without the conversation
            // data.
            await SendUpdateNotification(uniqueUserIds, null);
        }

        private async Task SendUpdateNotification(List<string> uniqueUserIds, Conversation conversation)
        {
            try
            {
                // Returns before any connecting, so an empty list never opens an updates
                // connection.
                if (uniqueUserIds == null || uniqueUserIds.Count == 0)
                    return;

                if (!IsUpdatesConnected)
                {
                    await CreateConversationUpdatesConnection();
                }
                if (!IsUpdatesConnected)
                    return;

                await _updatesHub.Invoke("SendUpdateNotification", uniqueUserIds, conversation);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void StopHubConnection()
        {
            StopConnection(ref _conversationConnection);
            StopConnection(ref _updatesConnection);
            StopConnection(ref _dashboardConnection);
            // The GUID is left in place, so a later JoinConversation can reconnect to the same
            // conversation.
            HasJoinedConversation = false;
            IsGettingConversationUpdates = false;
        }

        public Task Dispose()
        {
            StopHubConnection();
            // Clearing the GUID stops JoinConversation from reconnecting until CreateConnection is
            // called again.
            _conversationGuid = null;
            return Task.CompletedTask;
        }

        private bool IsUpdatesConnected => _updatesConnection?.State == ConnectionState.Connected;

        /// <summary>
        /// A connection to the hub address, or null when the app settings give none.
        /// </summary>
        private HubConnection NewConnection()
        {
            string url = SettingHelper.ChatHubUrl;
            if (string.IsNullOrWhiteSpace(url))
                return null;

            // The serializer uses ApiClient's settings, so hub payloads are read and written with
            // the same JSON rules as the REST calls.
            var connection = new HubConnection(url, useDefaultUrl: false)
            {
                JsonSerializer = JsonSerializer.Create(ApiClient.SerializerSettings)
            };
            connection.StateChanged += change =>
            {
                // Connecting and Reconnecting are not reported. All three connections raise the
                // same event, so a listener cannot tell which one changed, and stopping a
                // connection here can report false.
                if (change.NewState == ConnectionState.Connected || change.NewState == ConnectionState.Disconnected)
                {
                    ChatHubStatusChanged?.Invoke(this, new ChatHubStatusChangedEventArgs(change.NewState == ConnectionState.Connected));
                }
            };
            return connection;
        }

        private static void StopConnection(ref HubConnection connection)
        {
            if (connection == null)
                return;

            // Stop comes before Dispose. Errors from either are reported and then swallowed.
            try
            {
                connection.Stop();
                connection.Dispose();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // The caller's field is nulled even when Stop or Dispose failed, so it never keeps a
            // torn-down connection.
            connection = null;
        }
    }
}
