using ZenlaNor.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    /// <summary>
    /// Conversation and message calls; most of them identify the signed-in user by four separate
    /// IDs, one for each table it may sit in.
    /// </summary>
    public interface IMessaging
    {
        /// <summary>
        /// Gets the conversations that the given user is in.
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="accountUserID">The signed in user's key in the AccountUser table.</param>
        /// <param name="administratorID">The signed in user's primary key in the Administrator table.</param>
        /// <param name="managerID">The signed in user's primary key in the Manager table.</param>
        /// <param name="employeeID">The signed in user's primary key in the Employee table.</param>
        /// <returns>The list of conversations that the given user is in.</returns>
        Task<List<Conversation>> GetConversations(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID);

        /// <summary>
        /// Creates a Conversation.
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="accountUserID">The signed in user's key in the AccountUser table.</param>
        /// <param name="administratorID">The signed in user's primary key in the Administrator table.</param>
        /// <param name="managerID">The signed in user's primary key in the Manager table.</param>
        /// <param name="employeeID">The signed in user's primary key in the Employee table.</param>
        /// <param name="conversation">The Conversation to create.</param>
        /// <returns>The created Conversation.</returns>
        Task<Conversation> SaveConversation(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, Conversation conversation);

        /// <summary>
        /// Gets all the ConversationUsers for a given conversation.
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="conversationID"></param>
        /// <returns>List of ConversationUsers</returns>
        Task<List<ConversationUser>> GetConversationUsers(long accountID, string accountKey, long conversationID);

        /// <summary>
        /// Add and remove ConversationUsers from a conversation.  This method will add any ConversationUser that has a null PrimaryKey and will remove any
        /// ConversationUser that has IsDeleted == true
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="conversationUsers">List of ConversationUsers to add/remove from conversation.</param>
        /// <returns></returns>
        Task<bool> SaveConversationUsersAsync(long accountID, string accountKey, List<ConversationUser> conversationUsers);

        /// <summary>
        /// Gets the specified conversation user's details (including identifying security and other info).
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="accountUserID">The signed in user's key in the AccountUser table.</param>
        /// <param name="administratorID">The signed in user's primary key in the Administrator table.</param>
        /// <param name="managerID">The signed in user's primary key in the Manager table.</param>
        /// <param name="employeeID">The signed in user's primary key in the Employee table.</param>
        /// <param name="conversationID">The conversation for the messages to return.</param>
        /// <returns>ConversationUser</returns>
        Task<ConversationUser> GetConversationUserDetails(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, long conversationID);

        /// <summary>
        /// Gets the messages for the given conversation.
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="conversationID">The conversation for the messages to return.</param>
        /// <param name="accountUserID">The signed in user's key in the AccountUser table.</param>
        /// <param name="administratorID">The signed in user's primary key in the Administrator table.</param>
        /// <param name="managerID">The signed in user's primary key in the Manager table.</param>
        /// <param name="employeeID">The signed in user's primary key in the Employee table.</param>
        /// <returns>List of ConversationMessage</returns>
        Task<List<ConversationMessage>> GetConversationMessages(long accountID, string accountKey, long conversationID, long accountUserID, long administratorID, long managerID, long employeeID);

        /// <summary>
        /// Gets a page of messages for the given conversation.
        /// Supplying a ConversationMessageID will get the page that this message is on and the next page based on the current page size of this user.
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="conversationID">The conversation for the messages to return.</param>
        /// <param name="conversationMessageID">The messages will be determined by what page this message is on.  If not supplied, the first page will be returned.</param>
        /// <param name="accountUserID">The signed in user's key in the AccountUser table.</param>
        /// <param name="administratorID">The signed in user's primary key in the Administrator table.</param>
        /// <param name="managerID">The signed in user's primary key in the Manager table.</param>
        /// <param name="employeeID">The signed in user's primary key in the Employee table.</param>
        /// <returns>List of ConversationMessage</returns>
        Task<List<ConversationMessage>> GetConversationMessagesPage(long accountID, string accountKey, long conversationID, long conversationMessageID, long accountUserID, long administratorID, long managerID, long employeeID);

        /// <summary>
        /// Marks that the signed in user has read the conversation (up to the latest message, if any).
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="accountUserID">The signed in user's key in the AccountUser table.</param>
        /// <param name="administratorID">The signed in user's primary key in the Administrator table.</param>
        /// <param name="managerID">The signed in user's primary key in the Manager table.</param>
        /// <param name="employeeID">The signed in user's primary key in the Employee table.</param>
        /// <param name="conversationID"></param>
        /// <returns></returns>
        Task<bool> UpdateConversationRead(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, long conversationID);
        
        /// <summary>
        /// Saves a conversation message and send out notifications packages.
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="accountUserID">The signed in user's key in the AccountUser table.</param>
        /// <param name="administratorID">The signed in user's primary key in the Administrator table.</param>
        /// <param name="managerID">The signed in user's primary key in the Manager table.</param>
        /// <param name="employeeID">The signed in user's primary key in the Employee table.</param>
        /// <param name="conversationID"></param>
        /// <param name="message"></param>
        /// <param name="currentUserUniqueid"></param>
        /// <param name="conversationUsers">List of ConversationUser who to send the message to (save messages and send notification).</param>
        /// <param name="pushNotificationtitle">The push notification title.</param>
        /// <param name="pushNotificationBody">The push notification body.</param>
        /// <returns>Value indicating success.</returns>
        Task<bool> SaveConversationMessage(long accountID, string accountKey, long accountUserID, long administratorID, long managerID, long employeeID, long conversationID, string message, string currentUserUniqueid, List<ConversationUser> conversationUsers, string pushNotificationtitle, string pushNotificationBody);
        
        /// <summary>
        /// Gets the UniqueID that is supplied to the Messenger App for the given responsible adult (Administrator, Manager) or employee.
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="administratorID">This will be the administrator if the signed in user is the Administrator.</param>
        /// <param name="managerID"></param>
        /// <param name="employeeID"></param>
        /// <returns>Unique ID for the given user (Administrator, Manager or Employee)</returns>
        Task<string> GetUniqueUserId(long accountID, string accountKey, long administratorID, long managerID, long employeeID);
    }
}
