/*
 * Shows one conversation and keeps it current while the page is open. LoadMessagesAsync first
 * makes sure the conversation's current user is known, because each message is marked incoming by
 * comparing its sender with that user. It then replaces Conversation.Messages with the server's
 * messages, oldest first, marks the conversation read and connects to the chat hub. Messages
 * arriving from the hub are appended on the main thread, LoadEarlierMessagesAsync inserts older
 * pages at the front, and SendMessageAsync saves a reply on the server before showing and
 * broadcasting it. Going back unhooks and disposes the hub connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Events;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Messaging
{
    /// <summary>
    /// One conversation: its messages (the signed-in user's own marked outgoing) and sending a reply.
    /// New messages from the chat hub are added while the page is open.
    /// </summary>
    public class ConversationViewModel : BaseViewModel
    {
        private readonly IMessaging _messagingService;
        /// <summary>
        /// Null means no hub connection. ConnectAsync and DisconnectAsync use it as their only
        /// connected flag.
        /// </summary>
        private IChat _chatService;
        private string _newMessage;

        public ConversationViewModel(Conversation conversation) : base(null)
        {
            _messagingService = DependencyService.Get<IMessaging>();
            Conversation = conversation;
            Title = conversation.Subject;
            // Not awaited, so the constructor returns before any message arrives; IsLoading shows
            // the load in progress.
            LoadMessagesAsync();
        }

        public Conversation Conversation { get; }
        public string NewMessage { get => _newMessage; set { _newMessage = value; OnPropertyChanged(); } }

        private Command _backCommand;
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        private Command _sendMessageCommand;
        public Command SendMessageCommand => _sendMessageCommand ??= new Command(async () => await SendMessageAsync());

        private Command _loadEarlierMessagesCommand;
        public Command LoadEarlierMessagesCommand => _loadEarlierMessagesCommand ??= new Command(async () => await LoadEarlierMessagesAsync());

        public override async Task<bool> BackCommandAssetCommand()
        {
            // Disconnecting first detaches the hub handler, so no message is added to a page that
            // has closed.
            await DisconnectAsync();
            return await base.BackCommandAssetCommand();
        }

        public async Task LoadMessagesAsync()
        {
            // When offline nothing is loaded and no hub connection is opened.
            if (!App.IsConnected)
                return;

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                long accountId = Convert.ToInt64(authData.fldAccountPID);
                // Id is preferred and ConversationPID is the fallback. Sending and the hub filter
                // use the same expression, so all three agree on which conversation this is.
                long conversationId = Conversation.Id ?? Conversation.ConversationPID;
                if (Conversation.CurrentUser?.Id == null)
                {
                    // Fetched only while the user's Id is unknown; if the service returns null,
                    // the existing CurrentUser is kept.
                    Conversation.CurrentUser = await _messagingService.GetConversationUserDetails(accountId, authData.fldAccountKey, authData.fldAdminPID, authData.fldAdditionalAdminPID,
                        authData.fldManagerPID, authData.fldEmployeePID, conversationId) ?? Conversation.CurrentUser;
                }

                var messages = await _messagingService.GetConversationMessages(accountId, authData.fldAccountKey, conversationId, authData.fldAdminPID, authData.fldAdditionalAdminPID,
                    authData.fldManagerPID, authData.fldEmployeePID) ?? new List<ConversationMessage>();
                // Cleared first so a repeated load does not duplicate messages.
                Conversation.Messages.Clear();
                foreach (var message in messages.OrderBy(m => m.CreatedOn))
                {
                    AddMessage(message);
                }

                await _messagingService.UpdateConversationRead(accountId, authData.fldAccountKey, authData.fldAdminPID, authData.fldAdditionalAdminPID, authData.fldManagerPID,
                    authData.fldEmployeePID, conversationId);
                // Comes after the read update. ConnectAsync returns at once when a connection
                // already exists.
                await ConnectAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Puts the page of messages before the first one shown above it.
        /// </summary>
        public async Task LoadEarlierMessagesAsync()
        {
            // The anchor is the oldest message that has a server id. Messages built in
            // SendMessageAsync set no ConversationMessagePID, so they never serve as the anchor.
            var first = Conversation.Messages.FirstOrDefault(m => m.ConversationMessagePID > 0);
            if (first == null || !App.IsConnected)
            {
                IsLoading = false;
                return;
            }

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                var earlier = await _messagingService.GetConversationMessagesPage(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, first.ConversationID,
                    first.ConversationMessagePID, authData.fldAdminPID, authData.fldAdditionalAdminPID, authData.fldManagerPID, authData.fldEmployeePID) ?? new List<ConversationMessage>();
                // Only messages with a lower id than the anchor are kept, which drops any already
                // shown. They are taken newest first and each is inserted at index 0, so the
                // oldest ends on top: messages from 9:00 and 9:05 go in as 9:05 then 9:00, giving
                // 9:00, 9:05, anchor.
                foreach (var message in earlier.Where(m => m.ConversationMessagePID < first.ConversationMessagePID).OrderByDescending(m => m.CreatedOn))
                {
                    message.Incoming = message.UserID != Conversation.CurrentUser?.Id;
                    Conversation.Messages.Insert(0, message);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void AddMessage(ConversationMessage message)
        {
            // A message counts as outgoing only when its sender equals the current user's Id. With
            // no known user, any message that has a sender id counts as incoming.
            message.Incoming = message.UserID != Conversation.CurrentUser?.Id;
            Conversation.Messages.Add(message);
        }

        private async Task ConnectAsync()
        {
            // Nothing to do when already connected, or when there is no hub URL or no conversation
            // guid to connect with.
            if (_chatService != null || string.IsNullOrEmpty(SettingHelper.ChatHubUrl) || string.IsNullOrEmpty(Conversation.ConversationGuid))
                return;
            _chatService = DependencyService.Get<IChat>();
            if (_chatService == null)
                return;
            // The handler is attached before the connection opens, so messages arriving as it
            // opens still reach it.
            _chatService.NewMessage += ChatService_NewMessage;
            await _chatService.CreateConnection(Conversation.ConversationGuid);
            if (Conversation.CurrentUser != null)
                await _chatService.JoinConversation(Conversation.CurrentUser);
        }

        private async Task DisconnectAsync()
        {
            if (_chatService == null)
                return;
            // The handler is detached before disposing, and the field is nulled so a later
            // ConnectAsync can connect again.
            _chatService.NewMessage -= ChatService_NewMessage;
            await _chatService.Dispose();
            _chatService = null;
        }

        private void ChatService_NewMessage(object sender, NewMessageEventArgs e)
        {
            // Keeps only messages for this conversation from other users. The user's own messages
            // are already added by SendMessageAsync, so this check stops them showing twice.
            if (e.Message != null && e.Message.ConversationID == (Conversation.Id ?? Conversation.ConversationPID) && e.Message.UserID != Conversation.CurrentUser?.Id)
            {
                // Messages is bound to the page, so the add is moved onto the main thread, since
                // the hub event may arrive on another thread.
                Device.BeginInvokeOnMainThread(() => AddMessage(e.Message));
                // Shown on the open page, so it is read.
                var authData = SettingHelper.AccountAuthData[0];
                _messagingService.UpdateConversationRead(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, authData.fldAdminPID, authData.fldAdditionalAdminPID,
                    authData.fldManagerPID, authData.fldEmployeePID, e.Message.ConversationID);
            }
        }

        private async Task SendMessageAsync()
        {
            // Trimmed first, so text made only of whitespace sends nothing.
            var text = NewMessage?.Trim();
            if (string.IsNullOrEmpty(text))
                return;

            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                long conversationId = Conversation.Id ?? Conversation.ConversationPID;
                var users = Conversation.Users?.ToList() ?? new List<ConversationUser>();
                // The name the server keeps for this user in the conversation.
                var userName = Conversation.CurrentUser?.UserName ?? authData.UserName;
                var saved = await _messagingService.SaveConversationMessage(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, authData.fldAdminPID, authData.fldAdditionalAdminPID,
                    authData.fldManagerPID, authData.fldEmployeePID, conversationId, text, Conversation.CurrentUser?.UniqueUserID, users,
                    Conversation.Subject, $"{userName}: {text}");
                // On a failed save the alert is shown and NewMessage keeps the text, so the user
                // can send it again.
                if (!saved)
                {
                    await App.ShowCrashAlert();
                    return;
                }

                var message = new ConversationMessage
                {
                    ConversationID = conversationId,
                    Message = text,
                    UserID = Conversation.CurrentUser?.Id ?? 0,
                    UserName = userName,
                    CreatedOn = DateTime.UtcNow,
                    AccountDateTime = DateTime.Now
                };
                AddMessage(message);
                NewMessage = "";
                if (_chatService != null && Conversation.CurrentUser != null)
                {
                    // The message goes only to users with a non-empty UniqueUserID, and only while
                    // connected with a known current user.
                    await _chatService.SendMessage(message, Conversation.CurrentUser, users.Select(u => u.UniqueUserID).Where(id => !string.IsNullOrEmpty(id)).ToList(), Conversation);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
