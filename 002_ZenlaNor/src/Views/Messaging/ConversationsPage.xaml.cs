using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationsPage : ConversationsPageXaml
    {
        public ConversationsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the list when the app comes back to this page.
        /// </summary>
        public void RefreshPage()
        {
            ViewModel?.LoadConversationsAsync();
        }
    }
}
