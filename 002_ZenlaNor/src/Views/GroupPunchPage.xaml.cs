/*
 * Page code-behind that hides the navigation bar, uses the iOS safe area and swallows the back
 * button. It reaches its view model through the content's binding context, giving it the page
 * whenever the binding context changes and asking it to load settings on each appearance.
 */
using ZenlaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupPunchPage : GroupPunchPageXaml
    {
        public GroupPunchPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = (GroupPunchViewModel)Content.BindingContext;
            vm.GetAppSettingsAsync();
        }

        public void FocusEntry()
        {
        }

        public void UnfocusEntry()
        {
        }

        public void DisableEntry()
        {
        }

        public void EnableEntry()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ((GroupPunchViewModel)Content.BindingContext).SetParent(this);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }
    }
}
