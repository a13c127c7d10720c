/*
 * Holds one conversation thread for Xamarin.Forms binding: its messages, the users in it, the
 * viewing user, read-state counters and two computed display strings. SubjectSummary and
 * UsersSummary are recomputed from Subject, Users and CurrentUser on every read, so they raise no
 * change events of their own. Only Users notifies bound views when it is replaced, and the other
 * setters are silent. ConversationMessage is the plain record kept in Messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class Conversation : BindableObject
    {
        /// <summary>
        /// Created empty with each instance and get-only, so outside code adds and removes items
        /// rather than replacing the collection. Only the copy constructor can swap it.
        /// </summary>
        public ObservableCollection<ConversationMessage> Messages { get; } = new ObservableCollection<ConversationMessage>();
        private ObservableCollection<ConversationUser> _users;
        public long ConversationPID { get; set; }
        public long? Id { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public string Subject { get; set; }
        public string SubjectSummary => GetSubjectSummary();
        public long AccountID { get; set; }
        public ObservableCollection<ConversationUser> Users
        {
            get { return _users; }
            set
            {
                _users = value;
                OnPropertyChanged(nameof(Users));
            }
        }
        public ConversationUser CurrentUser { get; set; }
        public int? RepliesSinceLastRead { get; set; }
        public DateTime? LastReadDate { get; set; }
        public string ConversationGuid { get; set; }
        public string UsersSummary { get { return GetUserSummary(); } }
        public string ConversationUsersImage { get; set; }
        public bool HasNewMessages { get; set; } = false;
        public string NewMessagesText { get; set; }

        public Conversation()
        {
        }

        /// <summary>
        /// Copies field by field, but Users, Messages and CurrentUser are references. The new
        /// object therefore shares those same collections and that user object with the source, and
        /// a change to either list shows in both.
        /// </summary>
        public Conversation(Conversation conversation)
        {
            ConversationPID = conversation.ConversationPID;
            Id = conversation.Id;
            CreatedOn = conversation.CreatedOn;
            UpdatedOn = conversation.UpdatedOn;
            Subject = conversation.Subject;
            AccountID = conversation.AccountID;
            Users = conversation.Users;
            CurrentUser = conversation.CurrentUser;
            Messages = conversation.Messages;
            RepliesSinceLastRead = conversation.RepliesSinceLastRead;
            LastReadDate = conversation.LastReadDate;
            ConversationGuid = conversation.ConversationGuid;
            ConversationUsersImage = conversation.ConversationUsersImage;
            HasNewMessages = conversation.HasNewMessages;
            NewMessagesText = conversation.NewMessagesText;
        }

        /// <summary>
        /// A null or whitespace subject shows as "(No Subject)". A subject longer than 30
        /// characters is cut to its first 30 plus "...", so 45 characters yield 33. A subject of
        /// exactly 30 characters is returned as is.
        /// </summary>
        private string GetSubjectSummary()
        {
            if (string.IsNullOrWhiteSpace(Subject))
            {
                return "(No Subject)";
            }
            if (Subject.Length > 30)
            {
                return Subject.Substring(0, 30) + "...";
            }
            return Subject;
        }

        /// <summary>
        /// Names everyone but CurrentUser. One other user gives that user's full trimmed name, and
        /// two give both first words joined by "and". More give the first user's first word and a
        /// count of the rest, so others named "A X", "B Y" and "C Z" give "A and 2 others". Users
        /// and CurrentUser must be set or the loop throws, and no other users gives an empty
        /// string.
        /// </summary>
        private string GetUserSummary()
        {
            List<ConversationUser> usersList = new List<ConversationUser>();
            foreach (var user in Users)
            {
                // The Ids are nullable, so when both are null the user counts as the current one
                // and is left out.
                if (user.Id != CurrentUser.Id)
                {
                    usersList.Add(user);
                }
            }
            if (usersList.Count == 1)
            {
                return usersList[0].UserName.Trim() ?? "";
            }
            if (usersList.Count == 2)
            {
                string oneUser = usersList[0].UserName.Trim().Split(' ')[0];
                string twoUser = usersList[1].UserName.Trim().Split(' ')[0];
                return oneUser + " and " + twoUser;
            }
            if (usersList.Count > 2)
            {
                string oneUser = usersList[0].UserName.Trim().Split(' ')[0];
                return string.Format("{0} and {1} others", oneUser, usersList.Count - 1);
            }
            return "";
        }
    }
    public class ConversationMessage
    {
        public long ConversationMessagePID { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime AccountDateTime { get; set; }
        public string Message { get; set; }
        public long ConversationID { get; set; }
        public long UserID { get; set; }
        public string UserName { get; set; }
        public string Initials { get; set; }
        public bool Incoming { get; set; }
    }
}
