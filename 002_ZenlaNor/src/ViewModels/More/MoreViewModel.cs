/*
 * Builds and drives the More screen. SetMenuItems reads the user's role from
 * SettingHelper.AccountAuthData[0] and feature settings from the dashboard view model. It filters
 * a fixed tile list, splits it between two bound columns and sets visibility flags. A tile tap
 * reaches SelectionChanged, which switches to a matching dashboard tab, enters kiosk mode after
 * confirmation, or passes the tile to NonTabItemSelected to open a modal page. Other commands
 * cover help, settings, password change, GPS tools, browser sign-on and logout. Most paths expect
 * the dashboard to be the current page and account data to be loaded, and failures go to Crashes.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Messaging;
using ZenlaNor.Views.Popups;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.More
{
    /// <summary>
    /// Role checks test whether the UserRole string contains the lower-cased UserRoles enum name,
    /// so one role string can count as several roles at once, and the order of each if/else chain
    /// decides which one wins. Every such check indexes AccountAuthData[0], so it needs signed-in
    /// account data.
    /// </summary>
    public class MoreViewModel : BaseViewModel
    {
        /// <summary>
        /// These services are resolved in the constructor rather than passed in.
        /// _pushNotificationService and _authenticationService are null-checked before use, while
        /// the other two are called directly.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;
        private readonly IAuthentication _authenticationService;
        private readonly IPushNotification _pushNotificationService;
        private readonly IAdministrator _administratorService;

        #region Field Declarations

        /// <summary>
        /// The view binds to these two columns of tiles. SetMenuItems clears and refills these same
        /// instances instead of replacing them, so bindings keep working without the setters
        /// firing.
        /// </summary>
        private ObservableCollection<MoreMenuItem> _menuItemsLeft = new ObservableCollection<MoreMenuItem>();
        private ObservableCollection<MoreMenuItem> _menuItemsRight = new ObservableCollection<MoreMenuItem>();
        private double _listViewHeight = 200;
        private bool _isAdminManagerOptionsVisible;
        private bool _isHelpOptionVisible;
        private bool _isChangePasswordVisible;
        private bool _isGpsToolsVisible;
        /// <summary>
        /// This unread-chat text is copied into the Chat tile when SetMenuItems builds it, and an
        /// empty or whitespace value hides the badge.
        /// </summary>
        private string _chatBadgeText = "";

        #endregion Field Declarations

        #region Constructor

        /// <summary>
        /// Passes null to the base constructor and resolves each service through
        /// DependencyService.Get at construction, so the implementations must be registered before
        /// this view model is created.
        /// </summary>
        public MoreViewModel() : base(null)
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            _authenticationService = DependencyService.Get<IAuthentication>();
            _pushNotificationService = DependencyService.Get<IPushNotification>();
            _administratorService = DependencyService.Get<IAdministrator>();
        }

        public void RefreshPage()
        {
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Replacing the collection through this setter raises a change notification, while adding
        /// or removing items relies on the collection's own notifications.
        /// </summary>
        public ObservableCollection<MoreMenuItem> MenuItemsLeft
        {
            get
            {
                return _menuItemsLeft;
            }

            set
            {
                _menuItemsLeft = value;
                OnPropertyChanged("MenuItemsLeft");
            }
        }

        public ObservableCollection<MoreMenuItem> MenuItemsRight
        {
            get
            {
                return _menuItemsRight;
            }

            set
            {
                _menuItemsRight = value;
                OnPropertyChanged("MenuItemsRight");
            }
        }

        public double ListViewHeight
        {
            get
            {
                return _listViewHeight;
            }

            set
            {
                _listViewHeight = value;
                OnPropertyChanged("ListViewHeight");
            }
        }

        /// <summary>
        /// Read only when SetMenuItems builds the Chat tile. Later unread counts update the tile
        /// directly through MainDashViewModel_PropertyChanged and do not change this value.
        /// </summary>
        public string ChatBadgeText
        {
            get
            {
                return _chatBadgeText;
            }

            set
            {
                _chatBadgeText = value;
                OnPropertyChanged("ChatBadgeText");
            }
        }

        /// <summary>
        /// SetMenuItems sets this together with IsHelpOptionVisible. Both are false only for a user
        /// who is an employee and neither manager nor admin.
        /// </summary>
        public bool IsAdminManagerOptionsVisible
        {
            get { return _isAdminManagerOptionsVisible; }
            set
            {
                _isAdminManagerOptionsVisible = value;
                OnPropertyChanged("IsAdminManagerOptionsVisible");
            }
        }

        public bool IsHelpOptionVisible
        {
            get { return _isHelpOptionVisible; }
            set
            {
                _isHelpOptionVisible = value;
                OnPropertyChanged("IsHelpOptionVisible");
            }
        }

        public bool IsChangePasswordVisible
        {
            get { return _isChangePasswordVisible; }
            set
            {
                _isChangePasswordVisible = value;
                OnPropertyChanged("IsChangePasswordVisible");
            }
        }

        /// <summary>
        /// Copies the dashboard's IsGPSBreadCrumbTrackingEnabled at the time SetMenuItems runs.
        /// </summary>
        public bool IsGpsToolsVisible
        {
            get { return _isGpsToolsVisible; }
            set
            {
                _isGpsToolsVisible = value;
                OnPropertyChanged("IsGpsToolsVisible");
            }
        }

        #endregion Public Properties

        #region Command Property Declarations

        /// <summary>
        /// Each command is created on first read and cached in its field, so the view always binds
        /// to the same instance. This one forwards the command parameter, expected to be the
        /// SfListView, to SelectionChanged.
        /// </summary>
        private Command _selectionChangedCommand;
        public Command SelectionChangedCommand
        {
            get
            {
                return _selectionChangedCommand ?? (_selectionChangedCommand = new Command(parameter =>
                { SelectionChanged(parameter); }));
            }
        }

        private Command _aboutUsCommand;
        public Command AboutUsCommand
        {
            get
            {
                return _aboutUsCommand ?? (_aboutUsCommand = new Command(async () =>
                {
                    try
                    {
                        // Pushes the popup without animation. A failure is tracked but not shown
                        // to the user.
                        await PopupNavigation.Instance.PushAsync(new AboutUsPopup(), false);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }));
            }
        }

        private Command _settingsCommand;
        public Command SettingsCommand
        {
            get
            {
                return _settingsCommand ?? (_settingsCommand = new Command(async () =>
                {
                    // SettingsCommandAssetCommand catches its own exceptions, so no handler is
                    // needed here.
                    await SettingsCommandAssetCommand();
                }));
            }
        }

        private Command _helpCommand;
        public Command HelpCommand
        {
            get
            {
                return _helpCommand ?? (_helpCommand = new Command(async () =>
                {
                    try
                    {
                        // OpenHelpMenu also catches internally, so this outer handler only covers
                        // failures outside it.
                        await OpenHelpMenu();
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }));
            }
        }

        private Command _changePasswordCommand;
        public Command ChangePasswordCommand
        {
            get
            {
                return _changePasswordCommand ?? (_changePasswordCommand = new Command(async () =>
                {
                    try
                    {
                        Analytics.TrackEvent("Change Password clicked (on More page)");
                        // The branches below are tested in order: an admin without an additional
                        // admin id, then an admin with one, then a manager, and anything else
                        // falls to employee settings. Because the checks are substring matches, a
                        // role string holding both admin and manager takes an admin branch.
                        string userRole = SettingHelper.AccountAuthData[0].UserRole;

                        // Example: an fldAdditionalAdminPID of 0 converts to 0, which is <= 0, so
                        // the account settings page opens without any network call.
                        if (userRole.Contains(UserRoles.Admin.ToString().ToLower()) &&
                            Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID) <= 0)
                        {
                            App.PushModalPage(new AccountSettingsPage(), new AccountSettingsViewModel());
                        }
                        else if (userRole.Contains(UserRoles.Admin.ToString().ToLower()) &&
                            Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID) > 0)
                        {
                            // This branch fetches the administrator record from a service, so it
                            // stops with the network alert when offline, before reading any ids.
                            if (!App.IsConnected)
                            {
                                await App.ShowNetworkConnectionAlert();
                                return;
                            }

                            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                            long managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                            string emailAddress = SettingHelper.SessionData.Email;
                            SELLATIXRole role = SELLATIXRole.Owner;
                            long roleId = 0;
                            // Inside this branch the user already matched admin and managerId is
                            // above zero, so this resolves to SELLATIXRole.Administrator with
                            // roleId equal to managerId. For example, an fldAdditionalAdminPID of
                            // 42 gives roleId 42.
                            if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                            {
                                if (managerId > 0)
                                {
                                    roleId = managerId;
                                    role = SELLATIXRole.Administrator;
                                }
                                else
                                {
                                    roleId = accountId;
                                    role = SELLATIXRole.Owner;
                                }
                            }
                            else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                            {
                                roleId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                                role = SELLATIXRole.Manager;
                            }

                            // The administrator is fetched with the raw fldAdditionalAdminPID
                            // value rather than the converted managerId, and the result goes
                            // straight into the settings view model.
                            var administrator = await _administratorService.GetAdministratorByIdAsync(Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID), SettingHelper.AccountAuthData[0].fldAccountKey,
                                SettingHelper.AccountAuthData[0].fldAdditionalAdminPID, emailAddress, role, roleId);
                            App.PushModalPage(new AdministratorSettingPage(), new AdministratorSettingViewModel(administrator));
                        }
                        else if (userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                        {
                            // The manager page opens only for a positive fldManagerPID. A zero or
                            // negative id leaves the tap doing nothing beyond the analytics event.
                            int accountId = SettingHelper.AccountAuthData[0].fldManagerPID;
                            if (accountId > 0)
                            {
                                App.PushModalPage(new ManagerSettingPage(), new ManagerSettingViewModel(null, accountId.ToString(), true));
                            }
                        }
                        else
                        {
                            // Employees, and any role string matching none of the branches above,
                            // get their own settings page keyed by the employee id as text, with 0
                            // as the second argument.
                            string accountId = SettingHelper.AccountAuthData[0].fldEmployeePID.ToString();
                            await App.PushModalPageAsync(new EmployeeSettingsPage(), new EmployeeSettingsViewModel(accountId, 0));
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }));
            }
        }

        private Command _gpsToolsCommand;
        public Command GpsToolsCommand
        {
            get
            {
                return _gpsToolsCommand ?? (_gpsToolsCommand = new Command(async () =>
                {
                    try
                    {
                        // No view model is passed, so the page supplies its own binding context.
                        await App.PushModalPageAsync(new Views.GpsBcTesting.HomePage(), null);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }));
            }
        }

        private Command _launchInBrowserCommand;
        public Command LaunchInBrowserCommand
        {
            get
            {
                return _launchInBrowserCommand ?? (_launchInBrowserCommand = new Command(async () =>
                {
                    try
                    {
                        Analytics.TrackEvent("Launch In Browswer clicked (on More page)");
                        // The sign-on shortcut comes from a remote call, so the command stops with
                        // the network alert when offline.
                        if (!App.IsConnected)
                        {
                            await App.ShowNetworkConnectionAlert();
                            return;
                        }

                        // A null or blank result, which GetSignOnShortCutUrlAsync returns after
                        // its own failures, ends the command without a message.
                        string signOnShortcutUrl = await GetSignOnShortCutUrlAsync();
                        if (string.IsNullOrWhiteSpace(signOnShortcutUrl))
                        {
                            return;
                        }

                        await Launcher.OpenAsync(signOnShortcutUrl);
                    }
                    catch (Exception ex)
                    {
                        // Unlike the other commands, a failure here also shows the crash alert,
                        // and a false answer opens the contact page.
                        Crashes.TrackError(ex);
                        var response = await App.ShowCrashAlert();
                        if (!response)
                        {
                            App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                        }
                    }
                }));
            }
        }


        private Command _logoutCommand;
        public Command LogoutCommand
        {
            get
            {
                return _logoutCommand ?? (_logoutCommand = new Command(async () =>
                {
                    try
                    {
                        Analytics.TrackEvent("Logout clicked (on More page)");
                        // The ids are captured here for the GPS stop and push deregistration calls
                        // below. Both calls run before the settings that hold these values are
                        // cleared.
                        long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                        string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                        long employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);

                        var response = await Application.Current.MainPage.DisplayAlert("", "Sign out of the app?", "Yes", "No");
                        if (response)
                        {
                            // The as-cast yields null when the current page is not a
                            // DashboardPage. The next line then throws, the catch below tracks it,
                            // and the user stays signed in.
                            var mainDashboardPage = App.GetCurrentPage(Application.Current.MainPage) as DashboardPage;
                            var dashboardVM = (DashboardViewModel)mainDashboardPage.Content.BindingContext;

                            // Stop the GPS tracking if running
                            if (dashboardVM.IsGPSBreadCrumbTrackingEnabled)
                            {
                                // Refreshes the running state before IsGPSTrackingRunning is read,
                                // so the stop call is made only for a service that is running now.
                                dashboardVM.GetGPSBreadCrumbStatus();
                                if (dashboardVM.IsGPSTrackingRunning)
                                {
                                    dashboardVM.StopGPSTrackingService(accountId, accountKey, employeeId);
                                }
                            }

                            // Delete the push notification registration
                            if (_pushNotificationService != null && !string.IsNullOrWhiteSpace(SettingHelper.PushRegistrationId))
                            {
                                // Deregistration runs while the account key and registration id
                                // are still stored. A failure here throws into the catch and skips
                                // the sign-out steps below.
                                await _pushNotificationService.DeletePushRegistration(accountId, accountKey, SettingHelper.PushRegistrationId);
                            }

                            // Session state is cleared before the root page is swapped, so the
                            // login page created next starts with no account data.
                            SettingHelper.UserName = null;
                            SettingHelper.AccountAuthData = null;
                            SettingHelper.SessionData = null;
                            SettingHelper.StateData = null;
                            SettingHelper.IsLogout = true;
                            SettingHelper.SelectedAccountId = null;
                            // Assigning MainPage replaces the whole navigation stack, so the
                            // dashboard and every page above it are dropped.
                            Application.Current.MainPage = new NavigationPage(new SignupLoginPage(false, true)
                            {
                                BindingContext = new SignupLoginViewModel(true)
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }));
            }
        }

        #endregion Command Property Declarations

        #region Methods

        /// <summary>
        /// Admins and managers get the shared manage-settings page. Every other role string,
        /// including one that matches neither, gets the employee settings page for fldEmployeePID.
        /// Errors are tracked and not rethrown, so callers need no handler of their own.
        /// </summary>
        public async Task SettingsCommandAssetCommand()
        {
            try
            {
                string userRole = SettingHelper.AccountAuthData[0].UserRole;
                if (userRole.Contains(UserRoles.Manager.ToString().ToLower()) || userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    await App.PushModalPageAsync(new ManageSettingsPage(), new ManageSettingsViewModel());
                }
                else
                {
                    string accountId = SettingHelper.AccountAuthData[0].fldEmployeePID.ToString();
                    await App.PushModalPageAsync(new EmployeeSettingsPage(), new EmployeeSettingsViewModel(accountId, 0));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Sets the menu items based on user role.
        /// </summary>
        public void SetMenuItems()
        {
            // A role string can set more than one of these flags at once, and the rules below
            // combine them rather than picking a single role.
            var userRole = SettingHelper.AccountAuthData[0].UserRole;
            bool isAdmin = userRole.Contains(UserRoles.Admin.ToString().ToLower());
            bool isManager = userRole.Contains(UserRoles.Manager.ToString().ToLower());
            bool isEmployee = userRole.Contains(UserRoles.Employee.ToString().ToLower());

            // The dashboard must be the current page. Otherwise the as-cast gives null, the next
            // line throws, and nothing in this method catches it.
            DashboardPage mainDashboardPage = (App.GetCurrentPage(Application.Current.MainPage) as DashboardPage);
            DashboardViewModel dashboardVM = (DashboardViewModel)mainDashboardPage.Content.BindingContext;

            // Each flag is true only when the setting, upper-cased, equals the upper-cased enum
            // name. A null setting passes through ?. as null, compares false, and so leaves the
            // feature allowed. For example, an EmployeeAllowPunch of "off" gives true, while null
            // gives false.
            var isPunchNotAllowed = dashboardVM.AppSettings.EmployeeAllowPunch?.ToUpper() == AppFeatureStatus.Off.ToString().ToUpper();
            var isCheckNotAllowed = dashboardVM.AppSettings.EmployeeAllowCheckIn?.ToUpper() == AppFeatureStatus.Off.ToString().ToUpper();
            var isGroupPunchNotAllowed = dashboardVM.AppSettings.GroupPunchingEnabled?.ToUpper() == AppFeatureStatus.Off.ToString().ToUpper();
            var isNotAllowedEmployeeSchedule = dashboardVM.AppSettings.PunchSiteSchedule?.ToUpper() == AppFeatureStatus.Off.ToString().ToUpper();
            var isNotAllowedPTO = dashboardVM.AppSettings.PTOEnabled?.ToUpper() == AppFeatureStatus.Off.ToString().ToUpper();
            // This one is compared with a literal rather than an enum name, so any other value,
            // including null, counts as full permission below.
            var isReadOnlyManagerTimeCard = dashboardVM.AppSettings.ManagerTimeCardPermission?.ToUpper() == "READ ONLY";
            // This is true only for the All value. Anything else, including null, is stored as
            // Assigned below.
            var isAssignedManagerEmployee = dashboardVM.AppSettings.ManagerEmployeePermission?.ToUpper() == AppFeatureStatus.All.ToString().ToUpper();
            var isBlockEmployeeForManualTimecards = dashboardVM.AppSettings.EmployeeAllowManualTimeEntry?.ToUpper() == AppFeatureStatus.Off.ToString().ToUpper();
            var isBlockEmployeeForChangePassword = dashboardVM.AppSettings.EmployeeAllowChangingPassword?.ToUpper() == AppFeatureStatus.Off.ToString().ToUpper();

            // Clearing the existing collections keeps the view bound to the same instances across
            // rebuilds.
            MenuItemsLeft.Clear();
            MenuItemsRight.Clear();

            // Tiles are listed in display order, and removals keep the relative order of the rest.
            // PageTitle is the key that the filters, the selection handlers and the chat badge
            // lookup match on, while ItemTitleLine1 and ItemTitleLine2 are only the visible
            // labels.
            var gridItems = new List<MoreMenuItem>
            {
                new MoreMenuItem{ItemImageSource="dashboard_active.png", PageTitle="Dashboard", ItemTitleLine1 = "Dashboard", BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="employees.png", PageTitle="Employees", ItemTitleLine1 = "Employees", BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="Clock.png", PageTitle="Punch", ItemTitleLine1 = "Punch", BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="check_in_active.png", PageTitle="Check In", ItemTitleLine1 = "Check In", BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="Summary_active.png", PageTitle="Timecards", ItemTitleLine1 = "Timecard", ItemTitleLine2 = "Summary", IsItemTitleLine2Visible = true, BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="plus_circ_icon_ff621a.png", PageTitle="Add Hours", ItemTitleLine1 = "Add Hours", BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="whos_in_active.png", PageTitle="Who's In", ItemTitleLine1 = "Who's In", BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="chat_icon_FF621A.png", PageTitle="Chat", ItemTitleLine1 = "Chat", IsNotificationTextVisible = !string.IsNullOrWhiteSpace(ChatBadgeText), NotificationText = ChatBadgeText, BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="Map_active.png", PageTitle="Punch Map", ItemTitleLine1 = "Todays", ItemTitleLine2 = "Punch Map", IsItemTitleLine2Visible = true, BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="Group.png", PageTitle="Group Punch Mode", ItemTitleLine1 = "Kiosk Mode", IsItemTitleLine2Visible = true, BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="PTO_active.png", PageTitle="PTO", ItemTitleLine1 = "PTO", BackgroundColor = Color.FromHex("#f3f3f3")},
                new MoreMenuItem{ ItemImageSource="Schedule.png", PageTitle="Schedule", ItemTitleLine1 = "Schedule", BackgroundColor = Color.FromHex("#f3f3f3")},
            };

            // The non-short-circuiting | evaluates both sides but gives the same result as ||.
            // Kiosk mode stays only for an admin whose group punching is not Off.
            if (!isAdmin | isGroupPunchNotAllowed)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Group Punch Mode");
            }

            // Punch and Check In stay only when the role includes employee and the matching
            // setting is not Off, so a user who is only an admin or manager loses both.
            if (!isEmployee | isPunchNotAllowed)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Punch");
            }

            if (!isEmployee | isCheckNotAllowed)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Check In");
            }

            // When manual entry is Off, Add Hours is removed for an employee who is not also an
            // admin. An employee who is also a manager still loses it here.
            if (isEmployee && !isAdmin && isBlockEmployeeForManualTimecards)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Add Hours");
            }

            // Stored whatever the role: the block flag maps to Off, and anything else maps to On.
            SettingHelper.ManualTimeCardEntry = isBlockEmployeeForManualTimecards ? "Off" : "On";

            // A manager who is not also an admin loses Add Hours when timecard permission is read
            // only. Both permission settings are saved to SettingHelper only on this path, so for
            // other roles they keep their earlier values.
            if (isManager)
            {
                if (isReadOnlyManagerTimeCard && !isAdmin)
                {
                    gridItems.RemoveAll(x => x.PageTitle == "Add Hours");
                }

                SettingHelper.ManagerTimeCardPermission = isReadOnlyManagerTimeCard ? "Read Only" : "Full";
                SettingHelper.ManagerEmployeePermission = isAssignedManagerEmployee ? "All" : "Assigned";
            }

            // The employee-list tiles are hidden only from users who are employees and neither
            // manager nor admin.
            if (isEmployee && !isManager && !isAdmin)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Employees");
                gridItems.RemoveAll(x => x.PageTitle == "Who's In");
            }

            // Schedule and PTO are hidden for every role when their setting is Off.
            if (isNotAllowedEmployeeSchedule)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Schedule");
            }

            if (isNotAllowedPTO)
                gridItems.RemoveAll(x => x.PageTitle == "PTO");

            if (isEmployee && !isManager && !isAdmin && isBlockEmployeeForChangePassword)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Settings");
            }

            if (isEmployee && !isManager && !isAdmin)
            {
                gridItems.RemoveAll(x => x.PageTitle == "Help");
            }

            // Payroll accounts reach the employee site's payroll page.
            if (dashboardVM.AppSettings.IsPayrollEnabled)
            {
                // Payroll is added after all the filters, so no rule above can remove it, and it
                // goes at the end of the order.
                gridItems.Add(new MoreMenuItem { ItemImageSource = "Summary_active.png", PageTitle = "Payroll", ItemTitleLine1 = "Payroll", BackgroundColor = Color.FromHex("#f3f3f3") });
            }

            // A role string that contains none of the three names ends with no tiles, including
            // any Payroll tile just added.
            if (!isEmployee && !isManager && !isAdmin)
            {
                gridItems.Clear();
            }

            // Tiles alternate between the columns, starting with MenuItemsLeft while isRight is
            // true. With five tiles, the first, third and fifth go left and the second and fourth
            // go right, so the left column holds the extra tile when the count is odd.
            var isRight = true;
            foreach (var item in gridItems)
            {
                if (isRight)
                {
                    // Each tile is copied into a new MoreMenuItem, so the column entries are
                    // separate objects from those in gridItems.
                    MenuItemsLeft.Add(new MoreMenuItem
                    {
                        ItemImageSource = item.ItemImageSource,
                        PageTitle = item.PageTitle,
                        ItemTitleLine1 = item.ItemTitleLine1,
                        ItemTitleLine2 = item.ItemTitleLine2,
                        IsItemTitleLine2Visible = item.IsItemTitleLine2Visible,
                        BackgroundColor = item.BackgroundColor,
                        NotificationText = item.NotificationText,
                        IsNotificationTextVisible = item.IsNotificationTextVisible
                    });
                }
                else
                {
                    MenuItemsRight.Add(new MoreMenuItem
                    {
                        ItemImageSource = item.ItemImageSource,
                        PageTitle = item.PageTitle,
                        ItemTitleLine1 = item.ItemTitleLine1,
                        ItemTitleLine2 = item.ItemTitleLine2,
                        IsItemTitleLine2Visible = item.IsItemTitleLine2Visible,
                        BackgroundColor = item.BackgroundColor,
                        NotificationText = item.NotificationText,
                        IsNotificationTextVisible = item.IsNotificationTextVisible
                    });
                }

                isRight = !isRight;
            }

            // Help and admin/manager options appear for anyone who is an admin or manager, and
            // also for a role string with no recognized name.
            if (isEmployee && !isManager && !isAdmin)
            {
                IsHelpOptionVisible = false;
                IsAdminManagerOptionsVisible = false;
            }
            else
            {
                IsHelpOptionVisible = true;
                IsAdminManagerOptionsVisible = true;
            }

            // Only an employee who is neither manager nor admin, and whose
            // EmployeeAllowChangingPassword is Off, loses the password option.
            if (isEmployee && !isManager && !isAdmin && isBlockEmployeeForChangePassword)
            {
                IsChangePasswordVisible = false;
            }
            else
            {
                IsChangePasswordVisible = true;
            }

            // Read once per rebuild, so a later change to the dashboard flag shows only after
            // SetMenuItems runs again.
            IsGpsToolsVisible = dashboardVM.IsGPSBreadCrumbTrackingEnabled;
        }

        /// <summary>
        /// Handles PropertyChanged from a DashboardViewModel. The sender must be that type, since
        /// it is cast directly. Only the existing Chat tile is updated in place, and ChatBadgeText
        /// is left unchanged.
        /// </summary>
        public void MainDashViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("UnreadMessagesCount"))
            {
                DashboardViewModel dashboardViewModel = (DashboardViewModel)sender;

                // The Chat tile is looked up in the left column first, then in the right one.
                // SingleOrDefault would throw if a column held two Chat tiles, and SetMenuItems
                // builds only one. With no Chat tile, for example after an empty rebuild, nothing
                // happens.
                MoreMenuItem chatMenuItem = MenuItemsLeft.SingleOrDefault(x => x.PageTitle == "Chat");
                if (chatMenuItem == null)
                    chatMenuItem = MenuItemsRight.SingleOrDefault(x => x.PageTitle == "Chat");

                if (chatMenuItem != null)
                {
                    // Example: a count of 3 shows the text "3 unread", while 0 or less clears and
                    // hides the badge.
                    if (dashboardViewModel.UnreadMessagesCount > 0)
                    {
                        chatMenuItem.NotificationText = $"{dashboardViewModel.UnreadMessagesCount} unread";
                        chatMenuItem.IsNotificationTextVisible = true;
                    }
                    else
                    {
                        chatMenuItem.NotificationText = "";
                        chatMenuItem.IsNotificationTextVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the help menu by calling the DisplayActionSheet method.
        /// </summary>
        private async Task OpenHelpMenu()
        {
            try
            {
                Analytics.TrackEvent("Help menu clicked (on More page)");
                // Admins and managers see one extra option. Each option string must match the
                // literal it is compared with after the sheet closes, or the choice is ignored
                // without a message.
                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                var isAdministrator = userRole.Contains(UserRoles.Admin.ToString().ToLower());
                var isManager = userRole.Contains(UserRoles.Manager.ToString().ToLower());
                string action = "";
                if (isAdministrator | isManager)
                {
                    action = await Application.Current.MainPage.DisplayActionSheet("Help", "Cancel", null, "Questions? 555-010-0199", "Contact Us", "Help Directory", "Webinars", "Request A Demo");
                }
                else
                {
                    action = await Application.Current.MainPage.DisplayActionSheet("Help", "Cancel", null, "Questions? 555-010-0199", "Contact Us", "Help Directory", "Webinars");
                }
                // Dismissing the sheet can yield Cancel or no text, and neither one is tracked or
                // matched below.
                if (!string.IsNullOrWhiteSpace(action) && action != "Cancel")
                {
                    Analytics.TrackEvent($"{action} clicked (on Help menu - More page)");
                }
                if (action == "Questions? 555-010-0199")
                {
                    // The phone option dials through a tel: URI rather than opening a page.
                    await Launcher.OpenAsync(new Uri("tel:5550100199"));
                }
                else if (action == "Contact Us")
                {
                    await App.PushModalPageAsync(new ContactUsPage(), new ContactUsViewModel());
                }
                else if (action == "Help Directory")
                {
                    await Launcher.OpenAsync("https://www.vendor.example/help.aspx");
                }
                else if (action == "Webinars")
                {
                    await Launcher.OpenAsync("https://www.vendor.example/webinars.aspx");
                }
                else if (action == "Request A Demo")
                {
                    // The demo address is read from configuration under RequestDemoUrl at tap time
                    // rather than written here.
                    await Launcher.OpenAsync(await _configFetcher.GetAsync("RequestDemoUrl"));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Gets the sign on shortcut to use for launching the portal in the browser.
        /// </summary>
        /// <returns>The complete sign on shortcut url.</returns>
        private async Task<string> GetSignOnShortCutUrlAsync()
        {
            try
            {
                // The session password and email are sent to the sign-on service along with the
                // ids. All of these are read before the role check.
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var password = SettingHelper.SessionData.Password;
                var emailAddress = SettingHelper.SessionData.Email;
                var managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                var employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                var role = string.Empty;
                var sellatixLoginUrl = string.Empty;
                var signOnShortCut = string.Empty;
                // The base address is fetched first because both outcomes use it: employees get it
                // unchanged, and admins and managers get it with the shortcut appended.
                var baseSellatixLoginUrl = await _configFetcher.GetAsync("ZenlaNorLoginUrl");

                // Admin is tested before manager, so a role string holding both is sent as
                // Administrator.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    role = "Administrator";
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    role = "Manager";
                }
                else
                {
                    // Any role other than admin or manager returns the plain login address without
                    // calling the authentication service.
                    return baseSellatixLoginUrl;
                }

                if (_authenticationService != null)
                {
                    // Example: a base address B and shortcut S give B?signonshortcut=S. The
                    // shortcut is appended as returned, with no URL encoding.
                    signOnShortCut = (await _authenticationService.GetSignOnShortCut(accountId, accountKey, password, emailAddress, managerId, employeeId, role)).SignOnShortCut;

                    sellatixLoginUrl = baseSellatixLoginUrl + "?signonshortcut=" + signOnShortCut;
                }

                if (!string.IsNullOrWhiteSpace(sellatixLoginUrl))
                {
                    return sellatixLoginUrl;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(baseSellatixLoginUrl))
                    {
                        return baseSellatixLoginUrl;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // LaunchInBrowserCommand treats the null returned after a failure as nothing to
                // open.
                return null;
            }
        }

        public void SetListViewHeight()
        {
        }

        #endregion Methods

        #region Handlers

        /// <summary>
        /// This is async void because it runs from a Command action. It catches everything itself,
        /// since no caller awaits it.
        /// </summary>
        private async void SelectionChanged(object parameter)
        {
            try
            {
                // The command parameter must be the SfListView itself rather than the item. The
                // selected tile is read from it and cast to MoreMenuItem.
                var listView = (SfListView)parameter;
                object listViewItem = listView.SelectedItem;
                MoreMenuItem selectedItem = (MoreMenuItem)listViewItem;
                Analytics.TrackEvent($"{selectedItem.PageTitle} clicked (on More page)");

                var mainDashboardPage = App.GetCurrentPage(Application.Current.MainPage) as DashboardPage;
                var dashboardVM = (DashboardViewModel)mainDashboardPage.Content.BindingContext;

                // For suspended, canceled or expired-trial accounts, only Timecards and Who's In
                // are blocked here, and other tiles continue normally.
                if (App.AccountStatus.StatusCode == AuthorizationStatus.AccountSuspended ||
                    App.AccountStatus.StatusCode == AuthorizationStatus.AccountCanceled ||
                    App.AccountStatus.StatusCode == AuthorizationStatus.TrialExpired)
                {
                    if (selectedItem.PageTitle == "Timecards" || selectedItem.PageTitle == "Who's In")
                    {
                        dashboardVM.DisplayRestrictedFeatureAlert();
                        return;
                    }
                }

                // A tile whose PageTitle equals a dashboard tab title switches to that tab instead
                // of opening a page, and the first matching tab wins.
                if (dashboardVM.DashboardItems.Select(x => x.Title).ToList().Contains(selectedItem.PageTitle))
                {
                    var tabItem = dashboardVM.DashboardItems.Where(x => x.Title == selectedItem.PageTitle).FirstOrDefault();
                    if (tabItem != null)
                        dashboardVM.SelectedTabIndex = dashboardVM.DashboardItems.IndexOf(tabItem);
                }
                else if (selectedItem.PageTitle == "Group Punch Mode")
                {
                    var response = await Application.Current.MainPage.DisplayAlert("Please Confirm", "Confirm entering kiosk mode.\n\nKiosk punching allows multiple employees to rapidly punch in and out using this device.\n\nYour admin password will be required to exit kiosk mode.", "Confirm", "Cancel");
                    if (response)
                    {
                        // State is saved only after the kiosk page has been pushed. It marks group
                        // punching as on, with the account key as the token.
                        await App.PushModalPageAsync(new GroupPunchPage(), new GroupPunchViewModel());
                        SettingHelper.StateData = new StateData() { Token = SettingHelper.AccountAuthData[0].fldAccountKey, GroupPunchOn = true };
                    }
                }
                else
                {
                    // This call is not awaited, so the selection below is cleared while the page
                    // push may still be running. Errors raised inside are handled by
                    // NonTabItemSelected itself.
                    NonTabItemSelected(selectedItem);
                }

                // Clearing the selection lets the same tile be tapped again. This step is skipped
                // when the restricted-feature alert returns early above.
                listView.SelectedItem = null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Maps a tile's PageTitle to a modal page, and a null item or a title with no branch does
        /// nothing. The strings here must match the PageTitle values built in SetMenuItems.
        /// </summary>
        private async Task NonTabItemSelected(MoreMenuItem item)
        {
            try
            {
                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                var isAdministrator = userRole.Contains(UserRoles.Admin.ToString().ToLower());
                var isManager = userRole.Contains(UserRoles.Manager.ToString().ToLower());

                if (item != null)
                {
                    if (item.PageTitle == "Employees")
                    {
                        Analytics.TrackEvent("Employees clicked (on More page)");
                        // RefreshListItem is set to True before the employee list opens and to
                        // False before the timecard summary opens. These are the only two branches
                        // here that change stored state besides navigating.
                        SettingHelper.RefreshListItem = "True";
                        App.PushModalPage(new EmployeesListPage(), new EmployeesListViewModel());
                    }
                    else if (item.PageTitle == "Punch")
                    {
                        // Punch and Check In share one screen, and the boolean picks the mode:
                        // false for punch, true for check in.
                        await App.PushModalPageAsync(new EmployeePunchScreen(), new EmployeePunchScreenModel(false));
                    }
                    else if (item.PageTitle == "Check In")
                    {
                        await App.PushModalPageAsync(new EmployeePunchScreen(), new EmployeePunchScreenModel(true));
                    }
                    else if (item.PageTitle == "Add Hours")
                    {
                        var today = DateTime.Today;
                        // Opens the hours editor for today's date, with the leading arguments left
                        // null.
                        await App.PushModalPageAsync(new EditPunchHoursPage(), new EditPunchHoursViewModel(null, null, null, null, today, false, false, true));
                    }
                    else if (item.PageTitle == "Who's In")
                    {
                        await App.PushModalPageAsync(new WhosInPage(), new WhosInViewModel());
                    }
                    else if (item.PageTitle == "Timecards")
                    {
                        SettingHelper.RefreshListItem = "False";
                        await App.PushModalPageAsync(new TimeCardSummaryPage(), new TimeCardSummaryViewModel());
                    }
                    else if (item.PageTitle == "Schedule")
                    {
                        await App.PushModalPageAsync(new SchedulePage(), new ScheduleViewModel(SettingHelper.PunchSiteSchedule));
                    }
                    else if (item.PageTitle == "PTO")
                    {
                        await App.PushModalPageAsync(new PTODashboardPage(), new PtoDashboardViewModel(false));
                    }
                    else if (item.PageTitle == "Punch Map")
                    {
                        // The map has its own handler so that a failure shows the user a message
                        // rather than only being tracked.
                        try
                        {
                            await App.PushModalPageAsync(new PunchMapScreenPage(), new PunchMapViewModel());
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                            await Application.Current.MainPage.DisplayAlert("", "There was a problem loading the map. Please try again later.", "Ok");
                        }
                    }
                    else if (item.PageTitle == "Settings")
                    {
                        // Uses the same role split as SettingsCommandAssetCommand: admins and
                        // managers get manage settings, and everyone else gets employee settings.
                        userRole = SettingHelper.AccountAuthData[0].UserRole;
                        if (userRole.Contains(UserRoles.Manager.ToString().ToLower()) || userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                        {
                            await App.PushModalPageAsync(new ManageSettingsPage(), new ManageSettingsViewModel());
                        }
                        else
                        {
                            string accountId = SettingHelper.AccountAuthData[0].fldEmployeePID.ToString();
                            await App.PushModalPageAsync(new EmployeeSettingsPage(), new EmployeeSettingsViewModel(accountId, 0));
                        }
                    }
                    else if (item.PageTitle == "Help")
                    {
                        await OpenHelpMenu();
                    }
                    else if (item.PageTitle == "Chat")
                    {
                        await App.PushModalPageAsync(new ConversationsPage(), new Messaging.ConversationsViewModel());
                    }
                    else if (item.PageTitle == "Payroll")
                    {
                        await App.PushModalPageAsync(new Views.Payroll.EmployeePayrollPage(), new Payroll.EmployeePayrollViewModel());
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion Handlers
    }
}
