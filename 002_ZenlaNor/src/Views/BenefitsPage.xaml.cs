/*
 * Shows a full-screen page with no navigation bar, with its content kept inside the iOS safe area,
 * and blocks the back button. It locks screen rotation while visible through a platform service
 * from DependencyService, and unlocks it when the page leaves.
 */
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels.Account;
using ZenlaNor.Views.Payroll;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitsPage : BenefitsPageXaml
    {
        public BenefitsPage()
        {
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            // This setting only affects iOS and keeps content clear of the notch and home
            // indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Do nothing here... disable back on this page
            // so users can only login or create a new account (join as employee)

            return true;
        }

        protected override void OnAppearing()
        {
            DependencyService.Get<IRotationSettingService>().DisableRotation();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // This undoes the lock from OnAppearing, so later pages can rotate again.
            DependencyService.Get<IRotationSettingService>().EnableRotation();

            base.OnDisappearing();
        }
    }
}
