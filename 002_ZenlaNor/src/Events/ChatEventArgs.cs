using System;
using System.Collections.Generic;
using ZenlaNor.Models.Entities;

namespace ZenlaNor.Events
{
    /// <summary>
    /// A message posted to the conversation this user has joined.
    /// </summary>
    public class NewMessageEventArgs : EventArgs
    {
        public NewMessageEventArgs(ConversationMessage message)
        {
            Message = message;
        }

        public ConversationMessage Message { get; }
    }

    /// <summary>
    /// Other users joining the conversation this user has joined.
    /// </summary>
    public class UsersJoinedEventArgs : EventArgs
    {
        public UsersJoinedEventArgs(List<ConversationUser> users)
        {
            Users = users;
        }

        public List<ConversationUser> Users { get; }
    }

    /// <summary>
    /// A conversation in the list has new (unread) messages.
    /// </summary>
    public class ConversationUpdateEventArgs : EventArgs
    {
        public ConversationUpdateEventArgs(Conversation conversation)
        {
            Conversation = conversation;
        }

        public Conversation Conversation { get; }
    }

    /// <summary>
    /// A hub connection went up or down.
    /// </summary>
    public class ChatHubStatusChangedEventArgs : EventArgs
    {
        public ChatHubStatusChangedEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }

    /// <summary>
    /// Dashboard data pushed by the dashboard hub, as sent (JSON).
    /// </summary>
    public class DashboardUpdateEventArgs : EventArgs
    {
        public DashboardUpdateEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; }
    }
}
