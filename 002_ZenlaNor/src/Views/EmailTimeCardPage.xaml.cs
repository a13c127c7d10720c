/*
 * Loads the page's compiled XAML; any behaviour comes from its base class and bindings.
 */
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailTimeCardPage : EmailTimeCardPageXaml
    {
        public EmailTimeCardPage()
        {
            InitializeComponent();
        }
    }
}
