/*
 * Loads the compiled XAML of the new conversation page; behaviour lives in its base and bindings.
 */
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewConversationPage : NewConversationPageXaml
    {
        public NewConversationPage()
        {
            InitializeComponent();
        }
    }
}
