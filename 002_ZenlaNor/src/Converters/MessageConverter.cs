/*
 * Maps between the app's conversation messages and the chat control's text messages in both
 * directions. Incoming data becomes a TextMessage whose author is the chat's current user when the
 * sender's ID matches the conversation's current user, and otherwise a new author with the
 * sender's name and a fixed avatar. Outgoing messages get their timestamp replaced with the
 * current time in a local time zone chosen from the signed-in account's role, then are copied into
 * a ConversationMessage.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels.Messaging;
using ZenlaNor.Views.Messaging;
using Syncfusion.XForms.Chat;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ZenlaNor.Converters
{
    public class MessageConverter : IChatMessageConverter
    {
        /// <summary>
        /// Set by SetTimeZoneInfo on each ConvertToData call, so it holds the zone from the most
        /// recent outgoing conversion.
        /// </summary>
        public TimeZoneInfo TimeZoneInfo { get; set; }


        public IMessage ConvertToChatMessage(object data, SfChat chat)
        {
            TextMessage chatMessage = new TextMessage();

            ConversationMessage appChatMessage = data as ConversationMessage;
            // Requires the current page to be a ConversationPage bound to a ConversationViewModel.
            var chatViewModel = (ConversationViewModel)((App.GetCurrentPage(Application.Current.MainPage) as ConversationPage).Content).BindingContext;
            var currentUser = chatViewModel.Conversation.CurrentUser;

            chatMessage.Text = appChatMessage.Message;
            if (appChatMessage.UserID == currentUser.Id)
            {
                chatMessage.Author = chat.CurrentUser;
            }
            else
            {
                chatMessage.Author = new Author { Name = appChatMessage.UserName, Avatar = "chat_single.png" };
            }

            chatMessage.DateTime = appChatMessage.AccountDateTime;
            chatMessage.Data = appChatMessage;

            return chatMessage;
        }


        public object ConvertToData(object chatMessage, SfChat chat)
        {
            // Must run first because the timestamp conversion below reads TimeZoneInfo.
            SetTimeZoneInfo();

            ConversationMessage msgs = new ConversationMessage();
            var gg = chatMessage as TextMessage;

            // Convert UTC to local DateTime
            gg.DateTime = SELLATIX.Base.SELLATIXTimeZone.UtcToLocalDateTimeAWSCutover(DateTime.UtcNow, TimeZoneInfo);

            msgs.Message = gg.Text;
            msgs.UserName = chat.CurrentUser.Name;
            msgs.AccountDateTime = gg.DateTime;

            return msgs;
        }

        private void SetTimeZoneInfo()
        {
            // For all employee, the timezone is based on the employee own Local UTC Offset. i.e. Company localUTC don't matter.
            // For Account Owner and Manager, the timezone is based on the Manager assigned Company LocalUTC.
            bool AutoAdjustDaylightSaving;
            double LocalUTCOffset;

            // Only the first auth entry is checked, by a substring match against the lowercased
            // enum names.
            if (SettingHelper.AccountAuthData[0].UserRole.Contains(Enums.UserRoles.Admin.ToString().ToLower())
                || SettingHelper.AccountAuthData[0].UserRole.Contains(Enums.UserRoles.Manager.ToString().ToLower()))
            {
                // An unparsable offset falls back to 0, and the daylight-saving flag is true only
                // when the setting reads "true" in any letter case.
                LocalUTCOffset = TryConvert.ToDouble(SettingHelper.AccountLocalUTCOffset, 0);
                AutoAdjustDaylightSaving = (SettingHelper.AccountAutoAdjustDaylightSaving.ToLower() == "true") ? true : false;
            }
            else
            {
                LocalUTCOffset = TryConvert.ToDouble(SettingHelper.EmployeeLocalGMT, 0);
                AutoAdjustDaylightSaving = (SettingHelper.EmployeeAutoAdjustDaylightSaving.ToLower() == "true") ? true : false;
            }

            TimeZoneInfo = SELLATIX.Base.SELLATIXTimeZone.GetTimeZoneInfo(LocalUTCOffset, AutoAdjustDaylightSaving);
        }
    }
}
