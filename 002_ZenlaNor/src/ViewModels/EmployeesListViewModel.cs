/*
 * Backs an employee list screen: it loads the account's employees from the employee service, keeps
 * an unfiltered copy for name search on the device, and tracks the active-employee count that
 * limits adding more. Adding goes through an action sheet that leads to a single-employee settings
 * page, a bulk-add page or a QR-code invite flow. The single and QR paths first check account
 * status and seats, and can show upgrade alerts and open a sign-on shortcut URL in the browser.
 * The QR flow asks the authentication service for an invite GUID, shows it as a barcode, and
 * deletes that invite when the view is closed with Done. Identity, role and credentials come from
 * SettingHelper.AccountAuthData[0] and SettingHelper.SessionData, so both must be populated before
 * any command runs.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class EmployeesListViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Resolved from DependencyService in the constructor and used only by GetEmployeesAsync.
        /// </summary>
        private readonly IEmployee _employeeService;
        private readonly ISignOnShortcutService _signOnShortcutService;
        /// <summary>
        /// Full result of the last successful load. FilterCollection searches this list rather than
        /// EmployeesList, so each new search starts from every employee and not from the previous
        /// matches. It is null until a load succeeds.
        /// </summary>
        public List<Employee> StoreEmployees;
        /// <summary>
        /// The bound collection is cleared and refilled in place by loading and filtering rather
        /// than replaced, so the existing binding sees each change.
        /// </summary>
        private ObservableCollection<Employee> _employeesList = new ObservableCollection<Employee>();
        private Employee _employeeSelectedItem;
        private bool _noData;
        private bool _showInactive;
        /// <summary>
        /// Filled by GetConfigAsync and copied into the store barcode properties.
        /// </summary>
        private string iOSAppUrl;
        private string androidAppUrl;

        private readonly IConfigFetcher _configFetcher;
        #endregion

        #region Commands
        /// <summary>
        /// Used to re-authenticate expired trials, to create and delete QR invites, and to request
        /// sign-on shortcuts.
        /// </summary>
        private readonly IAuthentication _authenticationService;
        /// <summary>
        /// Bound to the search entry; each text change runs TextChangedAction.
        /// </summary>
        public ICommand EntryChanged { get; set; }

        /// <summary>
        /// Works as a re-entry guard for AddCommandAssetCommand: it is cleared while that method
        /// runs and set back in its finally block.
        /// </summary>
        private bool isAddButtonEnabled = true;

        private Command _backCommand;

        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public Command BackCommand => _backCommand ??
            (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        private Command _addCommand;
        public Command AddCommand => _addCommand ??
            (_addCommand = new Command(async () => await OpenAddEmployeeMenu()));

        private Command _getQRCodeCommand;
        public Command GetQRCodeCommand => _getQRCodeCommand ??
            (_getQRCodeCommand = new Command(async () => await GetQRCode()));

        private Command _doneCommand;
        public Command DoneCommand => _doneCommand ??
            (_doneCommand = new Command(async () => await CloseQRCodeView()));

        private Command _launchInBrowserCommand;
        /// <summary>
        /// Built as Command&lt;LaunchEventKey&gt;, so the bound CommandParameter must be a
        /// LaunchEventKey.
        /// </summary>
        public Command LaunchInBrowserCommand => _launchInBrowserCommand ??
            (_launchInBrowserCommand = new Command<LaunchEventKey>
            (async (launchEventKey) => await LaunchInBrowser(launchEventKey)));
        #endregion

        #region Methods
        /// <summary>
        /// GetConfigAsync is started without being awaited, so the store barcode properties stay
        /// null until both config values return, and an exception thrown there is not observed by
        /// the constructor.
        /// </summary>
        public EmployeesListViewModel() : base(null)
        {
            _employeeService = DependencyService.Get<IEmployee>();
            EntryChanged = new Command<string>(TextChangedAction);
            _authenticationService = DependencyService.Get<IAuthentication>();
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            _signOnShortcutService = DependencyService.Get<ISignOnShortcutService>();
            IsLaunchInBrowserLinksVisible = true;
            GetConfigAsync();
        }

        /// <summary>
        /// While the QR panel is open, back only hides it and keeps this page. Otherwise it sets
        /// SettingHelper.RefreshListItem to "False" and pops this modal page. This path does not
        /// call DeleteQRCodeIfExists the way CloseQRCodeView does. It returns true in both cases.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            if (IsScanUsingQRVisible == true)
            {
                IsScanUsingQRVisible = false;
            }
            else
            {
                SettingHelper.RefreshListItem = "False";
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            return true;
        }

        /// <summary>
        /// The two config reads run one after the other, and the bound properties are set only
        /// after both have completed.
        /// </summary>
        private async Task GetConfigAsync()
        {
            iOSAppUrl = await _configFetcher.GetAsync("IosAppReviewUrl");
            androidAppUrl = await _configFetcher.GetAsync("AndroidAppReviewUrl");
            IOSAppStoreBarCodeValue = iOSAppUrl;
            AndroidAppStoreBarCodeValue = androidAppUrl;
        }

        /// <summary>
        /// Set to true in the constructor; nothing else in this class changes it.
        /// </summary>
        private bool _isLaunchInBrowserLinksVisible;
        public bool IsLaunchInBrowserLinksVisible
        {
            get { return _isLaunchInBrowserLinksVisible; }
            set { _isLaunchInBrowserLinksVisible = value; OnPropertyChanged("IsLaunchInBrowserLinksVisible"); }
        }

        /// <summary>
        /// Holds the invite GUID returned by GetQRCode. DeleteQRCodeIfExists deletes an invite on
        /// the server only when this value is not blank.
        /// </summary>
        private string _barcodeValue;
        public string BarcodeValue
        {
            get
            {
                return _barcodeValue;
            }

            set
            {
                _barcodeValue = value;
                OnPropertyChanged("BarcodeValue");
            }
        }

        private string _iOSAppStoreBarCodeValue;
        public string IOSAppStoreBarCodeValue
        {
            get
            {
                return _iOSAppStoreBarCodeValue;
            }

            set
            {
                _iOSAppStoreBarCodeValue = value;
                OnPropertyChanged("IOSAppStoreBarCodeValue");
            }
        }

        private string _androidAppStoreBarCodeValue;
        public string AndroidAppStoreBarCodeValue
        {
            get
            {
                return _androidAppStoreBarCodeValue;
            }

            set
            {
                _androidAppStoreBarCodeValue = value;
                OnPropertyChanged("AndroidAppStoreBarCodeValue");
            }
        }

        /// <summary>
        /// Set to true only after a non-blank GUID has been received in GetQRCode.
        /// </summary>
        private bool _isBarcodeVisible;
        public bool IsBarcodeVisible
        {
            get
            {
                return _isBarcodeVisible;
            }
            set
            {
                _isBarcodeVisible = value;
                OnPropertyChanged("IsBarcodeVisible");
            }
        }

        /// <summary>
        /// GetQRCode sets this before its connectivity check, so the panel opens even when the
        /// device is offline.
        /// </summary>
        private bool _isScanUsingQRVisible;
        public bool IsScanUsingQRVisible
        {
            get
            {
                return _isScanUsingQRVisible;
            }
            set
            {
                _isScanUsingQRVisible = value;
                OnPropertyChanged("IsScanUsingQRVisible");
            }
        }

        public bool IsAddButtonEnabled
        {
            get
            {
                return isAddButtonEnabled;
            }
            set
            {
                isAddButtonEnabled = value;
                OnPropertyChanged("IsAddButtonEnabled");
            }
        }

        public ObservableCollection<Employee> EmployeesList
        {
            get => _employeesList;
            set
            {
                _employeesList = value;
                OnPropertyChanged("EmployeesList");
            }
        }

        public bool NoData
        {
            get => _noData;
            set
            {
                _noData = value;
                OnPropertyChanged("NoData");
            }
        }

        /// <summary>
        /// Passed to the employee service in GetEmployeesAsync. When it is true the list also holds
        /// inactive employees, and a second request for active employees only keeps
        /// ActiveEmployeeCount correct.
        /// </summary>
        public bool ShowInactive
            {
            get => _showInactive;
            set
            {
                _showInactive = value;
                OnPropertyChanged("ShowInactive");
            }
        }

        private bool _isAddQRCodeEnabled;
        public bool IsAddQRCodeEnabled
        {
            get => _isAddQRCodeEnabled;
            set
            {
                _isAddQRCodeEnabled = value;
                OnPropertyChanged("IsAddQRCodeEnabled");
            }
        }

        /// <summary>
        /// Feeds the seat check and is passed to EmployeeSettingsViewModel whenever the settings
        /// page is opened.
        /// </summary>
        private int _activeEmployeeCount;
        public int ActiveEmployeeCount
        {
            get => _activeEmployeeCount;
            set
            {
                _activeEmployeeCount = value;
                OnPropertyChanged("ActiveEmployeeCount");
            }
        }

        /// <summary>
        /// A seat is free when fewer than 2 employees are active, a billing method is on file, or
        /// the payment mode is exactly "Free" or "Annual Invoice" (case-sensitive). Example: with 2
        /// active, no billing and mode "Monthly" the result is false; with 1 active it is true
        /// whatever the mode.
        /// </summary>
        private bool EmployeeSeatsAvailable()
        {
            return ActiveEmployeeCount < 2 || SettingHelper.AccountAuthData[0].HasBillingMethodOnFile ||
                SettingHelper.AccountAuthData[0].AccountPaymentMode == "Free" ||
                SettingHelper.AccountAuthData[0].AccountPaymentMode == "Annual Invoice";
        }

        /// <summary>
        /// Runs the single-employee add. An expired trial is re-authenticated with the stored
        /// credentials first, and App.AccountStatus is read again after that call to choose the
        /// branch. An active account with a free seat, or an active or expiring trial, opens the
        /// settings page for a new employee.
        /// </summary>
        private async Task AddCommandAssetCommand()
        {
            // The offline check sits outside the try, so returning here leaves IsAddButtonEnabled
            // unchanged.
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                if (IsAddButtonEnabled)
                {
                    IsAddButtonEnabled = false;

                    if (App.AccountStatus.StatusCode == AuthorizationStatus.TrialExpired)
                    {
                        await _authenticationService.AuthenticateAsync(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password, true);
                    }

                    // Roles are matched by substring of the lowercased enum name, so a role string
                    // holding several roles can set both flags.
                    bool isAdmin = SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower());
                    bool isManager = SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower());

                    if (App.AccountStatus.StatusCode == AuthorizationStatus.AccountActive)
                    {
                        if (EmployeeSeatsAvailable())
                        {
                            App.PushModalPage(new EmployeeSettingsPage()
                                , new EmployeeSettingsViewModel(null, ActiveEmployeeCount),
                                isBindingContext: true, hasNavBar: true);
                            return;
                        }

                        // No free seat: the alert's first button returns true and leads to the
                        // sign-on shortcut URL; choosing "Ok" ends the method.
                        if (await Application.Current.MainPage.DisplayAlert
                            (   "Thank you for using the free version of ZenlaNor"
                            ,   "The free version allows adding up to 2 employees free of charge. To add additional employees, visit ZenlaNor.com to upgrade to the paid plan."
                            ,   "Go To Site","Ok"))
                        {
                            // A null or blank URL ends the flow without opening anything.
                            string urlString = await GetSignOnShortCutUrlAsync();
                            if (string.IsNullOrWhiteSpace(urlString))
                                return;
                            await Launcher.OpenAsync(new System.Uri(urlString));
                            return;
                        }
                    }
                    else if (App.AccountStatus.StatusCode == AuthorizationStatus.TrialExpired)
                    {
                        if (isAdmin)
                        {
                            if (await Application.Current.MainPage.DisplayAlert(App.AccountStatus.StatusMessageTitle,
                                App.AccountStatus.StatusMessage, "Go To Site", "Ok"))
                            {
                                string urlString = await GetSignOnShortCutUrlAsync();
                                if (string.IsNullOrWhiteSpace(urlString))
                                    return;
                                await Launcher.OpenAsync(new System.Uri(urlString));
                                return;
                            }
                        }
                        else if (isManager)
                        {
                            // This alert is not awaited, so the finally block runs while it is
                            // still showing.
                            Application.Current.MainPage.DisplayAlert(App.AccountStatus.StatusMessageTitle,
                                App.AccountStatus.StatusMessage, "Ok");
                        }
                    }
                    else if (App.AccountStatus.StatusCode == AuthorizationStatus.TrialExpiring ||
                        App.AccountStatus.StatusCode == AuthorizationStatus.TrialActive)
                    {
                        App.PushModalPage(new EmployeeSettingsPage()
                            , new EmployeeSettingsViewModel(null, ActiveEmployeeCount),
                            isBindingContext: true, hasNavBar: true);
                        return;
                    }
                    else
                    {
                        Application.Current.MainPage.DisplayAlert(App.AccountStatus.StatusMessageTitle,
                            App.AccountStatus.StatusMessage, "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // If the user accepts the crash alert, this modal page is popped; otherwise the
                // contact page is opened.
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }

                App.PushModalPage(new ContactUsPage()
                        , new ContactUsViewModel(),
                        isBindingContext: true, hasNavBar: true);
            }
            finally
            {
                // Runs on every exit from the try, including its early returns, so the add button
                // is always enabled again.
                IsLoading = false;
                IsAddButtonEnabled = true;
            }

        }
        /// <summary>
        /// Handler behind AddCommand. Payroll accounts are stopped with an alert. The chosen label
        /// is compared exactly with the button texts, so Cancel or dismissing the sheet (null or
        /// "Cancel") matches no branch and nothing happens.
        /// </summary>
        private async Task OpenAddEmployeeMenu()
        {
            try
            {
                if (SettingHelper.AccountHasPayroll)
                {
                    await Application.Current.MainPage.DisplayAlert("Payroll Customers", "Employees cannot be updated/edited here. Please visit our website to onboard and manage employees.", "Ok");
                    return;
                }

                Analytics.TrackEvent("Add employee clicked (on Employee List Page)");

                string action = await Application.Current.MainPage.DisplayActionSheet("Add Employee", "Cancel", null,
                        "Add One", "Add Multiple", "Add Using QR Code");

                // Builds the analytics event name from the label chosen.
                if(!string.IsNullOrWhiteSpace(action) && action != "Cancel")
                {
                    Analytics.TrackEvent(action + " clicked (on Add Employee menu)");
                }

                if (action == "Add One")
                {
                    await AddCommandAssetCommand();
                }
                else if (action == "Add Using QR Code")
                {
                    await GetQRCode();
                }
                else if (action == "Add Multiple")
                {
                    // The bulk-add page is pushed with no view model, and true is passed to its
                    // constructor.
                    App.PushModalPage(new NewAccountAddEmployeesPage(true), null,
                                isBindingContext: true, hasNavBar: true);
                }

                return;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Makes the same status and seat decision as AddCommandAssetCommand but returns it instead
        /// of navigating. Only an active account with a free seat, or an active or expiring trial,
        /// gives true. Every other path gives false after any alert or link, and an exception is
        /// tracked and also gives false.
        /// </summary>
        private async Task<bool> HasEmployeeSeats()
        {
            try
            {
                if (App.AccountStatus.StatusCode == AuthorizationStatus.TrialExpired)
                {
                    await _authenticationService.AuthenticateAsync(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password, true);
                }

                bool isAdmin = SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower());
                bool isManager = SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower());

                if (App.AccountStatus.StatusCode == AuthorizationStatus.AccountActive)
                {
                    if (EmployeeSeatsAvailable())
                    {
                        return true;
                    }

                    if (await Application.Current.MainPage.DisplayAlert
                        ("Thank you for using the free version of ZenlaNor"
                        , "The free version allows adding up to 2 employees free of charge. To add additional employees, visit ZenlaNor.com to upgrade to the paid plan.", "Go To Site", "Ok"))
                    {
                        string urlString = await GetSignOnShortCutUrlAsync();
                        if (string.IsNullOrWhiteSpace(urlString))
                            return false;

                        // After the site has been opened, control falls through to return false,
                        // so no QR code is created.
                        await Launcher.OpenAsync(new System.Uri(urlString));
                    }
                }
                else if (App.AccountStatus.StatusCode == AuthorizationStatus.TrialExpired)
                {
                    if (isAdmin)
                    {
                        if (await Application.Current.MainPage.DisplayAlert(App.AccountStatus.StatusMessageTitle,
                            App.AccountStatus.StatusMessage, "Go To Site", "Ok"))
                        {
                            string urlString = await GetSignOnShortCutUrlAsync();
                            if (string.IsNullOrWhiteSpace(urlString))
                                return false;

                            await Launcher.OpenAsync(new System.Uri(urlString));
                        }
                    }
                    else if (isManager)
                    {
                        Application.Current.MainPage.DisplayAlert(App.AccountStatus.StatusMessageTitle,
                            App.AccountStatus.StatusMessage, "Ok");
                    }
                }
                else if (App.AccountStatus.StatusCode == AuthorizationStatus.TrialExpiring ||
                    App.AccountStatus.StatusCode == AuthorizationStatus.TrialActive)
                {
                    return true;
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert(App.AccountStatus.StatusMessageTitle,
                        App.AccountStatus.StatusMessage, "Ok");
                }
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the QR invite flow. It opens the panel, checks connectivity and seats, then asks
        /// the authentication service for an invite GUID using the signed-in user's ids,
        /// credentials and role name.
        /// </summary>
        private async Task GetQRCode()
        {
            IsScanUsingQRVisible = true;

            if (!App.IsConnected) { await App.ShowNetworkConnectionAlert(); return; }

            try
            {
                IsLoading = true;
                if (await HasEmployeeSeats())
                {
                    // Convert.ToInt64 throws on non-numeric ids; that exception is caught below
                    // and shown as the generic error.
                    long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                    string password = SettingHelper.SessionData.Password;
                    string emailAddress = SettingHelper.SessionData.Email;
                    long managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                    long employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                    // Only Administrator and Manager are sent. Any other role gets the generic
                    // error and no request is made.
                    string roleName = "";
                    if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        roleName = "Administrator";
                    }
                    else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        roleName = "Manager";
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "An error occurred. Please try again later.", "Ok");
                        return;
                    }

                    if (_authenticationService != null)
                    {
                        GetQRCodeGUIDResponse getQRCodeGUIDResult = await _authenticationService.GetQRCodeGUID
                            (accountId, accountKey, password, emailAddress, managerId, employeeId, roleName);
                        // The barcode is shown only for a non-null result with a non-blank GUID;
                        // any other result shows the generic error.
                        if (getQRCodeGUIDResult != null && !string.IsNullOrWhiteSpace(getQRCodeGUIDResult.QRCodeGUID))
                        {
                            BarcodeValue = getQRCodeGUIDResult.QRCodeGUID;
                            IsBarcodeVisible = true;
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("", "An error occurred. Please try again later.", "Ok");
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "An error occurred. Please try again later.", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert("", "An error occurred. Please try again later.", "Ok");
            }
            finally
            {
                // IsLoading is cleared on every exit, including the early return for unsupported
                // roles.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Hides the panel first, then removes the server-side invite for the GUID that was shown.
        /// </summary>
        public async Task CloseQRCodeView()
        {
            IsScanUsingQRVisible = false;
            await DeleteQRCodeIfExists();
        }

        /// <summary>
        /// BarcodeValue is not cleared after deletion, so a later call asks to delete the same GUID
        /// again. Errors are tracked and not passed to the caller.
        /// </summary>
        public async Task DeleteQRCodeIfExists()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(BarcodeValue))
                {
                    await _authenticationService.DeleteEmployeeInviteQRCode(BarcodeValue);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #region LoadEmployeeCommand

        /// <summary>
        /// Offline, it only shows the network alert, and the current list stays as it is.
        /// </summary>
        public async Task LoadEmployeesAsync()
        {
            if (App.IsConnected)
            {
                await GetEmployeesAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        /// <summary>
        /// A role string that holds both admin and manager sends a manager id of 0; every other
        /// role sends the user's own manager id.
        /// </summary>
        async Task GetEmployeesAsync()
        {
            var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            long managerId = 0;
            var role = SettingHelper.AccountAuthData[0].UserRole;
            if (role.Contains(UserRoles.Admin.ToString().ToLower()) && role.Contains(UserRoles.Manager.ToString().ToLower()))
            {
                managerId = 0;
            }
            else if (role.Contains(UserRoles.Admin.ToString().ToLower()) && role.Contains(UserRoles.Manager.ToString().ToLower())
                && role.Contains(UserRoles.Employee.ToString().ToLower()))
            {
                managerId = 0;
            }
            else
            {
                managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
            }

            IsLoading = true;

            var employeeListResult = await _employeeService.GetAllEmployeesAsync(accountId, accountKey, managerId, ShowInactive);

            // A null result changes nothing except IsLoading. On success the list is rebuilt in
            // place and cached for search, and NoData is set from whether it is empty.
            if (employeeListResult != null)
            {
                IsLoading = false;
                EmployeesList.Clear();
                foreach (var employee in employeeListResult.EmployeeList)
                {
                    EmployeesList.Add(employee);

                }
                StoreEmployees = employeeListResult.EmployeeList;

                // EmployeeList on the result is used without a null check.
                if (employeeListResult.EmployeeList.Count == 0)
                {
                    NoData = true;
                }
                else { NoData = false; }
                // When only active employees were requested, the list length is the active count.
                if (!ShowInactive)
                {
                    ActiveEmployeeCount = employeeListResult.EmployeeList.Count;
                }
            }
            else
            {
                IsLoading = false;
            }

            // With inactive employees included, the list length would count them too, so a second
            // request for active employees only sets the count. Example: 3 active and 2 inactive
            // show 5 rows, and ActiveEmployeeCount becomes 3.
            if (ShowInactive)
            {
                IsLoading = true;
                var activeEmployeeCountResult = await _employeeService.GetAllEmployeesAsync(accountId, accountKey, managerId, false);
                if (activeEmployeeCountResult != null)
                {
                    IsLoading = false;
                    ActiveEmployeeCount = activeEmployeeCountResult.EmployeeList.Count;
                }
                else
                {
                    IsLoading = false;
                }
            }
        }
        #endregion LoadEmployeeCommand
        #region TextChangedAction

        /// <summary>
        /// Non-empty text filters the cached list. Null or empty text reloads from the server, and
        /// that reload is started without being awaited.
        /// </summary>
        public void TextChangedAction(string textSearch)
        {
            if (!string.IsNullOrEmpty(textSearch))
            {
                if (textSearch.Length > 0)
                {
                    FilterCollection(textSearch);
                }
                else
                {
                    LoadEmployeesAsync();
                }
            }
            else
            {
                LoadEmployeesAsync();
            }
        }
        /// <summary>
        /// Matching runs on a background thread as a case-insensitive substring test through
        /// ToLower; for example "an" matches "Dana" and "ANNA". The bound collection is changed
        /// only inside BeginInvokeOnMainThread because it is bound to the UI. StoreEmployees must
        /// already have been loaded.
        /// </summary>
        private void FilterCollection(string textStr)
        {
            List<Employee> tempEmpList = new List<Employee>();
            Task.Run(() =>
            {
                foreach (var item in StoreEmployees)
                {
                    if (item.EmployeeName.ToLower().Contains(textStr.ToLower()))
                    {
                        tempEmpList.Add(item);
                    }
                }
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    EmployeesList.Clear();
                    foreach (var temp in tempEmpList)
                    {
                        this.EmployeesList.Add(temp);
                    }
                });
            });
        }

        /// <summary>
        /// Called from the EmployeeSelectedItem setter. Payroll accounts get an alert; otherwise a
        /// non-null selection opens the settings page for that employee.
        /// </summary>
        private void EmployeeListviewItemSelected(Employee value)
        {
            if (SettingHelper.AccountHasPayroll)
            {
                // This alert is not awaited, so the method returns at once.
                Application.Current.MainPage.DisplayAlert("Payroll Customers", "Employees cannot be updated/edited here. Please visit our website to onboard and manage employees.", "Ok");
                return;
            }

            if (value != null)
            {
                App.PushModalPage(new EmployeeSettingsPage()
                    , new EmployeeSettingsViewModel(value.EmployeeID, ActiveEmployeeCount),
                    isBindingContext: true, hasNavBar: true);
            }
        }


        /// <summary>
        /// Builds the browser URL for upgrade links. The base login URL comes from config.
        /// Administrators and managers get a sign-on shortcut from the authentication service
        /// appended as a query parameter; other roles get the base URL unchanged. Any exception is
        /// tracked and gives null.
        /// </summary>
        private async Task<string> GetSignOnShortCutUrlAsync()
        {
            try
            {
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var password = SettingHelper.SessionData.Password;
                var emailAddress = SettingHelper.SessionData.Email;
                var managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                var employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);

                string roleName = "";
                // The base URL comes from remote config under the key "ZenlaNorLoginUrl".
                string baseSellatixLoginUrl = await _configFetcher.GetAsync("ZenlaNorLoginUrl");
                string urlString = "";
                string signOnShortCut = "";

                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    roleName = "Administrator";
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    roleName = "Manager";
                }
                else
                {
                    return baseSellatixLoginUrl;
                }

                if (_authenticationService != null)
                {
                    var getSignOnShortCutResult = await _authenticationService.GetSignOnShortCut
                        (accountId, accountKey, password, emailAddress, managerId, employeeId, roleName);

                    // The result is used without a null check; a null result throws here and the
                    // method returns null from the catch.
                    signOnShortCut = getSignOnShortCutResult.SignOnShortCut;

                    // Example: base B and shortcut S give "B?signonshortcut=S".
                    urlString = baseSellatixLoginUrl + "?signonshortcut=" + signOnShortCut;
                }

                // A non-blank assembled URL is returned as it is.
                if (!string.IsNullOrWhiteSpace(urlString))
                {
                    return urlString;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(baseSellatixLoginUrl))
                    {
                        return baseSellatixLoginUrl;
                    }

                    return null;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Checks connectivity and then hands the key to the sign-on shortcut service; errors are
        /// tracked and not passed to the caller.
        /// </summary>
        private async Task LaunchInBrowser(LaunchEventKey launchEventKey)
        {
            try
            {
                if (!App.IsConnected) { await App.ShowNetworkConnectionAlert(); return; };

                await _signOnShortcutService.LaunchInBrowser(launchEventKey);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion TextChangedAction

        #endregion Methods
        /// <summary>
        /// The setter runs the selection handler and then sets the field back to null before
        /// notifying, so the list shows no selection and tapping the same employee again opens it
        /// again.
        /// </summary>
        public Employee EmployeeSelectedItem
        {
            get
            {
                return _employeeSelectedItem;
            }
            set
            {
                _employeeSelectedItem = value;
                EmployeeListviewItemSelected(value);
                _employeeSelectedItem = null;
                OnPropertyChanged("EmployeeSelectedItem");
            }
        }
    }
}
