/*
 * Sets up the app's first screen, localization and crash reporting, then reacts to lifecycle
 * events, deep links and navigation requests. The constructor picks the start page from stored
 * login settings, and the constructor, OnResume and OnSleep share a stored session timestamp: a
 * gap of more than NewSessionInactiveMinutes since it was last written is logged as a new session.
 * OnSleep writes the timestamp when the app goes to the background, and OnResume compares against
 * it when the app returns. Static helpers reach the running instance through _app to find the
 * visible page, push modal pages and show alerts.
 */
using Newtonsoft.Json;
using ZenlaNor.Constants;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models;
using ZenlaNor.Resx;
using ZenlaNor.ViewModels;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Syncfusion.Licensing;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;

namespace ZenlaNor
{
    public partial class App : Application
    {
        /// <summary>
        /// Fetched from DependencyService after the start page is chosen; every use checks it for
        /// null, so event logging is skipped when no implementation is registered.
        /// </summary>
        private readonly IEventLog _eventLogService;
        /// <summary>
        /// Set in the constructor and exposed as CurrentApp so the static helpers can reach the
        /// running instance's MainPage.
        /// </summary>
        private static Application _app;

        public static string Version { get; private set; }
        public static string Build { get; private set; }
        public static bool IsBeta { get; set; }

        public static bool UserConsolidationSummarySkipped { get; set; }

        /// <summary>
        /// Gap in minutes after which the next launch or resume counts as a new session, e.g. last
        /// write 10:00 and return at 11:30 logs "Session Started", return at 10:20 does not.
        /// </summary>
        private const int NewSessionInactiveMinutes = 60;

        public App(bool isFromNotification)
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            if (Device.RuntimePlatform == Device.Android)
            {
                Device.SetFlags(new[] { "RadioButton_Experimental" });
            }

            InitializeComponent();

            _app = this;

            InitLocalization();

            try
            {
                // A stored chat hub URL counts as proof of an earlier login and overrides the flag
                // below.
                if (!string.IsNullOrWhiteSpace(SettingHelper.ChatHubUrl))
                {
                    SettingHelper.UserHasLoggedIn = bool.TrueString;
                }

                // Only a stored "false" in any casing shows the benefits page; "True" or any other
                // text goes to sign-up/login, and a null value makes ToLower throw, which the
                // catch handles by marking the user as logged in and showing sign-up/login.
                if (SettingHelper.UserHasLoggedIn.ToLower() == bool.FalseString.ToLower())
                {
                    MainPage = new NavigationPage(new BenefitsPage() { BindingContext = new BenefitsViewModel() });
                }
                else
                {
                    MainPage = new NavigationPage(new SignupLoginPage(isFromNotification, true) { BindingContext = new SignupLoginViewModel(true) });
                }
            }
            catch (Exception ex)
            {
                SettingHelper.UserHasLoggedIn = bool.TrueString;
                MainPage = new NavigationPage(new SignupLoginPage(isFromNotification, true) { BindingContext = new SignupLoginViewModel(true) });
            }

            _eventLogService = DependencyService.Get<IEventLog>();

            // On first run there is no stored time, so the current time is stored and the check
            // below finds no gap.
            if (string.IsNullOrWhiteSpace(SettingHelper.SessionDateTime))
            {
                _sessionDateTime = DateTime.UtcNow;
                SettingHelper.SessionDateTime = _sessionDateTime.ToString();
            }
            else
            {
                // If parsing fails, sessionTime stays DateTime.MinValue, so the check below always
                // sees a gap of more than 60 minutes and treats the launch as a new session.
                DateTime.TryParse(SettingHelper.SessionDateTime, out var sessionTime);
                _sessionDateTime = sessionTime;
            }

            // When the gap is exceeded the stored time is left as is and is next written by
            // OnSleep; otherwise the time is refreshed so the session continues.
            if (DateTime.UtcNow > _sessionDateTime.AddMinutes(NewSessionInactiveMinutes))
            {
                if (SettingHelper.AccountAuthData != null && _eventLogService != null && IsConnected)
                {
                    _eventLogService.LogEventAsync("Session Started", "", "EventLog");
                }
            }
            else
            {
                _sessionDateTime = DateTime.UtcNow;
                SettingHelper.SessionDateTime = _sessionDateTime.ToString();
            }
        }

        private void InitLocalization()
        {
            try
            {
                LocalizationResourceManager.Current.Init(AppResources.ResourceManager);
                // A null or unknown language name makes CultureInfo throw; the error is reported
                // and the previous culture stays in use.
                LocalizationResourceManager.Current.CurrentCulture = new System.Globalization.CultureInfo(SettingHelper.CurrentLanguage);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        protected override void OnStart()
        {
            try
            {
                // Starts App Center with analytics and crash reporting; the Analytics and Crashes
                // calls elsewhere in this class depend on it.
                AppCenter.Start("android=YOUR_ANDROID_APPCENTER_SECRET;" +
                                "ios=YOUR_IOS_APPCENTER_SECRET;", typeof(Analytics), typeof(Crashes));

                var parameters = new Dictionary<string, string>
                {
                    { "IsConnected-Internet", IsConnected.ToString() }
                };

                Analytics.TrackEvent("App started (OnStart called)", parameters);
            }
            catch (Exception ex) { }
        }

        protected override void OnResume()
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "IsConnected-Internet", IsConnected.ToString() }
                };

                Analytics.TrackEvent("App resumed (OnResume called)", parameters);

                var currentPage = GetCurrentPage(Current.MainPage);

                // On the dashboard, the keyboard is hidden, subscribers to "RefreshDashboard" are
                // told to reload, and the chat service is started again after OnSleep stopped it.
                if (currentPage is DashboardPage)
                {
                    DependencyService.Get<ICustomToast>().HideKeyboard();
                    MessagingCenter.Send(this, "RefreshDashboard");

                    ((DashboardViewModel)(((GetCurrentPage(Current.MainPage) as DashboardPage).Content).BindingContext))?.RealtimeChatServiceInit();
                }
                // "Opened App" is logged only for an authenticated user who is past the pre-login
                // screens listed here, and only while online.
                if (SettingHelper.AccountAuthData != null && !(currentPage is LoginPage) && !(currentPage is SignupLoginPage) && !(currentPage is BenefitsPage) && !(currentPage is WhoAreYouPage) && !(currentPage is WhoAreYouPage) && !(currentPage is ForgotPasswordPage) && !(currentPage is NewAccountFollowUpPage)
                    && _eventLogService != null && IsConnected)
                {
                    _eventLogService.LogEventAsync("Opened App", "opened app", EventLogTables.RAW_LOG_TABLE);
                    _eventLogService.LogEventAsync("Opened App - Brought to foreground", "", "EventLog");
                }
                
                if (currentPage is Views.Messaging.ConversationPage)
                {
                    ((Views.Messaging.ConversationPage)currentPage).RefreshPage();
                }
                if (currentPage is Views.Messaging.ConversationsPage)
                {
                    ((Views.Messaging.ConversationsPage)currentPage).RefreshPage();
                }

                // Unlike the constructor, this branch does not require auth data before logging a
                // session start.
                if (DateTime.UtcNow > _sessionDateTime.AddMinutes(NewSessionInactiveMinutes))
                {
                    if (_eventLogService != null && IsConnected)
                    {
                        _eventLogService.LogEventAsync("Session Started", "", "EventLog");
                    }
                }
                else
                {
                    _sessionDateTime = DateTime.UtcNow;
                    SettingHelper.SessionDateTime = _sessionDateTime.ToString();
                }  
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);

            // Two link kinds are handled: an email-verification link on the two auth hosts,
            // carrying "signup-token", and a password-reset link on the two www hosts at either
            // reset path, carrying "resetToken"; any other host, path, scheme or a missing token
            // is ignored.
            if (uri.Scheme == "https" && uri.LocalPath == "/complete-registration")
            {
                if (uri.Host == "auth.staging.example" || uri.Host == "auth.production.example")
                {
                    string emailVerificationToken = HttpUtility.ParseQueryString(uri.Query)["signup-token"];
                    if (!string.IsNullOrEmpty(emailVerificationToken))
                    {
                        // The whole navigation stack is replaced, so the user cannot go back from
                        // the verification flow to the page that was open.
                        MainPage = new NavigationPage(new SignupLoginPage(false, true) { BindingContext = new SignupLoginViewModel(false, false, false, false, null, isFromEmailVerificationLink: true, signupToken: emailVerificationToken) });
                        Analytics.TrackEvent("App Opened from Email Verification email link.");
                    }
                }
            }
            else if (uri.Scheme == "https")
            {
                if (uri.LocalPath == "/password-reset.aspx" || uri.LocalPath == "/time-clock/password-reset.aspx")
                {
                    if (uri.Host == "www.staging.example" || uri.Host == "www.production.example")
                    {
                        string resetToken = HttpUtility.ParseQueryString(uri.Query)["resetToken"];
                        if (!string.IsNullOrEmpty(resetToken))
                        {
                            // The reset flow is pushed as a modal over the current page instead of
                            // replacing it.
                            PushModalPage(new ForgotPasswordPage(),
                                new ForgotPasswordViewModel(isFromResetVerificationLink: true, resetToken: resetToken));
                            Analytics.TrackEvent("App Opened from Password Reset link.");
                        }
                    }
                }
            }

        }

        protected override void OnSleep()
        {
            base.OnSleep();

            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "IsConnected-Internet", IsConnected.ToString() }
                };

                Analytics.TrackEvent("App backgrounded (OnSleep called)", parameters);

                if (GetCurrentPage(Current.MainPage) is DashboardPage)
                {
                    // The dashboard view model stops its refresh timer and chat hub while
                    // backgrounded; OnResume restarts the chat service.
                    var vm = (DashboardViewModel)(((GetCurrentPage(Current.MainPage) as DashboardPage).Content).BindingContext);
                    vm.StopDashboardRefreshTimer();
                    vm?.StopConversationHub();
                }

                // This is the time OnResume measures the inactivity gap against.
                _sessionDateTime = DateTime.UtcNow;
                SettingHelper.SessionDateTime = _sessionDateTime.ToString();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns the top page of MainPage's modal stack if there is one, otherwise MainPage, then
        /// unwraps containers; e.g. a modal NavigationPage showing ConversationPage yields
        /// ConversationPage.
        /// </summary>
        public static Page GetCurrentPage(Page mainPage)
        {
            var mainPage1 = mainPage;
            Page modalPage = mainPage1.Navigation.ModalStack.LastOrDefault();
            if (modalPage != null)
            {
                mainPage1 = modalPage;
            }
            return GetOnNavigatedToTargetFromChild(mainPage1);
        }

        public static bool IsConnected => CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// Runs the action only while online; offline, the user sees the connection alert and the
        /// action is never run.
        /// </summary>
        public static async Task ExecuteIfConnected(Func<Task> actionToExecuteIfConnected)
        {
            if (IsConnected)
            {
                await actionToExecuteIfConnected();
            }
            else
            {
                await ShowNetworkConnectionAlert();
            }
        }

        public static async Task ShowNetworkConnectionAlert()
        {
            await CurrentApp.MainPage.DisplayAlert("Error", "Please check your internet connection.", "OK");
        }

        /// <summary>
        /// Returns true when "Ok" is pressed and false when "Report Issue" is pressed.
        /// </summary>
        public static async Task<bool> ShowCrashAlert()
        {
            return await CurrentApp.MainPage.DisplayAlert("", "An error occurred. Please try again later.", "Ok", "Report Issue");
        }

        public static Application CurrentApp => _app;
        public static AccountStatus AccountStatus { get; set; }

        /// <summary>
        /// Replaces MainPage with a dashboard that has no NavigationPage around it; the Navigation
        /// given to the view model is read while the object is built, so it comes from the page
        /// being replaced.
        /// </summary>
        public static void GoToRoot(bool isFromPushNotification)
        {
            CurrentApp.MainPage = new DashboardPage()
            {
                BindingContext = new DashboardViewModel(isFromPushNotification: isFromPushNotification)
                {
                    Navigation = App.Current.MainPage.Navigation,
                },
            };
        }

        /// <summary>
        /// Binds the view model, hides or shows the navigation bar, and pushes the page either
        /// modally (when modal or pushToStack is set) or onto the navigation stack.
        /// </summary>
        public static void PushModalPage(Page page, IViewModel viewModel = null, bool animated = true, bool exitable = true,
            bool removePreviousPage = false, bool pushToStack = false, bool clearStack = false, bool modal = true,
            bool isBindingContext = true, bool hasNavBar = false)
        {
            var navigation = App.Current.MainPage.Navigation;
            if (viewModel != null)
            {
                viewModel.Navigation = navigation;
                if (isBindingContext)
                {
                    page.BindingContext = viewModel;
                }
            }
            NavigationPage.SetHasNavigationBar(page, hasNavBar);

            // clearStack: the pages under the new one are dropped, so Back cannot return to them;
            // removePreviousPage: only the page on top is replaced.
            var pagesToRemove = clearStack ? navigation.ModalStack.Count : removePreviousPage ? Math.Min(1, navigation.ModalStack.Count) : 0;
            if (modal || pushToStack)
            {
                RemoveModalPagesThenPush(navigation, pagesToRemove, page, animated);
            }
            else
            {
                navigation.PushAsync(page, animated);
            }

            // Called right after the push has been started, not after it finishes, because neither
            // push path is awaited here.
            viewModel?.OnInitialize();
        }

        /// <summary>
        /// async void because PushModalPage does not wait; errors cannot reach the caller, so they
        /// are reported to App Center. Pages are popped without animation so only the new page
        /// animates in.
        /// </summary>
        private static async void RemoveModalPagesThenPush(INavigation navigation, int pagesToRemove, Page page, bool animated)
        {
            try
            {
                for (var i = 0; i < pagesToRemove; i++)
                {
                    await navigation.PopModalAsync(false);
                }
                await navigation.PushModalAsync(page, animated);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The page actually shown inside a container page (navigation, tabbed, flyout...).
        /// </summary>
        public static Page GetOnNavigatedToTargetFromChild(Page page)
        {
            // Recursion handles nested containers, e.g. a FlyoutPage whose Detail is a
            // NavigationPage resolves to that NavigationPage's current page; a container with no
            // current page is returned itself.
            switch (page)
            {
                case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                    return GetOnNavigatedToTargetFromChild(navigationPage.CurrentPage);
                case TabbedPage tabbedPage when tabbedPage.CurrentPage != null:
                    return GetOnNavigatedToTargetFromChild(tabbedPage.CurrentPage);
                case CarouselPage carouselPage when carouselPage.CurrentPage != null:
                    return GetOnNavigatedToTargetFromChild(carouselPage.CurrentPage);
                case FlyoutPage flyoutPage when flyoutPage.Detail != null:
                    return GetOnNavigatedToTargetFromChild(flyoutPage.Detail);
                default:
                    return page;
            }
        }

        /// <summary>
        /// Unlike PushModalPage, this awaits the push before OnInitialize, always binds the view
        /// model and never removes pages.
        /// </summary>
        public static async Task PushModalPageAsync(Page page, IViewModel viewModel, bool animated = true)
        {
            if (viewModel != null)
            {
                viewModel.Navigation = App.Current.MainPage.Navigation;
                page.BindingContext = viewModel;
            }

            await App.Current.MainPage.Navigation.PushModalAsync(page, animated);

            viewModel?.OnInitialize();
        }

        public static void SetVersion(string version)
        {
            // Only the first call takes effect, so later calls cannot change the version; SetBuild
            // overwrites on every call.
            if (Version is null)
            {
                Version = version ;
            }
        }

        public static void SetBuild(string build)
        {
            Build = build;
        }
    }
}
