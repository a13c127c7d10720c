/*
 * Drives a shared group punch screen. Someone types an employee number, it is looked up on the
 * server, and a match gets a modal punch screen of their own. A separate password view takes an
 * admin password and, once the server accepts it, opens the dashboard. The page hands itself in
 * through SetParent so the model can focus, unfocus, enable and disable its entry. Construction
 * resolves the services from DependencyService and removes the device's push registration.
 * GetAppSettingsAsync copies the server's account settings into SettingHelper and logs the user
 * out if two fetches both come back null.
 */
using System.Threading.Tasks;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;
using Plugin.Controls.ExtendedEntry.Enumerations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenlaNor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class GroupPunchViewModel : BaseViewModel
    {
        #region Public Attributes

        /// <summary>
        /// Each command is built on first read and then cached in its backing field, so every
        /// binding gets the same instance. Cancel leaves the password view and returns focus to the
        /// employee number entry.
        /// </summary>
        public Command CancelPasswordCommand
        {
            get
            {
                return _cancelPasswordCommand ??
                       (_cancelPasswordCommand = new Command(async () => await CancelPasswordAssetCommand()));
            }
        }

        /// <summary>
        /// OK checks connectivity and the typed password, then runs the admin password check in
        /// AuthPassword.
        /// </summary>
        public Command OKPasswordCommand
        {
            get {
                return _okPasswordCommand ??
                       (_okPasswordCommand = new Command(async () => await OkCommandAssetCommand()));
            }
        }

        /// <summary>
        /// Back clears the password and switches to the password view. It is the opposite of
        /// Cancel, which switches away from it.
        /// </summary>
        public Command BackCommand
        {
            get
            {
                return _backCommand ??
                       (_backCommand = new Command(async () => await BackButtonCommandAssetCommand()));
            }
        }

        /// <summary>
        /// Next checks connectivity and the typed number, then runs the employee lookup in
        /// AuthEmployee.
        /// </summary>
        public Command NextCommand
        {
            get
            {
                return _nextCommand ??
                       (_nextCommand = new Command(async () => await NextCommandAssetCommandAsync()));
            }
        }

        /// <summary>
        /// Set to Error by NextCommand when the employee number is empty or whitespace.
        /// </summary>
        public ExtendedEntryState EmployeeNumeberRequired
        {
            get { return _employeeNumeberRequired; }
            set
            {
                _employeeNumeberRequired = value;
                OnPropertyChanged(nameof(EmployeeNumeberRequired));
            }
        }

        /// <summary>
        /// Set to Error by OKPasswordCommand when the password is empty or whitespace.
        /// </summary>
        public ExtendedEntryState PasswordRequired
        {
            get { return _passwordRequired; }
            set
            {
                _passwordRequired = value;
                OnPropertyChanged(nameof(PasswordRequired));
            }
        }

        public string EmployeeNumber
        {
            get { return _employeeNumber; }
            set
            {
                _employeeNumber = value;
                OnPropertyChanged(nameof(EmployeeNumber));
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Turned off once a non-blank number passes the check in NextCommand. It is turned back on
        /// when the number isn't found, when the lookup throws, or when the callback handed to the
        /// employee's punch screen runs.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get => _isNextButtonEnabled;
            set
            {
                _isNextButtonEnabled = value;
                OnPropertyChanged(nameof(IsNextButtonEnabled));
            }
        }

        /// <summary>
        /// True shows the password view. Back sets it and Cancel clears it.
        /// </summary>
        public bool IsPasswordView
        {
            get => _isPasswordView;
            set
            {
                _isPasswordView = value;
                OnPropertyChanged(nameof(IsPasswordView));
            }
        }

        #endregion
        #region Private Attributes

        private readonly IEmployee _employeeService;
        private readonly IAuthentication _authenticationService;
        private readonly ICustomToast _customToast;
        private IPushNotification _pushNotificationService;
        private readonly IAppSetting _appSettingService;
        private string _employeeNumber;
        /// <summary>
        /// Starts as an empty string rather than null. Back resets it to empty as well.
        /// </summary>
        private string _password = "";
        private Command _nextCommand;
        private Command _backCommand;
        private Command _okPasswordCommand;
        private Command _cancelPasswordCommand;
        private bool _isPasswordView;
        private bool _isNextButtonEnabled = true;
        private ExtendedEntryState _employeeNumeberRequired;
        private ExtendedEntryState _passwordRequired;
        /// <summary>
        /// Set through SetParent. AuthEmployee and the Back and Cancel commands call the page's
        /// entry methods through it.
        /// </summary>
        public GroupPunchPage _parentPage;
        /// <summary>
        /// Guards CancelPasswordAssetCommand against running again while an earlier run is still
        /// inside its delay.
        /// </summary>
        private bool _cancel;

        #endregion

        /// <summary>
        /// Services are resolved before DeletePushRegistration runs, because that method reads the
        /// push service field.
        /// </summary>
        public GroupPunchViewModel() : base(null)
        {
            _employeeService = DependencyService.Get<IEmployee>();
            _authenticationService = DependencyService.Get<IAuthentication>();
            _customToast = DependencyService.Get<ICustomToast>();
            _pushNotificationService = DependencyService.Get<IPushNotification>();
            _appSettingService = DependencyService.Get<IAppSetting>();
            DeletePushRegistration();
            IsLoading = false;
        }

        /// <summary>
        /// Account id and key come from the first auth data entry. The delete call is made only
        /// when the push service resolved and a non-blank registration id is stored.
        /// Convert.ToInt64 throws if the stored account id is not numeric.
        /// </summary>
        private void DeletePushRegistration()
        {
            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

            if (!(_pushNotificationService is null) && !string.IsNullOrWhiteSpace(SettingHelper.PushRegistrationId))
                _pushNotificationService.DeletePushRegistration(accountId, accountKey, SettingHelper.PushRegistrationId);

        }

        public void SetParent(GroupPunchPage page)
        {
            _parentPage = page;
        }

        /// <summary>
        /// The order is fixed: clear the password, unfocus the page entry, wait 100 ms, show the
        /// password view, then hide the keyboard.
        /// </summary>
        private async Task BackButtonCommandAssetCommand()
        {
            Password = "";
            _parentPage?.UnfocusEntry();
            await Task.Delay(100);
            IsPasswordView = true;
            _customToast.HideKeyboard();
        }

        /// <summary>
        /// A second tap that arrives during the 100 ms delay sees _cancel set and does nothing, so
        /// the view switch and refocus happen once. The flag is cleared again after the switch.
        /// </summary>
        private async Task CancelPasswordAssetCommand()
        {
            if (!_cancel)
            {
                _cancel = true;
                _customToast.HideKeyboard();
                await Task.Delay(100);
                IsPasswordView = false; _parentPage?.FocusEntry();
                _cancel = false;
            }
        }

        /// <summary>
        /// Builds the ids the settings call needs from the first auth data entry and the role text.
        /// Those ids are the manager and employee ids plus a primary admin id. The method then
        /// copies the result into SettingHelper.
        /// </summary>
        public async Task GetAppSettingsAsync()
        {
            try
            {
                long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                long additionalAdminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                long primaryAdminId = 0;
                long managerId, employeeId;

                // Role cases: an admin who is not also an employee sends 0 for both the manager
                // and employee ids. An admin who is also an employee, and any non-admin, sends
                // both ids from the auth data.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
                    {
                        managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                        employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                    }
                    else
                    {
                        managerId = 0;
                        employeeId = 0;
                    }
                }
                else
                {
                    managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                    employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                }

                // primaryAdminId becomes the account id only for an admin with no additional admin
                // id. For example, an admin role with fldAdditionalAdminPID 0 and fldAccountPID 42
                // sends 42. An additional admin id of 7 leaves primaryAdminId at 0.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()) && additionalAdminID <= 0)
                {
                    primaryAdminId = accountId;
                }

                AppSetting appSetting = await _appSettingService.GetAppSettings(accountId, accountKey, primaryAdminId, additionalAdminID, managerId, employeeId);

                // A null result is retried once with the same arguments. A second null clears the
                // stored session on the main thread and returns before any setting is written.
                if (appSetting is null)
                {
                    appSetting = await _appSettingService.GetAppSettings(accountId, accountKey, primaryAdminId, additionalAdminID, managerId, employeeId);

                    if (appSetting is null)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // log user out

                            // remove user details from settigns helper
                            SettingHelper.UserName = null;
                            SettingHelper.AccountAuthData = null;
                            SettingHelper.SessionData = null;
                            SettingHelper.StateData = null;
                            SettingHelper.IsLogout = true;
                            SettingHelper.SelectedAccountId = null;

                            // Replacing MainPage with a new NavigationPage drops the whole
                            // existing page stack. The alert is then shown on top of the new
                            // sign-in page.
                            Application.Current.MainPage = new NavigationPage(new SignupLoginPage(false, true)
                            {
                                BindingContext = new SignupLoginViewModel(true, false, false, false, null, false, "")
                            });

                            await Application.Current.MainPage.DisplayAlert("", "Unable to fetch account settings. Please try logging in again.", "Ok");
                        });

                        return;
                    }
                }

                // Blank or whitespace titles are stored as null rather than as empty text.
                SettingHelper.TimecardTitleTipAmount = string.IsNullOrWhiteSpace(appSetting.TimecardTitleTipAmount) ? null : appSetting.TimecardTitleTipAmount;
                SettingHelper.TimecardTitleBonusAmount = string.IsNullOrWhiteSpace(appSetting.TimecardTitleBonusAmount) ? null : appSetting.TimecardTitleBonusAmount;
                SettingHelper.TimecardTitleCommissionAmount = string.IsNullOrWhiteSpace(appSetting.TimecardTitleCommissionAmount) ? null : appSetting.TimecardTitleCommissionAmount;
                SettingHelper.TimecardTitleUnitsOfWorkAmount = string.IsNullOrWhiteSpace(appSetting.TimecardTitleUnitsOfWorkAmount) ? null : appSetting.TimecardTitleUnitsOfWorkAmount;
                SettingHelper.TimecardTitleTotalHours = string.IsNullOrWhiteSpace(appSetting.TimecardTitleTotalHours) ? null : appSetting.TimecardTitleTotalHours;
                SettingHelper.TimecardTitleRegularHours = string.IsNullOrWhiteSpace(appSetting.TimecardTitleRegularHours) ? null : appSetting.TimecardTitleRegularHours;
                SettingHelper.TimecardTitlePersonal = string.IsNullOrWhiteSpace(appSetting.TimecardTitlePersonal) ? null : appSetting.TimecardTitlePersonal;
                SettingHelper.TimecardTitleOT1 = string.IsNullOrWhiteSpace(appSetting.TimecardTitleOT1) ? null : appSetting.TimecardTitleOT1;
                SettingHelper.TimecardTitleOT2 = string.IsNullOrWhiteSpace(appSetting.TimecardTitleOT2) ? null : appSetting.TimecardTitleOT2;
                SettingHelper.TimecardTitleOT3 = string.IsNullOrWhiteSpace(appSetting.TimecardTitleOT3) ? null : appSetting.TimecardTitleOT3;
                SettingHelper.TimecardTitleVacation = string.IsNullOrWhiteSpace(appSetting.TimecardTitleVacation) ? null : appSetting.TimecardTitleVacation;
                SettingHelper.TimecardTitleHoliday = string.IsNullOrWhiteSpace(appSetting.TimecardTitleHoliday) ? null : appSetting.TimecardTitleHoliday;
                SettingHelper.TimecardTitleSick = string.IsNullOrWhiteSpace(appSetting.TimecardTitleSick) ? null : appSetting.TimecardTitleSick;
                SettingHelper.GpsTrackingUploadFrequency = appSetting.GpsTrackingUploadFrequency;
                SettingHelper.GpsTrackingMinDistance = appSetting.GpsTrackingMinDistance;
                SettingHelper.GpsTrackingLastUpdated = appSetting.GpsTrackingLastUpdated;
                SettingHelper.GpsTrackingAutoStopFilter = appSetting.GpsTrackingAutoStopFilter;
                SettingHelper.GpsTrackingMinAccuracy = appSetting.GpsTrackingMinAccuracy;
                SettingHelper.GpsTracking = appSetting.GpsTracking;
                SettingHelper.GPSPunchStatusRecheckInterval = appSetting.GPSPunchStatusRecheckInterval;
                SettingHelper.PunchSiteSchedule = appSetting.PunchSiteSchedule;
                SettingHelper.TimeCardApproval = appSetting.TimeCardApproval;
                SettingHelper.EmployeeTimeCardApproval = appSetting.EmployeeTimeCardApproval;
                SettingHelper.EmployeeTimeCardApprovalRequireTyping = appSetting.EmployeeTimeCardApprovalRequireTyping;
                SettingHelper.EmployeeTimeCardApprovalMessage = appSetting.EmployeeTimeCardApprovalMessage;
                SettingHelper.PhotoAttachmentRule = TryConvert.ToInt32(appSetting.PhotoAttachmentRule, 0);
                SettingHelper.AwsS3BucketName = appSetting.AwsS3BucketName;
                SettingHelper.AwsS3ThumbNailBucketName = appSetting.AwsS3ThumbNailBucketName;
                SettingHelper.MobileStatusLoggingEnabled = appSetting.MobileStatusLoggingEnabled;
                SettingHelper.EmployeeLocalGMT = appSetting.EmployeeLocalGMT;
                SettingHelper.EmployeeAutoAdjustDaylightSaving = appSetting.EmployeeAutoAdjustDaylightSaving;
                SettingHelper.AccountLocalUTCOffset = appSetting.AccountLocalUTCOffset;
                SettingHelper.AccountAutoAdjustDaylightSaving = appSetting.AccountAutoAdjustDaylightSaving;
                SettingHelper.AwsS3CustomerLogosBucketName = appSetting.AwsS3CustomerLogosBucketName;
                SettingHelper.AwsS3TeamProfilePicsBucketName = appSetting.AwsS3TeamProfilePicsBucketName;
                SettingHelper.AwsS3CMSImagesBucketName = appSetting.AwsS3CMSImagesBucketName;
                SettingHelper.ProfilePicUrl = appSetting.ProfilePicUrl;
                SettingHelper.AccountDisplayID = appSetting.AccountDisplayID;
                SettingHelper.CustomerBannerMessage = appSetting.CustomerBannerMessage;
                SettingHelper.CustomerBannerURL = appSetting.CustomerBannerURL;
                SettingHelper.CustomerBannerModifiedDate = appSetting.CustomerBannerModifiedDate;
                SettingHelper.IsCustomerBannerHideable = appSetting.IsCustomerBannerHideable;
                SettingHelper.BannerElements = appSetting.BannerElements;
                SettingHelper.ChatHubUrl = appSetting.ChatHubUrl;
                SettingHelper.ForceAppUpdateStatus = appSetting.ForceAppUpdateStatus;
                SettingHelper.AppUpdateDescription = appSetting.AppUpdateDescription;
                SettingHelper.AppUpdateTitle = appSetting.AppUpdateTitle;
                SettingHelper.LocalDashDataCacheExpiration = appSetting.LocalDashDataCacheExpiration;
                SettingHelper.RealTimeUpdatesMaxFrequency = appSetting.RealTimeUpdatesMaxFrequency;
                SettingHelper.UserAccessCodeExpireMinutes = appSetting.UserAccessCodeExpireMinutes;
                SettingHelper.UserAccessCodeRequestExpireMinutes = appSetting.UserAccessCodeRequestExpireMinutes;
                // When the server's NPS-enabled flag differs from the stored one, the skipped
                // marker is reset to the string "False" before the new flag is saved. An unchanged
                // flag keeps the earlier skip.
                if (SettingHelper.IsNPSSurveyEnabled != appSetting.IsNPSSurveyEnabled)
                {
                    SettingHelper.NPSSurveyPopupSkipped = "False";
                }
                SettingHelper.IsNPSSurveyEnabled = appSetting.IsNPSSurveyEnabled;
                SettingHelper.DidUserAlreadyTakeNPSSurvey = appSetting.DidUserAlreadyTakeNPSSurvey;
                SettingHelper.IsPayrollEnabled = appSetting.IsPayrollEnabled;
                SettingHelper.AccountHasPayroll = appSetting.AccountHasPayroll;
                SettingHelper.ShouldShowFreeAccountUpgradeDialog = appSetting.ShouldShowFreeAccountUpgradeDialog;
                SettingHelper.FreeAccountUpgradeDescription = appSetting.FreeAccountUpgradeDescription;
                SettingHelper.FreeAccountUpgradeNote = appSetting.FreeAccountUpgradeNote;
                SettingHelper.IsFreeAccountUpgradeDialogSkippable = appSetting.IsFreeAccountUpgradeDialogSkippable;
                // The update popup is shown only when both the status and the description are
                // non-blank and the status equals "required" or "recommended" in any letter case.
                // For example, "Recommended" shows it and "optional" does not. It is pushed
                // without animation.
                if (!string.IsNullOrWhiteSpace(SettingHelper.ForceAppUpdateStatus)
                    && !string.IsNullOrWhiteSpace(SettingHelper.AppUpdateDescription)
                    && (SettingHelper.ForceAppUpdateStatus.ToLower() == "required"
                        || SettingHelper.ForceAppUpdateStatus.ToLower() == "recommended"))
                {
                    await PopupNavigation.Instance.PushAsync(new UpdateAppPopup(), false);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an empty or null auth data list, is reported to App
                // Center and not rethrown.
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs on every path, including the early return after the logout.
                IsLoading = false;
            }
        }

        /// <summary>
        /// The connectivity check comes first and returns without touching the loading state.
        /// </summary>
        private async Task OkCommandAssetCommand()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                // A blank password marks the entry with the error state and alerts without calling
                // the server.
                if (string.IsNullOrWhiteSpace(Password))
                {
                    PasswordRequired = ExtendedEntryState.Error;
                    await Application.Current.MainPage.DisplayAlert("", "Please enter password.", "Ok");
                    return;
                }
                // AuthPassword clears IsLoading itself before its alerts and navigation. This
                // finally block clears it again in case AuthPassword throws past its own handler.
                IsLoading = true;
                await AuthPassword();
            }
            catch (Exception ex)
            {
                // On a failure the crash alert's answer decides the next step: true pops the
                // current modal page, false opens Contact Us as a modal page.
                Crashes.TrackError(ex);
                if(await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }

            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Same shape as the OK command, but the Next button is disabled only after the number
        /// passes the blank check. A blank number therefore leaves Next enabled.
        /// </summary>
        private async Task NextCommandAssetCommandAsync()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                if (string.IsNullOrWhiteSpace(EmployeeNumber))
                {
                    EmployeeNumeberRequired = ExtendedEntryState.Error;
                    await Application.Current.MainPage.DisplayAlert("",
                        "Employee number is required.", "Ok");
                    return;
                }
                IsNextButtonEnabled = false;
                await AuthEmployee();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                if(await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }

            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Unfocuses and disables the page entry, then looks up EmployeeNumber with the account id
        /// and key from the first auth data entry. Three outcomes follow: a valid employee opens a
        /// punch screen, a null or id-less employee shows "not found", and an exception shows the
        /// crash alert. In the last two, the entry and the Next button are usable again.
        /// </summary>
        private async Task AuthEmployee()
        {
            IsLoading = true;
            try
            {
                try
                {
                    _parentPage?.UnfocusEntry();
                    _parentPage?.DisableEntry();
                    long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                    Employee employee = await _employeeService.GetEmployeeByNumber(accountId, accountKey, EmployeeNumber);
                    if (employee != null)
                    {
                        var _employeeId = employee.EmployeeID;
                        // An employee whose id is "0" or blank is treated the same as no employee.
                        // The entry is re-enabled and focused, Next is re-enabled, and the
                        // not-found alert is shown.
                        if (_employeeId == "0" || string.IsNullOrWhiteSpace(_employeeId))
                        {
                            _parentPage.EnableEntry();
                            _parentPage.FocusEntry();
                            IsNextButtonEnabled = true;
                            await Application.Current.MainPage.DisplayAlert("",
                                "The employee number was not found.", "Ok");
                            return;
                        }

                        // The number is cleared before the punch screen opens. The entry and Next
                        // stay disabled until the callback given to the punch screen view model
                        // runs.
                        EmployeeNumber = "";

                        App.PushModalPage(new PunchScreenPage(),
                            new PunchScreenViewModel(employee, () =>
                                {
                                _parentPage.EnableEntry();
                                _parentPage.FocusEntry();
                                IsNextButtonEnabled = true;
                                }
                                ),
                            true, true
                            );
                    }
                    else
                    {
                        _parentPage.EnableEntry();
                        _parentPage.FocusEntry();
                        IsNextButtonEnabled = true;
                        await Application.Current.MainPage.DisplayAlert("", "The employee number was not found.", "Ok");
                    }

                }
                catch (Exception ex)
                {
                    // On an exception here, the entry and the Next button are re-enabled before
                    // the crash alert is shown.
                    _parentPage?.EnableEntry();
                    IsNextButtonEnabled = true;
                    if(await App.ShowCrashAlert())
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                    }
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Asks the authentication service whether Password is an admin password for the account. A
        /// rejected password gets an alert and the method returns without navigating. An accepted
        /// one replaces StateData and opens the dashboard as a modal page.
        /// </summary>
        private async Task<bool> AuthPassword()
        {
            bool success = false;
            try
            {

                {
                    try
                    {
                        var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                        string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                        var adminPasswordExists = await _authenticationService.CheckAdministratorPasswordExists(
                            accountId, accountKey, Password);

                        if (!adminPasswordExists)
                        {
                            // IsLoading is cleared before the alert so the alert is not shown
                            // under the loading state.
                            IsLoading = false;
                            await Application.Current.MainPage.DisplayAlert("", "The password you entered is not a valid admin password.", "Ok");
                            return success;
                        }
                        // StateData is replaced, not merged. The account key becomes the token and
                        // group punch is marked off before the dashboard opens.
                        SettingHelper.StateData = new StateData
                        {
                            Token = accountKey,
                            GroupPunchOn = false
                        };
                        IsLoading = false;
                        App.PushModalPage(new DashboardPage(), new DashboardViewModel(false, false), true, true);
                    }
                    catch (Exception ex)
                    {
                        // The exception is handled here and not rethrown, so the catch in
                        // OkCommandAssetCommand does not see it.
                        if(await App.ShowCrashAlert())
                        {
                            await Application.Current.MainPage.Navigation.PopModalAsync();
                        }
                        else
                        {
                            App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true,
                                true);
                        }
                    }


                }
            }
            finally
            {
                IsLoading = false;
            }
            return success;
        }
    }
}
