/*
 * Builds the settings menu for administrators and managers. Which rows are visible is fixed once
 * in the constructor from the signed-in user's role string and additional-admin id. Each row's
 * command pushes a modal page, and list pages first get the refresh flag set. Two actions go to a
 * browser instead: LoginToSiteAsync builds the site URL with an optional sign-on shortcut, and
 * CloseAccountAsync hands a close-account event to the shortcut service. Every action tracks its
 * exceptions with Crashes instead of letting them escape.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels.ManageSetting;
using ZenlaNor.Views;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// The administrator's and manager's settings menu: each row opens its settings list or page.
    /// </summary>
    public class ManageSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Used only by LoginToSiteAsync, to obtain the sign-on shortcut.
        /// </summary>
        private readonly IAuthentication _authenticationService;
        private readonly IConfigFetcher _configFetcher;
        private readonly ISignOnShortcutService _signOnShortcutService;

        private Command _backCommand;
        private Command _accountsCommand;
        private Command _employeesCommand;
        private Command _managersCommand;
        private Command _administratorCommand;
        private Command _locationCommand;
        private Command _departmentsCommand;
        private Command _jobsCommand;
        private Command _jobAndProjectCostingCommand;
        private Command _changePasswordManagerCommand;
        private Command _loginToSiteCommand;
        private Command _closeAccountCommand;

        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        /// <summary>
        /// Each command is created on first read and cached; its page and view model are built
        /// fresh on every tap.
        /// </summary>
        public Command AccountsCommand => _accountsCommand ?? (_accountsCommand = new Command(() =>
            OpenPage(new AccountSettingsPage(), new AccountSettingsViewModel())));

        public Command EmployeesCommand => _employeesCommand ?? (_employeesCommand = new Command(() =>
            OpenList(new EmployeesListPage(), new EmployeesListViewModel())));

        public Command ManagersCommand => _managersCommand ?? (_managersCommand = new Command(() =>
            OpenList(new ManagersListPage(), new ManagersListViewModel())));

        public Command AdministratorCommand => _administratorCommand ?? (_administratorCommand = new Command(() =>
            OpenList(new AdministratorListPage(), new AdministratorViewModel())));

        public Command LocationCommand => _locationCommand ?? (_locationCommand = new Command(() =>
            OpenList(new LocationsPage(), new LocationsViewModel())));

        public Command DepartmentsCommand => _departmentsCommand ?? (_departmentsCommand = new Command(() =>
            OpenList(new DepartmentsListPage(), new DepartmentsListViewModel())));

        public Command JobsCommand => _jobsCommand ?? (_jobsCommand = new Command(() =>
            OpenList(new JobsListPage(), new JobsListViewModel())));

        public Command JobAndProjectCostingCommand => _jobAndProjectCostingCommand ?? (_jobAndProjectCostingCommand = new Command(() =>
            OpenPage(new JobAndCostingPage(), new JobAndCostingViewModel())));

        /// <summary>
        /// Opens the manager settings page for the signed-in manager's own PID.
        /// </summary>
        public Command ChangePasswordManagerCommand => _changePasswordManagerCommand ?? (_changePasswordManagerCommand = new Command(() =>
            OpenPage(new ManagerSettingPage(), new ManagerSettingViewModel(null, SettingHelper.AccountAuthData[0].fldManagerPID.ToString(), true))));

        public Command LoginToSiteCommand => _loginToSiteCommand ?? (_loginToSiteCommand = new Command(async () => await LoginToSiteAsync()));

        public Command CloseAccountCommand => _closeAccountCommand ?? (_closeAccountCommand = new Command(async () => await CloseAccountAsync()));

        /// <summary>
        /// The visibility flags are get-only and set once, so a role change needs a new instance of
        /// this view model.
        /// </summary>
        public bool IsAccountSettingVisible { get; }
        public bool IsEmployeeVisible { get; }
        public bool IsManagerVisible { get; }
        public bool IsAdministratorVisible { get; }
        public bool IsLocationVisible { get; }
        public bool IsChangePasswordManagerVisible { get; }
        public bool IsLoginToSiteVisible { get; }
        public bool IsCloseAccountVisible { get; }

        public ManageSettingsViewModel() : base(null)
        {
            _authenticationService = DependencyService.Get<IAuthentication>();
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            _signOnShortcutService = DependencyService.Get<ISignOnShortcutService>();

            // The owner is the administrator without an additional-administrator id; managers only
            // see the rows that concern their employees and their own login.
            var role = SettingHelper.AccountAuthData[0].UserRole;
            // Both checks search the role string for lowercased enum names, so a role string that
            // contains both counts as both admin and manager.
            bool isAdmin = role.Contains(UserRoles.Admin.ToString().ToLower());
            bool isManager = role.Contains(UserRoles.Manager.ToString().ToLower());
            // An administrator whose fldAdditionalAdminPID is 0 or less counts as the owner. For
            // example, 0 gives owner and 5 does not.
            bool isOwner = isAdmin && Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID) <= 0;

            IsAccountSettingVisible = isOwner;
            IsEmployeeVisible = isAdmin || isManager;
            IsManagerVisible = isAdmin;
            IsAdministratorVisible = isAdmin;
            IsLocationVisible = isAdmin;
            // Shown to managers who are not also admins; a user with both roles does not see this
            // row.
            IsChangePasswordManagerVisible = isManager && !isAdmin;
            IsLoginToSiteVisible = isAdmin || isManager;
            IsCloseAccountVisible = isOwner;
        }

        /// <summary>
        /// The list pages read their items when they appear with the refresh flag set.
        /// </summary>
        private void OpenList(Page page, BaseViewModel viewModel)
        {
            // The flag is set before the page is pushed, so the list already sees it when it first
            // appears.
            SettingHelper.RefreshListItem = "True";
            OpenPage(page, viewModel);
        }

        private void OpenPage(Page page, BaseViewModel viewModel)
        {
            try
            {
                App.PushModalPage(page, viewModel, true, true);
            }
            catch (Exception ex)
            {
                // A failed push is only tracked; the menu stays open without an alert.
                Crashes.TrackError(ex);
            }
        }

        private async Task LoginToSiteAsync()
        {
            try
            {
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                var accountAuthData = SettingHelper.AccountAuthData[0];
                // Any role containing "admin" signs in as "Administrator", even if it also
                // contains "manager".
                string roleName = accountAuthData.UserRole.Contains(UserRoles.Admin.ToString().ToLower()) ? "Administrator" : "Manager";
                string loginUrl = await _configFetcher.GetAsync("ZenlaNorLoginUrl");
                var shortcut = await _authenticationService.GetSignOnShortCut(Convert.ToInt64(accountAuthData.fldAccountPID), accountAuthData.fldAccountKey,
                    SettingHelper.SessionData.Password, SettingHelper.SessionData.Email, Convert.ToInt64(accountAuthData.fldManagerPID),
                    Convert.ToInt64(accountAuthData.fldEmployeePID), roleName);

                // Without a shortcut the plain login page is opened.
                string url = string.IsNullOrWhiteSpace(shortcut?.SignOnShortCut) ? loginUrl : loginUrl + "?signonshortcut=" + shortcut.SignOnShortCut;
                // When the config value is empty and there is no shortcut, nothing is launched.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    // Launcher hands the URL to the platform, which opens it outside the app.
                    await Launcher.OpenAsync(url);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task CloseAccountAsync()
        {
            try
            {
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                // Connectivity is checked first because the close-account flow runs in the browser
                // through the shortcut service.
                await _signOnShortcutService.LaunchInBrowser(LaunchEventKey.CloseAccount);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
