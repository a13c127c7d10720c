/*
 * Runs the main screen after login. It builds one tab per allowed feature from the user's role,
 * moving each tab page's content into an SfTabItem while keeping the page in a dictionary so its
 * view model and appearing callbacks stay reachable. ShowTab swaps the current page and re-raises
 * every header property that depends on it, and each header action forwards to its tab's view
 * model. LoadAppSettingsAsync stores the fetched settings in SettingHelper, may open one prompt,
 * restores the shown tab and starts a Dashboard data load. Chat support sums unread replies into a
 * badge and, once connected, runs a timer that reloads the Dashboard tab; push registration reruns
 * for the newest instance when the token-refresh message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.TabView;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels.Dashboard;
using ZenlaNor.ViewModels.More;
using ZenlaNor.Views;
using ZenlaNor.Views.Dashboard;
using ZenlaNor.Views.More;
using ZenlaNor.Views.Popups;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// The main screen after login: the top bar, the drawer and the tab view whose tabs are the
    /// Content of the tab pages (each keeping its own view model as BindingContext).
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        private readonly IAppSetting _appSettingService;
        private readonly IPunch _punchService;
        private readonly IMessaging _messagingService;
        /// <summary>
        /// Non-null once RealtimeChatServiceInit has started a connection. StopConversationHub sets
        /// it back to null, which lets a later init connect again.
        /// </summary>
        private IChat _chatService;

        /// <summary>
        /// Maps each tab item to the page whose Content it now shows. The page keeps the view model
        /// as its BindingContext, so TabViewModel and the appearing callbacks go through it.
        /// </summary>
        private readonly Dictionary<SfTabItem, ContentPage> _tabPages = new Dictionary<SfTabItem, ContentPage>();
        /// <summary>
        /// Icons are kept per tab only to build the flyout menu entries.
        /// </summary>
        private readonly Dictionary<SfTabItem, string> _tabIcons = new Dictionary<SfTabItem, string>();
        /// <summary>
        /// Starts at -1 so the first assignment, even 0, passes the setter's equality check and
        /// raises a change.
        /// </summary>
        private int _selectedTabIndex = -1;
        private bool _navigationDrawerIsOpen;
        private string _mainNavHeaderTitle;
        private bool _isMainHeaderIconVisible = true;
        private string _chatBadgeText;
        private int _unreadMessagesCount;
        private bool _chatButtonIsVisible;
        private AppSetting _appSettings = new AppSetting();
        private string _profilePicUrl;
        /// <summary>
        /// The timer callback returns this flag, so clearing it ends the timer at its next tick.
        /// </summary>
        private bool _isDashboardRefreshTimerRunning;
        /// <summary>
        /// Limits ShowAppSettingsPromptsAsync to at most one prompt per instance.
        /// </summary>
        private bool _appSettingsPromptsShown;

        /// <summary>
        /// Needs AccountAuthData[0] to exist. The role flags are independent substring tests on the
        /// lowercased enum names, so one role string can set more than one flag; a null role sets
        /// none.
        /// </summary>
        public DashboardViewModel(bool isFromPushNotification = false, bool isNewAccount = false, bool punchTabSelected = false) : base(null)
        {
            IsFromPushNotification = isFromPushNotification;
            IsNewAccount = isNewAccount;
            _appSettingService = DependencyService.Get<IAppSetting>();
            _punchService = DependencyService.Get<IPunch>();
            _messagingService = DependencyService.Get<IMessaging>();

            var authData = SettingHelper.AccountAuthData[0];
            var role = authData.UserRole ?? "";
            IsAdmin = role.Contains(UserRoles.Admin.ToString().ToLower());
            IsManager = role.Contains(UserRoles.Manager.ToString().ToLower());
            IsEmployee = role.Contains(UserRoles.Employee.ToString().ToLower());

            DisplayUserName = authData.UserName;
            CompanyName = authData.fldAccountCompanyName;
            UserInitials = authData.UserName;
            // Admin takes precedence over manager, and anything else shows as employee. For
            // example, a role containing both "admin" and "manager" gets "A".
            BadgeRoleLetter = IsAdmin ? "A" : IsManager ? "M" : "E";
            UserRoleBadgeBgColor = IsAdmin ? Color.FromHex("#FF621A") : IsManager ? Color.FromHex("#2D9CDB") : Color.FromHex("#27AE60");
            RoleSummary = IsAdmin ? "Administrator" : IsManager ? "Manager" : "Employee";
            AccountPIN = string.IsNullOrEmpty(SettingHelper.AccountDisplayID) ? "" : $"Account PIN: {SettingHelper.AccountDisplayID}";
            IsAccountPINVisible = !string.IsNullOrEmpty(AccountPIN);
            ProfilePicUrl = SettingHelper.ProfilePicUrl;
            ShouldShowProfilePicEdit = IsEmployee;
            // Starts from the stored hub address; LoadAppSettingsAsync later replaces it with the
            // server's value.
            ChatButtonIsVisible = !string.IsNullOrEmpty(SettingHelper.ChatHubUrl);

            FlyoutMenuItems = new List<FlyoutMenuItem>();
            // Tabs are built before push registration and the token subscription, and BuildTabs
            // already shows the selected tab.
            BuildTabs(punchTabSelected);

            RegisterPushNotificationAsync();
            // Only the newest dashboard answers: one left by a logout or an earlier start stays subscribed until it is collected.
            _newest = this;
            MessagingCenter.Subscribe<object>(this, PushTokenRefreshedMessage, sender => { if (_newest == this) RegisterPushNotificationAsync(); });
        }

        #region Properties

        public bool IsFromPushNotification { get; set; }
        public bool IsNewAccount { get; }
        public bool IsAdmin { get; }
        public bool IsManager { get; }
        public bool IsEmployee { get; }

        /// <summary>
        /// Set when the dashboard is hidden, so the Dashboard tab reloads everything on its next appearance.
        /// </summary>
        public bool ShouldFullRefreshDashboard { get; set; }

        /// <summary>
        /// A null value is replaced by an empty AppSetting, so bindings never read through null.
        /// </summary>
        public AppSetting AppSettings { get => _appSettings; set { _appSettings = value ?? new AppSetting(); OnPropertyChanged(); } }

        public TabItemCollection DashboardItems { get; } = new TabItemCollection();

        public List<FlyoutMenuItem> FlyoutMenuItems { get; }

        public ContentPage CurrentPage { get; private set; }

        public string CurrentPageTitle { get; private set; }

        /// <summary>
        /// Setting this only stores the index and raises the change. Showing the tab is left to
        /// ShowTab, which is called from the tab view's selection command or directly.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (_selectedTabIndex == value)
                    return;
                _selectedTabIndex = value;
                OnPropertyChanged();
            }
        }

        public bool NavigationDrawerIsOpen { get => _navigationDrawerIsOpen; set { _navigationDrawerIsOpen = value; OnPropertyChanged(); } }
        public string MainNavHeaderTitle { get => _mainNavHeaderTitle; set { _mainNavHeaderTitle = value; OnPropertyChanged(); } }
        public bool IsMainHeaderIconVisible { get => _isMainHeaderIconVisible; set { _isMainHeaderIconVisible = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsMainHeaderTextVisible)); } }
        public bool IsMainHeaderTextVisible => !IsMainHeaderIconVisible;
        public bool FlyoutButtonIsVisible => true;
        public bool BackButtonIsVisible => false;
        /// <summary>
        /// Action items hide only while the chat button shows. With the chat flag on and the
        /// Dashboard tab current they are hidden; on any other tab, or with the flag off, they are
        /// visible.
        /// </summary>
        public bool MainNavActionItemsIsVisible => !ChatButtonIsVisible || CurrentPageTitle != "Dashboard";
        /// <summary>
        /// The getter combines the stored flag with the current title, so ShowTab re-raises it
        /// whenever the tab changes.
        /// </summary>
        public bool ChatButtonIsVisible { get => _chatButtonIsVisible && CurrentPageTitle == "Dashboard"; set { _chatButtonIsVisible = value; OnPropertyChanged(); OnPropertyChanged(nameof(MainNavActionItemsIsVisible)); } }
        public bool IsChatButtonEnabled => App.IsConnected;
        public string ChatBadgeText { get => _chatBadgeText; set { _chatBadgeText = value; OnPropertyChanged(); } }
        /// <summary>
        /// The badge text follows the count. For example, 3 shows "3", while 0 or less shows an
        /// empty badge.
        /// </summary>
        public int UnreadMessagesCount { get => _unreadMessagesCount; set { _unreadMessagesCount = value; OnPropertyChanged(); ChatBadgeText = value > 0 ? value.ToString() : ""; } }

        public string DisplayUserName { get; }
        public string CompanyName { get; }
        public string UserInitials { get; }
        public string BadgeRoleLetter { get; }
        public Color UserRoleBadgeBgColor { get; }
        public string RoleSummary { get; }
        public string AccountPIN { get; }
        public bool IsAccountPINVisible { get; }
        public bool ShouldShowProfilePicEdit { get; }
        public bool IsBeta => false;
        public string ProfilePicUrl { get => _profilePicUrl; set { _profilePicUrl = value; OnPropertyChanged(); OnPropertyChanged(nameof(AvatarContentType)); } }
        public ContentType AvatarContentType => string.IsNullOrEmpty(ProfilePicUrl) ? ContentType.Initials : ContentType.Custom;

        public bool IsGPSBreadCrumbTrackingEnabled { get; private set; }
        public bool IsGPSTrackingRunning { get; private set; }

        // Header actions of the tab pages: each shows only while its tab is current and forwards to the tab's view model.
        public Command TimeCardSummaryPage_EmailTimecardCommand => new Command(() => TabViewModel<TimeCardSummaryViewModel>()?.EmailTimecardCommand.Execute(null));
        public bool TimeCardSummaryPage_EmailTimecardIsVisible => CurrentPage is TimeCardSummaryPage;
        /// <summary>
        /// A missing tab view model counts as loading, so the action is disabled rather than
        /// enabled with nothing to forward to.
        /// </summary>
        public bool TimeCardSummaryPage_EmailTimecardIsEnabled => !(TabViewModel<TimeCardSummaryViewModel>()?.IsLoading ?? true);
        public Command TimeCardSummaryPage_AddTimeCardEntryCommand => new Command(() => TabViewModel<TimeCardSummaryViewModel>()?.AddTimeCardEntryCommand.Execute(null));
        public bool TimeCardSummaryPage_AddTimeCardEntryIsVisible => CurrentPage is TimeCardSummaryPage && (TabViewModel<TimeCardSummaryViewModel>()?.IsAddTimeCardEntryVisible ?? false);
        public bool TimeCardSummaryPage_AddTimeCardEntryIsEnabled => TimeCardSummaryPage_EmailTimecardIsEnabled;
        public Command PTODashboardPage_AddPTOCommand => new Command(() => TabViewModel<PtoDashboardViewModel>()?.AddPTOCommand.Execute(null));
        public bool PTODashboardPage_AddPTOIsVisible => CurrentPage is PTODashboardPage;
        public bool PTODashboardPage_AddPTOIsEnabled => !(TabViewModel<PtoDashboardViewModel>()?.IsLoading ?? true);
        public Command WhosInPage_WhosInViewMapCommand => new Command(() => TabViewModel<WhosInViewModel>()?.ViewMapCommand.Execute(null));
        public bool WhosInPage_WhosInViewMapIsVisible => CurrentPage is WhosInPage;
        public Command PunchMapScreenPage_PunchMapShowFilterCommand => new Command(() => TabViewModel<PunchMapViewModel>()?.FilterCommand.Execute(null));
        public bool PunchMapScreenPage_PunchMapShowFilterIsVisible => CurrentPage is PunchMapScreenPage;
        public Command MorePage_SettingsCommand => new Command(() => TabViewModel<MoreViewModel>()?.SettingsCommand.Execute(null));
        public bool MorePage_IsAdminManagerOptionsVisible => CurrentPage is MorePage && (IsAdmin || IsManager);

        #endregion

        #region Commands

        private Command _flyoutMenuButtonTappedCommand;
        public Command FlyoutMenuButtonTappedCommand => _flyoutMenuButtonTappedCommand ?? (_flyoutMenuButtonTappedCommand = new Command(() => NavigationDrawerIsOpen = !NavigationDrawerIsOpen));

        private Command _backButtonCommand;
        /// <summary>
        /// Index 0 is always the Dashboard tab, because BuildTabs adds it first.
        /// </summary>
        public Command BackButtonCommand => _backButtonCommand ?? (_backButtonCommand = new Command(() => SelectedTabIndex = 0));

        private Command _chatButtonClickedCommand;
        public Command ChatButtonClickedCommand => _chatButtonClickedCommand ?? (_chatButtonClickedCommand = new Command(GoToConversationsListPage));

        private Command _dashTabViewSelectionChangedCommand;
        /// <summary>
        /// Without a tab view, it re-shows the current index, which ShowTab ignores when that page
        /// is already current.
        /// </summary>
        public Command DashTabViewSelectionChangedCommand => _dashTabViewSelectionChangedCommand ?? (_dashTabViewSelectionChangedCommand = new Command<SfTabView>(tabView => ShowTab(tabView?.SelectedIndex ?? SelectedTabIndex)));

        private Command _flyoutMenuSelectionChangedCommand;
        public Command FlyoutMenuSelectionChangedCommand => _flyoutMenuSelectionChangedCommand ?? (_flyoutMenuSelectionChangedCommand = new Command<SfListView>(FlyoutMenuSelectionChanged));

        private Command _aboutUsCommand;
        public Command AboutUsCommand => _aboutUsCommand ?? (_aboutUsCommand = new Command(async () =>
        {
            NavigationDrawerIsOpen = false;
            await PopupNavigation.Instance.PushAsync(new AboutUsPopup(), false);
        }));

        private Command _editProfilePicCommand;
        public Command EditProfilePicCommand => _editProfilePicCommand ?? (_editProfilePicCommand = new Command(async () => await EditProfilePicAsync()));

        #endregion

        #region Tabs

        /// <summary>
        /// Tab order is fixed: Dashboard, then Punch for employees, then either Timecards and Who's
        /// In for admins or managers or PTO for everyone else, then More. For example, a role that
        /// is both admin and employee gets Dashboard, Punch, Timecards, Who's In, More.
        /// </summary>
        private void BuildTabs(bool punchTabSelected)
        {
            var punchAllowed = IsEmployee;
            AddTab("Dashboard", "dashboard_active.png", new DashPage(), new DashViewModel());
            if (punchAllowed)
                AddTab("Punch", "Clock.png", new EmployeePunchScreen(), new EmployeePunchScreenModel(false) { IsNavBarVisible = false });
            if (IsAdmin || IsManager)
            {
                AddTab("Timecards", "Summary_active.png", new TimeCardSummaryPage(), new TimeCardSummaryViewModel(true));
                AddTab("Who's In", "whos_in_active.png", new WhosInPage(), new WhosInViewModel(true));
            }
            else
            {
                AddTab("PTO", "PTO_active.png", new PTODashboardPage(), new PtoDashboardViewModel(true));
            }
            var moreViewModel = new MoreViewModel();
            // MoreViewModel follows this view model's property changes through this handler.
            PropertyChanged += moreViewModel.MainDashViewModel_PropertyChanged;
            AddTab("More", "more.png", new MorePage(), moreViewModel);

            foreach (var item in DashboardItems)
            {
                // The flyout mirrors the tabs. FlyoutMenuSelectionChanged finds a tab by this
                // Name, which is the tab title.
                FlyoutMenuItems.Add(new FlyoutMenuItem { Name = item.Title, DisplayTitle = item.Title, ImageSource = _tabIcons[item], TextColor = Color.Black });
            }

            // When no Punch tab exists the lookup yields -1, which Math.Max turns into 0.
            var index = punchTabSelected ? DashboardItems.IndexOf(DashboardItems.FirstOrDefault(x => x.Title == "Punch")) : 0;
            SelectedTabIndex = Math.Max(index, 0);
            // Called explicitly because the SelectedTabIndex setter does not show a tab.
            ShowTab(SelectedTabIndex);
        }

        private void AddTab(string title, string icon, ContentPage page, BaseViewModel viewModel)
        {
            // Every tab view model shares this view model's Navigation.
            viewModel.Navigation = Navigation;
            // The header actions are enabled once the tab has loaded.
            viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsLoading))
                    foreach (var name in new[] { nameof(TimeCardSummaryPage_EmailTimecardIsEnabled), nameof(TimeCardSummaryPage_AddTimeCardEntryIsEnabled), nameof(PTODashboardPage_AddPTOIsEnabled) })
                        OnPropertyChanged(name);
            };
            page.BindingContext = viewModel;
            var content = page.Content;
            // The page's content moves into the tab; it keeps the page's view model.
            page.Content = null;
            // Set on the detached content directly, so the tab's binding context does not depend
            // on inheriting it from the page it left.
            content.BindingContext = viewModel;
            var tabItem = new SfTabItem { Title = title, Content = content };
            _tabIcons[tabItem] = icon;
            // The page is kept even though its content moved, because its BindingContext and
            // appearing callbacks are still used.
            _tabPages[tabItem] = page;
            DashboardItems.Add(tabItem);
        }

        /// <summary>
        /// Returns the first tab view model of type T, subclasses included, or null when no tab has
        /// one. The lookup goes through each page's BindingContext.
        /// </summary>
        private T TabViewModel<T>() where T : BaseViewModel
        {
            return _tabPages.Values.Select(p => p.BindingContext).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Ignores out-of-range indexes and the page that is already current. Otherwise the old
        /// page gets its disappearing callback before the new one gets its appearing callback.
        /// Every header property computed from CurrentPage or its title is then re-raised, since
        /// none of them raise changes by themselves.
        /// </summary>
        private void ShowTab(int index)
        {
            if (index < 0 || index >= DashboardItems.Count)
                return;

            var page = _tabPages[DashboardItems[index]];
            if (page == CurrentPage)
                return;

            (CurrentPage as IContentPageTabView)?.OnContentDisappearing();
            CurrentPage = page;
            CurrentPageTitle = DashboardItems[index].Title;
            (CurrentPage as IContentPageTabView)?.OnContentAppearing();

            // The header shows the icon only on the Dashboard tab and text on every other tab.
            IsMainHeaderIconVisible = CurrentPageTitle == "Dashboard";
            MainNavHeaderTitle = CurrentPageTitle;
            foreach (var name in new[] { nameof(CurrentPage), nameof(CurrentPageTitle), nameof(ChatButtonIsVisible), nameof(MainNavActionItemsIsVisible),
                nameof(TimeCardSummaryPage_EmailTimecardIsVisible), nameof(TimeCardSummaryPage_EmailTimecardIsEnabled), nameof(TimeCardSummaryPage_AddTimeCardEntryIsVisible),
                nameof(TimeCardSummaryPage_AddTimeCardEntryIsEnabled), nameof(PTODashboardPage_AddPTOIsVisible), nameof(PTODashboardPage_AddPTOIsEnabled),
                nameof(WhosInPage_WhosInViewMapIsVisible), nameof(PunchMapScreenPage_PunchMapShowFilterIsVisible), nameof(MorePage_IsAdminManagerOptionsVisible) })
            {
                OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Clears CurrentPage even when no tab has that title. This keeps the next ShowTab for the
        /// same index from being skipped by its equality check, so appearing is sent again.
        /// </summary>
        public void HandleTabItemDisAppearing(string pageTitle)
        {
            var tabItem = DashboardItems.FirstOrDefault(x => x.Title == pageTitle);
            if (tabItem != null)
            {
                (_tabPages[tabItem] as IContentPageTabView)?.OnContentDisappearing();
            }
            // The tab appears again when the dashboard comes back (LoadAppSettingsAsync, full refresh).
            CurrentPage = null;
        }

        /// <summary>
        /// Selects the tab named by the tapped item, then clears the list selection so the same
        /// item can be tapped again. The drawer closes in every case, including an unmatched or
        /// empty selection.
        /// </summary>
        private void FlyoutMenuSelectionChanged(SfListView listView)
        {
            if (listView?.SelectedItem is FlyoutMenuItem item)
            {
                var tabItem = DashboardItems.FirstOrDefault(x => x.Title == item.Name);
                if (tabItem != null)
                {
                    SelectedTabIndex = DashboardItems.IndexOf(tabItem);
                }
                listView.SelectedItem = null;
            }
            NavigationDrawerIsOpen = false;
        }

        public void DisplayRestrictedFeatureAlert()
        {
            // Falls back to an empty title and a generic message when no account status is set.
            Application.Current.MainPage.DisplayAlert(App.AccountStatus?.StatusMessageTitle ?? "", App.AccountStatus?.StatusMessage ?? "This feature is not available for your account.", "OK");
        }

        #endregion

        #region Data

        /// <summary>
        /// Settings failures are caught before the tab restore, so the restore and the Dashboard
        /// load below still run.
        /// </summary>
        public async Task LoadAppSettingsAsync()
        {
            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                var settings = await _appSettingService.GetAppSettings(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, authData.fldAdminPID,
                    authData.fldAdditionalAdminPID, authData.fldManagerPID, authData.fldEmployeePID);
                if (settings != null)
                {
                    AppSettings = settings;
                    ProfilePicUrl = settings.ProfilePicUrl;
                    ChatButtonIsVisible = !string.IsNullOrEmpty(settings.ChatHubUrl);
                    // The first login learns the hub address here, after OnAppearing skipped the chat calls.
                    bool isNewChatHubUrl = string.IsNullOrEmpty(SettingHelper.ChatHubUrl) && !string.IsNullOrEmpty(settings.ChatHubUrl);
                    // Overwritten only after isNewChatHubUrl has compared the old value with the
                    // new one.
                    SettingHelper.ChatHubUrl = settings.ChatHubUrl;
                    // Keeps the settings that other pages read from SettingHelper (schedule mode, time card approval, labels).
                    await DependencyService.Get<IAuthentication>().GetAppSettingsAsync();
                    GetGPSBreadCrumbStatus();
                    // Lets a punch tab view model, if one exists, react to the new settings.
                    TabViewModel<PunchScreenViewModelBase>()?.OnAppSettingsLoaded();
                    // Chat starts here only when a hub address appears for the first time and only
                    // while the dashboard page is on top.
                    if (isNewChatHubUrl && App.GetCurrentPage(Application.Current.MainPage) is DashboardPage)
                    {
                        await UpdateChatBadgeAsync();
                        // Not once the user has left the dashboard meanwhile: its OnAppearing starts listening on the way back.
                        if (App.GetCurrentPage(Application.Current.MainPage) is DashboardPage)
                            await RealtimeChatServiceInit();
                    }
                    await ShowAppSettingsPromptsAsync(settings);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // CurrentPage is cleared first so ShowTab does not skip the same page and sends
            // appearing again.
            if (ShouldFullRefreshDashboard || CurrentPage == null)
            {
                ShouldFullRefreshDashboard = false;
                CurrentPage = null;
                ShowTab(SelectedTabIndex);
            }
            // The Dashboard tab's page only gets its content's appearing, so its data and banner load here.
            if (CurrentPageTitle == "Dashboard")
                LoadDashboardData();
        }

        /// <summary>
        /// Keeps what the popups read and opens, once per dashboard, the first prompt the settings ask
        /// for: the app update, the free-plan upgrade, or (for administrators who have not hidden it)
        /// the merged-users report.
        /// </summary>
        private async Task ShowAppSettingsPromptsAsync(AppSetting settings)
        {
            // Stored on every call, even when the prompt below is skipped, because the popups read
            // these settings.
            SettingHelper.ForceAppUpdateStatus = settings.ForceAppUpdateStatus;
            SettingHelper.AppUpdateTitle = settings.AppUpdateTitle;
            SettingHelper.AppUpdateDescription = settings.AppUpdateDescription;
            SettingHelper.IsPayrollEnabled = settings.IsPayrollEnabled;
            SettingHelper.AccountHasPayroll = settings.AccountHasPayroll;
            SettingHelper.ShouldShowFreeAccountUpgradeDialog = settings.ShouldShowFreeAccountUpgradeDialog;
            SettingHelper.FreeAccountUpgradeDescription = settings.FreeAccountUpgradeDescription;
            SettingHelper.FreeAccountUpgradeNote = settings.FreeAccountUpgradeNote;
            SettingHelper.IsFreeAccountUpgradeDialogSkippable = settings.IsFreeAccountUpgradeDialogSkippable;

            // Only while this dashboard is what the user sees.
            var shownPage = App.GetCurrentPage(Application.Current.MainPage) as DashboardPage;
            // Skips when this instance already showed a prompt, when another dashboard instance is
            // on screen, or when any popup is open.
            if (_appSettingsPromptsShown || shownPage?.Content?.BindingContext != this || PopupNavigation.Instance.PopupStack.Count > 0)
                return;
            // Marked before the first await, so a call that overlaps this one cannot open a second
            // prompt.
            _appSettingsPromptsShown = true;
            // Only the first matching prompt opens. For example, status "Required" with a
            // description opens the update popup, while the same status with a blank description
            // falls through to the upgrade check.
            var updateStatus = settings.ForceAppUpdateStatus?.ToLower();
            if ((updateStatus == "required" || updateStatus == "recommended") && !string.IsNullOrWhiteSpace(settings.AppUpdateDescription))
                await PopupNavigation.Instance.PushAsync(new UpdateAppPopup(), false);
            else if (settings.ShouldShowFreeAccountUpgradeDialog)
                await PopupNavigation.Instance.PushAsync(new FreeAccountUpgradePopup(), false);
            else if (IsAdmin && settings.UserSummaryMergedUsers?.Count > 0 && SettingHelper.IsUserConsolidationHidden != "True" && !App.UserConsolidationSummarySkipped)
                await PopupNavigation.Instance.PushAsync(new UserConsolidationReport(settings.UserSummaryMergedUsers, null), false);
        }

        /// <summary>
        /// Sets the refresh flag before loading, since DashViewModel drops results when the flag is
        /// false. The load is not awaited, and the banner is configured at once from stored
        /// settings.
        /// </summary>
        public void LoadDashboardData()
        {
            var dashViewModel = TabViewModel<DashViewModel>();
            if (dashViewModel != null)
            {
                dashViewModel.ShouldRunRefreshDashboardTask = true;
                dashViewModel.LoadDashboardData();
                dashViewModel.ConfigureCustomerBanner();
            }
        }

        /// <summary>
        /// Runs only for employees, who are the only users with a Punch tab. The tab title takes
        /// the OriginalPrimary resource colour for any status other than OUT, and the default
        /// colour when OUT.
        /// </summary>
        public async Task GetEmployeePunchStatusAsync()
        {
            if (!IsEmployee)
                return;

            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                var punch = await _punchService.GetPunchStatusAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, authData.fldEmployeePID, true);
                var punchTab = DashboardItems.FirstOrDefault(x => x.Title == "Punch");
                if (punch != null && punchTab != null)
                {
                    punchTab.TitleFontColor = punch.Punchstatus == PunchStatusType.OUT.ToString() ? Color.Default : (Color)Application.Current.Resources["OriginalPrimary"];
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void GetGPSBreadCrumbStatus()
        {
            // Enabled when the stored setting matches the On name in any case; a null setting
            // counts as off.
            IsGPSBreadCrumbTrackingEnabled = SettingHelper.GpsTracking?.ToUpper() == AppFeatureStatus.On.ToString().ToUpper();
            // Reports tracking as not running when no tracking service is registered.
            IsGPSTrackingRunning = DependencyService.Get<ILocationTrackingService>()?.IsLocationTrackingServiceRunning() ?? false;
        }

        /// <summary>
        /// Gives the service the account and employee before stopping it. With no service
        /// registered, nothing happens and IsGPSTrackingRunning keeps its value.
        /// </summary>
        public void StopGPSTrackingService(long accountId, string accountKey, long employeeId)
        {
            var trackingService = DependencyService.Get<ILocationTrackingService>();
            if (trackingService == null)
                return;
            trackingService.AccountID = accountId;
            trackingService.AccountKey = accountKey;
            trackingService.EmployeeID = employeeId;
            trackingService.StopTracking();
            IsGPSTrackingRunning = false;
        }

        /// <summary>
        /// Sent by the platform when the device's push token (SettingHelper.PushToken) is new or changed.
        /// </summary>
        public const string PushTokenRefreshedMessage = "PushTokenRefreshed";

        /// <summary>
        /// Holds the most recently constructed instance. Each constructor overwrites it, and the
        /// token-refresh subscription checks it before registering.
        /// </summary>
        private static DashboardViewModel _newest;

        /// <summary>
        /// Creates or updates this device's push registration for the signed-in user; none while in
        /// kiosk mode or before the platform has given a token.
        /// </summary>
        public async Task RegisterPushNotificationAsync()
        {
            // Nothing is registered without a service, a token or login data, or while group punch
            // is on.
            var pushNotificationService = DependencyService.Get<IPushNotification>();
            string token = SettingHelper.PushToken;
            if (pushNotificationService == null || string.IsNullOrWhiteSpace(token) || SettingHelper.AccountAuthData == null || SettingHelper.StateData?.GroupPunchOn == true)
                return;

            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                long accountId = Convert.ToInt64(authData.fldAccountPID);
                // A registration this device already has is updated with the (maybe new) token.
                string registrationId = SettingHelper.PushRegistrationId;
                // A stored registration id is reused; an id is requested from the server only when
                // none is stored.
                if (string.IsNullOrWhiteSpace(registrationId))
                    registrationId = (await pushNotificationService.GetPushRegistrationIdOrRequestNewOne(accountId, authData.fldAccountKey, token))?.RegistrationID;
                if (string.IsNullOrEmpty(registrationId))
                    return;

                // Tags scope the registration. For example, account 42 with employee 7 gives
                // "account:42" and "employee:7", while an employee id of 0 sends only the account
                // tag.
                var tags = new List<string> { $"account:{accountId}" };
                if (authData.fldEmployeePID > 0)
                    tags.Add($"employee:{authData.fldEmployeePID}");
                var device = new DeviceRegistration { Platform = "fcm", Handle = token, Tags = tags };
                if (await pushNotificationService.CreateOrUpdatePushRegistration(accountId, authData.fldAccountKey, authData.UserRole, registrationId,
                    authData.fldAdditionalAdminPID, authData.fldManagerPID, authData.fldEmployeePID, device))
                {
                    // The id is kept only when the create-or-update call succeeds, so after a
                    // failure a new id is requested next time.
                    SettingHelper.PushRegistrationId = registrationId;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void GoToConversationsListPage()
        {
            App.PushModalPage(new Views.Messaging.ConversationsPage(), new Messaging.ConversationsViewModel());
        }

        public async Task UpdateChatBadgeAsync()
        {
            if (_messagingService == null || string.IsNullOrEmpty(SettingHelper.ChatHubUrl))
                return;

            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                var conversations = await _messagingService.GetConversations(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, authData.fldAdminPID,
                    authData.fldAdditionalAdminPID, authData.fldManagerPID, authData.fldEmployeePID);
                // Sums unread replies across conversations, counting null as 0. For example, 2,
                // null and 3 give 5, and no conversations give 0.
                UnreadMessagesCount = conversations?.Sum(x => x.RepliesSinceLastRead ?? 0) ?? 0;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Listens for conversation updates so the chat badge follows new messages.
        /// </summary>
        public async Task RealtimeChatServiceInit()
        {
            // Returns at once while a connection exists or when no hub address is known, so
            // repeated calls do not connect twice.
            if (_chatService != null || string.IsNullOrEmpty(SettingHelper.ChatHubUrl))
                return;

            try
            {
                _chatService = DependencyService.Get<IChat>();
                if (_chatService == null)
                    return;
                // Kept locally: the dashboard may disappear (StopConversationHub) or the user log out while this runs.
                var chatService = _chatService;
                var authData = SettingHelper.AccountAuthData[0];
                chatService.ConversationUpdated += ChatService_ConversationUpdated;
                await chatService.CreateConversationUpdatesConnection();
                var uniqueUserId = await _messagingService.GetUniqueUserId(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey,
                    authData.fldAdditionalAdminPID > 0 ? authData.fldAdditionalAdminPID : authData.fldAdminPID, authData.fldManagerPID, authData.fldEmployeePID);
                // Registers only if StopConversationHub has not cleared or replaced the service
                // during the awaits above.
                if (!string.IsNullOrEmpty(uniqueUserId) && _chatService == chatService)
                    await chatService.RegisterForConversationUpdates(uniqueUserId);
                _isDashboardRefreshTimerRunning = true;
                // Takes the interval in seconds from the stored setting, with 60 passed as the
                // fallback and 10 as the floor. For example, "5" gives 10 and "120" gives 120.
                Device.StartTimer(TimeSpan.FromSeconds(Math.Max(TryConvert.ToInt64(SettingHelper.RealTimeUpdatesMaxFrequency, 60), 10)), () =>
                {
                    // Reloads only while the Dashboard tab is current; the returned flag keeps or
                    // ends the timer.
                    if (_isDashboardRefreshTimerRunning && CurrentPageTitle == "Dashboard")
                        LoadDashboardData();
                    return _isDashboardRefreshTimerRunning;
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void ChatService_ConversationUpdated(object sender, Events.ConversationUpdateEventArgs e)
        {
            // Every conversation update refetches all conversations to recount the badge.
            UpdateChatBadgeAsync();
        }

        /// <summary>
        /// Unsubscribes before disposing. The finally block nulls the service even if disposing
        /// throws, so RealtimeChatServiceInit can connect again.
        /// </summary>
        public async Task StopConversationHub()
        {
            if (_chatService == null)
                return;

            try
            {
                _chatService.ConversationUpdated -= ChatService_ConversationUpdated;
                await _chatService.Dispose();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                _chatService = null;
            }
        }

        /// <summary>
        /// Takes effect at the timer's next tick, when its callback returns false.
        /// </summary>
        public void StopDashboardRefreshTimer()
        {
            _isDashboardRefreshTimerRunning = false;
        }

        private async Task EditProfilePicAsync()
        {
            try
            {
                // Uses only the first picked photo; when no photo is picked, the method returns
                // without change.
                var photo = (await Plugin.Media.CrossMedia.Current.PickPhotosAsync())?.FirstOrDefault();
                if (photo == null)
                    return;
                var authData = SettingHelper.AccountAuthData[0];
                // The file name is the employee id plus the current UTC ticks, so each upload gets
                // a new name.
                var url = await DependencyService.Get<IAmazonWebService>().UploadTeamProfilePicPhoto(authData.fldEmployeePID, photo.Path, $"{authData.fldEmployeePID}_{DateTime.UtcNow.Ticks}.jpg");
                if (!string.IsNullOrEmpty(url))
                {
                    // Saved to both the settings and the bound property, so the avatar switches to
                    // the new picture at once.
                    SettingHelper.ProfilePicUrl = url;
                    ProfilePicUrl = url;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #endregion
    }
}
