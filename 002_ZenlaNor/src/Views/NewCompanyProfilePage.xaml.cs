/*
 * Code-behind for a Xamarin.Forms page, with XAML compiled at build time, deriving from
 * NewCompanyProfilePageXaml.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCompanyProfilePage : NewCompanyProfilePageXaml
    {
        public NewCompanyProfilePage()
        {
            // Builds the page's controls from its XAML, so named elements stay null until this
            // call.
            InitializeComponent();
        }
    }
}
