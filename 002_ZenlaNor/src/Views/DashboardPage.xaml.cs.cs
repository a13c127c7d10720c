/*
 * Code-behind for the dashboard tab page. Its lifecycle and tab handlers all reach the
 * DashboardViewModel by casting Content.BindingContext. OnAppearing subscribes to the
 * "RefreshDashboard" messages and OnDisappearing removes those subscriptions. OnAppearing also
 * starts the view model's data loads and, the first time only, builds the top-right action
 * controls. Tab selection and tab taps are intercepted so that restricted accounts are blocked and
 * the selected index is driven through the view model.
 */
using CarouselView.FormsPlugin.Abstractions;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Controls;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels;
using Syncfusion.XForms.TabView;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using CancelEventArgs = System.ComponentModel.CancelEventArgs;

namespace ZenlaNor.Views
{
	public partial class DashboardPage : DashboardPageXaml
    {
		/// <summary>
		/// Resolved from DependencyService in the constructor and used only to read the privacy
		/// policy URL.
		/// </summary>
		private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// Remains null until the fetch started in the constructor completes.
        /// </summary>
        private string _privacyPolicyUrl;
        private readonly IAuthentication _authenticationService;

        /// <summary>
        /// OnAppearing runs every time the page is shown, so this flag keeps the action controls
        /// from being added to mainNavActionItems more than once.
        /// </summary>
        private bool isMenuAndTabsSet = false;
        public DashboardPage()
		{
            // Must run first so that Content and named elements such as mainNavActionItems exist
            // before anything reads them.
            InitializeComponent();

            _configFetcher = DependencyService.Get<IConfigFetcher>();

            // Called without await, so the constructor returns before the URL has been assigned.
            GetConfigAsync();

            _authenticationService = DependencyService.Get<IAuthentication>();

            //This is set specifically due to .NET android device having issues when non UXdivers skin is selected,
            //the below BackgroundColor is used because due to an android issue the border color does't show correctly, it is coverring it
            //with this color
            BackgroundColor = Color.White;

            // Pads the page out of the iOS unsafe areas; other platforms ignore this setting.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }

        private async Task GetConfigAsync()
        {
            // Reads the "PrivacyPolicyUrl" key from the config fetcher.
            _privacyPolicyUrl = await _configFetcher.GetAsync("PrivacyPolicyUrl");
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Hide keyboard
                DependencyService.Get<ICustomToast>().HideKeyboard();
				
                // A binding context of any other type makes this cast throw; the catch below
                // reports the exception and skips the remaining setup steps.
                var viewModel = (DashboardViewModel)Content.BindingContext;

                // Removes any "EmplyeePunchMap" subscriptions this page holds under either of the
                // two sender types.
                MessagingCenter.Unsubscribe<PunchMapFilterViewModel, Views.Custom.EmployeePunchMapRefreshParameters>(
                    this,
                    "EmplyeePunchMap");
                MessagingCenter.Unsubscribe<PunchMapViewModel, Views.Custom.EmployeePunchMapRefreshParameters>(
                    this,
                    "EmplyeePunchMap");

                //When tapped on push, we need to wait for the app to initialize hence waiting for app is initialized before handing it off
                MessagingCenter.Subscribe<App>(this, "RefreshDashboard", (sender) =>
                {
                    // Reloads data only while the dashboard tab is current and a page is set, so a
                    // refresh message arriving on another tab does nothing.
                    if (viewModel.CurrentPageTitle == "Dashboard" && viewModel.CurrentPage != null)
                    {
                        viewModel.LoadDashboardData();
                        viewModel.UpdateChatBadgeAsync();
                    }
                });

                // A refresh sent by ScheduleViewModel reloads only the app settings, not the whole
                // dashboard.
                MessagingCenter.Subscribe<ScheduleViewModel, string>(this, "RefreshDashboard", (sender, arg) =>
                {
                    MessageCenterRefreshActionHandlerAsync();
                });

                // We should always get this value as the user could make a change from another device
                viewModel.GetEmployeePunchStatusAsync();

                // The async calls here are not awaited, so they run concurrently and their
                // exceptions are not caught by this try.
                viewModel.LoadAppSettingsAsync();

                viewModel.GetGPSBreadCrumbStatus();
                viewModel.UpdateChatBadgeAsync();

                viewModel?.RealtimeChatServiceInit();

                // The flag is cleared before navigating, so returning to this page later does not
                // open the conversations list again.
                if (viewModel.IsFromPushNotification)
                {
                    viewModel.IsFromPushNotification = false;
                    viewModel.GoToConversationsListPage();
                }

                if (!isMenuAndTabsSet)
                {
                    //Create Page TopRight Action Buttons
                    CreateTabPageButtons();
                    isMenuAndTabsSet = true;
                }
            }
            catch (Exception e)
            {
                // An exception skips every later step. If that happens before isMenuAndTabsSet is
                // set, the action controls are built on the next appearance instead.
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Awaits LoadAppSettingsAsync so that its failures land in this catch and are reported.
        /// </summary>
        private async Task MessageCenterRefreshActionHandlerAsync()
        {
            try
            {
                var viewModel = (DashboardViewModel)Content.BindingContext;

                await viewModel.LoadAppSettingsAsync();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                var viewModel = (DashboardViewModel)Content.BindingContext;
                // Sets ShouldFullRefreshDashboard on the view model every time the page is hidden.
                viewModel.ShouldFullRefreshDashboard = true;
                // Stop listening for any messages from the view model
                MessagingCenter.Unsubscribe<App>(this, "RefreshDashboard");
                MessagingCenter.Unsubscribe<ScheduleViewModel, string>(this, "RefreshDashboard");

                MessagingCenter.Unsubscribe<PunchMapFilterViewModel, Views.Custom.EmployeePunchMapRefreshParameters>(
                    this,
                    "EmplyeePunchMap");
                MessagingCenter.Unsubscribe<PunchMapViewModel, Views.Custom.EmployeePunchMapRefreshParameters>(
                    this,
                    "EmplyeePunchMap");

                // Passes the current tab title so the view model can handle leaving that tab.
                viewModel.HandleTabItemDisAppearing(viewModel.CurrentPageTitle);

                viewModel?.StopConversationHub();
                base.OnDisappearing();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }


        /// <summary>
        /// Returning true consumes the back press, so the page is never popped by it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Dont allow backbutton popping to login page if we have already logged in
            return true;
        }

        /// <summary>
        /// Each control binds to view model properties with page-name prefixes, using an explicit
        /// source so the bindings do not depend on the control's own BindingContext. All controls
        /// are added to the same container, and their bound IsVisible values decide which of them
        /// show at any time.
        /// </summary>
        private void CreateTabPageButtons()
        {
            var viewModel = (DashboardViewModel)Content.BindingContext;
            
            var emailButton = new ImageButton()
            {
                Source = "send_icon_080808.png",
                HeightRequest = 20,
                WidthRequest = 20,
                BackgroundColor = Color.Transparent
            };
            // The command, visibility and enabled state of the email button all come from the view
            // model.
            emailButton.SetBinding(ImageButton.CommandProperty, new Binding("TimeCardSummaryPage_EmailTimecardCommand", source: viewModel));
            emailButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("TimeCardSummaryPage_EmailTimecardIsVisible", source: viewModel));
            emailButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("TimeCardSummaryPage_EmailTimecardIsEnabled", source: viewModel));
            mainNavActionItems.Children.Add(emailButton);

            var timecardAddTimecardButton = new ImageButton
            {
                Source = "plus_080808.png",
                HeightRequest = 20,
                WidthRequest = 20,
                BackgroundColor = Color.Transparent
            };
            // This plus button and the PTO plus button below share the same icon; only their
            // bindings tell them apart.
            timecardAddTimecardButton.SetBinding(ImageButton.CommandProperty, new Binding("TimeCardSummaryPage_AddTimeCardEntryCommand", source: viewModel));
            timecardAddTimecardButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("TimeCardSummaryPage_AddTimeCardEntryIsVisible", source: viewModel));
            timecardAddTimecardButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("TimeCardSummaryPage_AddTimeCardEntryIsEnabled", source: viewModel));
            mainNavActionItems.Children.Add(timecardAddTimecardButton);

            var ptoAddButton = new ImageButton
            {
                Source = "plus_080808.png",
                HeightRequest = 20,
                WidthRequest = 20,
                BackgroundColor = Color.Transparent
            };
            ptoAddButton.SetBinding(ImageButton.CommandProperty, new Binding("PTODashboardPage_AddPTOCommand", source: viewModel));
            // The visibility and enabled bindings are declared OneWay, so the button never writes
            // these values back to the view model.
            ptoAddButton.SetBinding(ImageButton.IsVisibleProperty, new Binding("PTODashboardPage_AddPTOIsVisible", BindingMode.OneWay, source: viewModel));
            ptoAddButton.SetBinding(ImageButton.IsEnabledProperty, new Binding("PTODashboardPage_AddPTOIsEnabled", BindingMode.OneWay, source: viewModel));
            mainNavActionItems.Children.Add(ptoAddButton);

            var viewMapForPunchMap = new Xamarin.Forms.Label()
            {
                Text = "View Map",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["OriginalPrimary"],
                FontSize = 12,
                FontFamily = "proximanova-bold"
            };
            // A Label has no Command property, so the tap is handled by a TapGestureRecognizer
            // whose command is bound instead.
            viewMapForPunchMap.SetBinding(VisualElement.IsVisibleProperty, new Binding("WhosInPage_WhosInViewMapIsVisible", source: viewModel));
            var gr = new TapGestureRecognizer();
            gr.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("WhosInPage_WhosInViewMapCommand", source: viewModel));
            viewMapForPunchMap.GestureRecognizers.Add(gr);

            mainNavActionItems.Children.Add(viewMapForPunchMap);

            // Uses a smaller 16×16 size than the 20×20 buttons above.
            var filterForPunchMap = new ImageButton
            {
                Source = "Filter.png",
                HeightRequest = 16,
                WidthRequest = 16,
                BackgroundColor = Color.Transparent
            };
            filterForPunchMap.SetBinding(ImageButton.CommandProperty, new Binding("PunchMapScreenPage_PunchMapShowFilterCommand", source: viewModel));
            filterForPunchMap.SetBinding(ImageButton.IsVisibleProperty, new Binding("PunchMapScreenPage_PunchMapShowFilterIsVisible", source: viewModel));
            mainNavActionItems.Children.Add(filterForPunchMap);
            
            //Adding Admin Settings
            var adminSettingsButton = new ImageButton
            {
                Source = "settings_ff621a.png",
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };
            // Larger 40×40 settings control; it is shown only while
            // MorePage_IsAdminManagerOptionsVisible is true.
            adminSettingsButton.SetBinding(ImageButton.CommandProperty, new Binding("MorePage_SettingsCommand", source: viewModel));
            adminSettingsButton.SetBinding(ImageButton.IsVisibleProperty, new Binding("MorePage_IsAdminManagerOptionsVisible", source: viewModel));
            mainNavActionItems.Children.Add(adminSettingsButton);


        }

        /// <summary>
        /// Runs before the tab switches, so setting e.Cancel keeps the current tab selected.
        /// </summary>
        private void dashTabView_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            //This validation works when selection tab index changing
            if (App.AccountStatus.StatusCode == Helpers.AuthorizationStatus.AccountSuspended ||
                  App.AccountStatus.StatusCode == Helpers.AuthorizationStatus.AccountCanceled ||
                  App.AccountStatus.StatusCode == Helpers.AuthorizationStatus.TrialExpired)
            {
                var viewModel = (DashboardViewModel)Content.BindingContext;

                // Assumes e.Index matches the order of DashboardItems.
                var selectItem = viewModel.DashboardItems[e.Index];

                // Example: for a suspended account, selecting "Timecards" is cancelled and the
                // restricted-feature alert is shown, while any other tab switches normally.
                if (selectItem.Title == "Timecards" ||
                    selectItem.Title == "Who's In")
                {
                    e.Cancel = true;
                    viewModel.DisplayRestrictedFeatureAlert();
                }
            }

        }

        /// <summary>
        /// The tap's own selection is cancelled, and the index is applied through SelectedTabIndex
        /// instead, so the change flows through the view model's binding.
        /// </summary>
        private void dashTabView_TabItemTapped(object sender, TabItemTappedEventArgs e)
        {
            var viewModel = (DashboardViewModel)Content.BindingContext;

            var selectTabItem = e.TabItem;
            // IndexOf returns -1 if the tapped item is not in DashboardItems.
            int index = viewModel.DashboardItems.IndexOf(selectTabItem);

            e.Cancel = true;
            // Sets the index later on the main thread, after this tap event has finished.
            Device.BeginInvokeOnMainThread(() =>
            {
                viewModel.SelectedTabIndex = index;
            });
        }
    }
}
