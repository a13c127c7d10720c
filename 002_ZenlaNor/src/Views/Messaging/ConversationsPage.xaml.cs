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

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back from a conversation or a new one, the counts and the list are read again.
            RefreshPage();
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
