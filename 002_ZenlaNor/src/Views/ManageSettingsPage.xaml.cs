/*
 * Builds the page from its compiled XAML and, on iOS, sets how it appears when shown modally.
 */
using ZenlaNor.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageSettingsPage : ManageSettingsPageXaml
    {
        public ManageSettingsPage()
        {
            InitializeComponent();
            // OverFullScreen keeps the presenting view in place underneath, so any transparent
            // areas of this page show it when the page is pushed modally.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetModalPresentationStyle(UIModalPresentationStyle.OverFullScreen);
        }
    }
}
