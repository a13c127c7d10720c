using ZenlaNor.Events;
using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    /// <summary>
    /// Real-time chat over hub connections for one conversation, the conversation list and the
    /// dashboard; check IsConnected before sending.
    /// </summary>
    public interface IChat
    {
        /// <summary>
        /// Event to handle new messages from people on the same conversation
        /// </summary>
        event EventHandler<NewMessageEventArgs> NewMessage;

        /// <summary>
        /// Event to handle other people joining a conversation this person is joined with
        /// </summary>
        event EventHandler<UsersJoinedEventArgs> UsersJoined;

        /// <summary>
        /// Event for when un-read messages available for the conversation list screen.
        /// </summary>
        event EventHandler<ConversationUpdateEventArgs> ConversationUpdated;

        /// <summary>
        /// Event for when a hub connection status is changed.
        /// </summary>
        event EventHandler<ChatHubStatusChangedEventArgs> ChatHubStatusChanged;

        /// <summary>
        /// Raised when the dashboard hub pushes new data.
        /// </summary>
        event EventHandler<DashboardUpdateEventArgs> DashboardDataUpdate;

        /// <summary>
        /// Value indicating whether the connection to the Conversation hub is connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Value indicating whether the device has successfully joined the conversation hub group.
        /// </summary>
        bool HasJoinedConversation { get; }

        /// <summary>
        /// Value indicating whether the uniqueUserId has been supplied to the MessageUpdates hub.
        /// </summary>
        bool IsGettingConversationUpdates { get; }

        /// <summary>
        /// Creates a connection to the Conversation Hub that can be used to send and recieve text messages.
        /// </summary>
        /// <param name="conversationGuid">The GUID for the conversation that device wants to join.</param>
        /// <returns>Task</returns>
        Task CreateConnection(string conversationGuid);

        /// <summary>
        /// Connects to the MessageUpdates Hub used to get new message notifications for the Conversations List.
        /// </summary>
        /// <returns>Task</returns>
        Task CreateConversationUpdatesConnection();

        /// <summary>
        /// Connects to the hub that pushes dashboard updates.
        /// </summary>
        Task CreateDashboardUpdatesConnection();

        /// <summary>
        /// Connects to the Conversation Hub, supplies the Conversation Guid and joins the group for that conversation.
        /// </summary>
        /// <param name="connectedUser">The connected user that will be provided to the other members of the conversation.</param>
        Task JoinConversation(ConversationUser connectedUser);

        /// <summary>
        /// Register for conversation update notifications.
        /// </summary>
        /// <param name="uniqueUserID">The unique ID for the current user.  Messages will be sent as notifications.</param>
        Task RegisterForConversationUpdates(string uniqueUserID);

        /// <summary>
        /// Send a conversation message to the other peopel on the conversation.  Will send two notifications.  New Conversation message for those on the Conversation
        /// page, and updated conversation for those on the Conversation list page.
        /// </summary>
        /// <param name="conversationMessage">The message to send</param>
        /// <param name="currentUser">The connected user that will show as the sender of the message.</param>
        Task SendMessage(ConversationMessage conversationMessage, ConversationUser currentUser, List<string> uniqueUserIds, Conversation conversation);

        /// <summary>
        /// Sends an update notification (used for new conversations).
        /// </summary>
        /// <param name="uniqueUserIds"></param>
        /// <returns></returns>
        Task SendUpdateNotification(List<string> uniqueUserIds);

        /// <summary>
        /// Ends the current chat hub connection.
        /// </summary>
        void StopHubConnection();

        /// <summary>
        /// Resources to dispose of when the object is disposed are released.
        /// </summary>
        /// <returns>Task</returns>
        Task Dispose();
    }
}
