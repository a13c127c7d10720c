// Stand-in for the Syncfusion.SfChat.XForms package (not served here): only the members the app calls.
// The app uses the chat's data types (messages, authors, the message converter); nothing is drawn.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Chat
{
    public class SfChat : View
    {
        public static readonly BindableProperty CurrentUserProperty =
            BindableProperty.Create(nameof(CurrentUser), typeof(Author), typeof(SfChat), null);

        public Author CurrentUser
        {
            get => (Author)GetValue(CurrentUserProperty);
            set => SetValue(CurrentUserProperty, value);
        }
    }

    public class Author
    {
        public string Name { get; set; }
        public string Avatar { get; set; }
    }

    public interface IMessage
    {
        Author Author { get; set; }
        DateTime DateTime { get; set; }
        object Data { get; set; }
    }

    public class TextMessage : IMessage
    {
        public string Text { get; set; }
        public Author Author { get; set; }
        public DateTime DateTime { get; set; }
        public object Data { get; set; }
    }

    public interface IChatMessageConverter
    {
        IMessage ConvertToChatMessage(object data, SfChat chat);
        object ConvertToData(object chatMessage, SfChat chat);
    }
}
