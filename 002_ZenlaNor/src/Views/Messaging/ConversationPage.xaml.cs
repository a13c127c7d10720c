using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationPage : ConversationPageXaml
    {
        public ConversationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the messages when the app comes back to this page.
        /// </summary>
        public void RefreshPage()
        {
            ViewModel?.LoadMessagesAsync();
        }
    }
}
