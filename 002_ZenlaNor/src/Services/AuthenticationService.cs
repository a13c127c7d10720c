/*
 * Signs users in against a remote API, caches the returned account and session data in
 * SettingHelper, and handles registration, email checks, QR-code invites and password reset
 * through further POST calls. On construction it resolves a config fetcher and an app-setting
 * service from the Xamarin.Forms DependencyService and starts loading one endpoint path per config
 * key. Each private Url property joins BaseUrl with its path when read. A successful login fills
 * SettingHelper.UserName, AccountAuthData and SessionData; GetAppSettingsAsync then reads
 * AccountAuthData[0] to request account settings and copies them into SettingHelper, so it depends
 * on a login having stored that data first. Each method that posts to the API catches exceptions,
 * reports them through AppCenter Crashes, and returns false, null or an InvalidUserNamePassword
 * result instead of throwing.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Core;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using ZenlaNor.Views;
using Xamarin.Forms;
using ZenlaNor.Enums;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.AuthenticationService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// The assembly attribute above registers this type with the Xamarin.Forms DependencyService,
    /// so the service can create it and hand it out for the IAuthentication interface. BaseUrl,
    /// GetClient and GetValueFromResponseSuccess are inherited from BaseApi and used by every
    /// request below.
    /// </summary>
    public class AuthenticationService : BaseApi, IAuthentication
    {
        /// <summary>
        /// Only the stored user name is checked, so this is true as soon as a login writes
        /// UserName. That includes the multi-account branch of the second AuthenticateAsync, which
        /// returns before SessionData is written.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty(SettingHelper.UserName);

        /// <summary>
        /// Relative endpoint paths. They stay null until GetConfigAsync has assigned them, and they
        /// are public so their values can be read or replaced from outside.
        /// </summary>
        public string AccountLoginPath { get; set; }
        public string AccountSigninPath { get; set; }

        public string BeginRegistrationPath { get; set; }
        public string CompleteRegistrationPath { get; set; }
        public string CheckAccountExistsPath { get; set; }
        public string CheckAdministratorPasswordExistsPath { get; set; }
        public string GetSignOnShortCutPath { get; set; }
        public string SendEmailAddressAccessProofCodePath { get; set; }
        public string CheckEmailAvailibilityPath { get; set; }
        public string GetQRCodeGUIDPath { get; set; }
        public string GetAccountInfoFromQRCodePath { get; set; }
        public string GetDeleteEmployeeInviteQRCodePath { get; set; }
        public string GetRandomGeneratedPasswordPath { get; set; }
        public string ResendRegistrationEmailPath { get; set; }
        public string PasswordResetCodesPath { get; set; }
        public string ResetPasswordPath { get; set; }

        /// <summary>
        /// Both services are resolved once in the constructor and kept for the life of the
        /// instance; _appSettingService is used only by GetAppSettingsAsync.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;
        private readonly IAppSetting _appSettingService;

        /// <summary>
        /// Any dependency that is not registered leaves its field null. That shows up later as an
        /// exception inside GetConfigAsync or GetAppSettingsAsync rather than here.
        /// </summary>
        public AuthenticationService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            _appSettingService = DependencyService.Get<IAppSetting>();
            // The returned task is not awaited, so the constructor returns while the paths are
            // still being fetched. Any request made before GetConfigAsync finishes builds its URL
            // from whatever path value is present at that moment.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        /// <summary>
        /// Fetches the keys one after another, each awaited before the next. A failure part way
        /// through leaves the earlier paths set and the later ones null. There is no catch here, so
        /// an exception ends up in the task returned by Initialize.
        /// </summary>
        public async Task GetConfigAsync()
        {
            AccountLoginPath = await _configFetcher.GetAsync("AccountLoginPath", false);
            AccountSigninPath = await _configFetcher.GetAsync("AccountSigninPath", false);

            BeginRegistrationPath = await _configFetcher.GetAsync("BeginRegistration", false);
            CompleteRegistrationPath = await _configFetcher.GetAsync("CompleteRegistration", false);
            CheckAccountExistsPath = await _configFetcher.GetAsync("CheckAccountExists", false);
            CheckAdministratorPasswordExistsPath =
                await _configFetcher.GetAsync("CheckAdministratorPasswordExists", false);
            GetSignOnShortCutPath = await _configFetcher.GetAsync("GetSignOnShortCut", false);
            SendEmailAddressAccessProofCodePath =
                await _configFetcher.GetAsync("SendEmailAddressAccessProofCode", false);
            CheckEmailAvailibilityPath = await _configFetcher.GetAsync("CheckEmailAvailibility", false);
            GetQRCodeGUIDPath = await _configFetcher.GetAsync("GetQRCodeGUID", false);
            GetAccountInfoFromQRCodePath = await _configFetcher.GetAsync("GetAccountInfoFromQRCode", false);
            // Most config keys drop the "Path" suffix and some also drop "Get". For example, key
            // "DeleteEmployeeInviteQRCode" fills GetDeleteEmployeeInviteQRCodePath. Match the
            // exact key string when adding or renaming an entry.
            GetDeleteEmployeeInviteQRCodePath = await _configFetcher.GetAsync("DeleteEmployeeInviteQRCode", false);
            GetRandomGeneratedPasswordPath = await _configFetcher.GetAsync("GetRandomGeneratedPassword", false);
            ResendRegistrationEmailPath = await _configFetcher.GetAsync("ResendRegistrationEmail", false);
            PasswordResetCodesPath = await _configFetcher.GetAsync("PasswordResetCodes", false);
            ResetPasswordPath = await _configFetcher.GetAsync("ResetPassword", false);
        }

        /// <summary>
        /// Evaluated on every read, so a URL always reflects the current path value. C# string
        /// concatenation treats a null path as empty, which means an unloaded path yields just
        /// BaseUrl.
        /// </summary>
        private string LoginUrl => BaseUrl + AccountLoginPath;
        private string SignInUrl => BaseUrl + AccountSigninPath;
        private string BeginRegistrationUrl => BaseUrl + BeginRegistrationPath;
        private string CompleteRegistrationUrl => BaseUrl + CompleteRegistrationPath;
        private string CheckAccountExistsUrl => BaseUrl + CheckAccountExistsPath;
        private string CheckAdministratorPasswordExistsPathUrl => BaseUrl + CheckAdministratorPasswordExistsPath;
        private string GetSignOnShortCutPathUrl => BaseUrl + GetSignOnShortCutPath;
        private string SendEmailAddressAccessProofCodeUrl => BaseUrl + SendEmailAddressAccessProofCodePath;
        private string CheckEmailAvailibilityUrl => BaseUrl + CheckEmailAvailibilityPath;
        private string GetQRCodeGUIDPathUrl => BaseUrl + GetQRCodeGUIDPath;
        private string GetAccountInfoFromQRCodePathUrl => BaseUrl + GetAccountInfoFromQRCodePath;
        private string GetDeleteEmployeeInviteQRCodePathUrl => BaseUrl + GetDeleteEmployeeInviteQRCodePath;
        private string GetRandomGeneratedPasswordPathUrl => BaseUrl + GetRandomGeneratedPasswordPath;
        private string ResendRegistrationEmailUrl => BaseUrl + ResendRegistrationEmailPath;
        private string PasswordResetCodesUrl => BaseUrl + PasswordResetCodesPath;
        private string ResetPasswordUrl => BaseUrl + ResetPasswordPath;


        /// <summary>
        /// Logs in and, on success, writes the first returned account into session state. This
        /// overload never offers a multi-account choice and reports only true or false.
        /// RefreshAppSettings calls it with isReAuthorizing set to true.
        /// </summary>
        public async Task<bool> AuthenticateAsync(string email, string password, bool isReAuthorizing)
        {
            try
            {
                // The stored selection is a string. "42" becomes 42, while a null, empty or
                // whitespace value leaves 0. A non-numeric value makes Convert.ToInt64 throw,
                // which lands in the catch and returns false.
                long selectedAccountId = 0;
                if (!string.IsNullOrWhiteSpace(SettingHelper.SelectedAccountId))
                {
                    selectedAccountId = Convert.ToInt64(SettingHelper.SelectedAccountId);
                }

                var response = await GetClient()
                    .PostAsync<APIResponse<System.Collections.Generic.List<AccountAuthData>>>(
                        LoginUrl,
                        new AuthenticationInfo
                        {
                            EmailAddress = email,
                            Password = password,
                            IsReAuthorizing = isReAuthorizing,
                            DeviceInfo = Global.DeviceInfoJson,
                            SelectedAccountId = selectedAccountId
                        });

                // A remote success with an empty Data list is treated as a rejected login: it
                // returns false and leaves all stored settings untouched.
                if (response.IsRemoteSuccess)
                {
                    if (response.Value.Data.Count == 0)
                    {
                        return false;
                    }

                    // Set only the first time, so later logins keep the original date. Invariant
                    // culture keeps the stored string's format independent of the device locale.
                    if (SettingHelper.RateUsTimeDuration == null || SettingHelper.RateUsTimeDuration == "")
                        SettingHelper.RateUsTimeDuration =
                            DateTime.Today.ToString(CultureInfo
                                .InvariantCulture); // to track user's App usage for Rate us popup
                    // UserName is written before AccountAuthData and SessionData, and
                    // IsAuthenticated depends on it alone.
                    SettingHelper.UserName = email;
                    // On UWP only the first account is kept, as a one-element list. Other
                    // platforms store the whole list the server returned. GetAppSettingsAsync
                    // reads index 0 either way.
                    if (Device.RuntimePlatform == "UWP")
                        SettingHelper.AccountAuthData = new System.Collections.Generic.List<AccountAuthData>()
                        {
                            response.Value.Data[0]
                        }; //because we need only one account details, when UWP supports multiple
                    else
                        SettingHelper.AccountAuthData = response.Value.Data;

                    // Session, role IDs and account status always come from the first entry,
                    // whatever the list length. The check above guarantees at least one entry
                    // exists.
                    var accountAuthData = response.Value.Data[0];

                    // The PID values are stored as strings, while AccountID is assigned directly.
                    // The plain email and password are kept in the session object alongside the
                    // role data.
                    SettingHelper.SessionData = new SessionData
                    {
                        AccountID = accountAuthData.fldAccountPID,
                        AdminPID = accountAuthData.fldAdminPID.ToString(),
                        ManagerPID = accountAuthData.fldManagerPID.ToString(),
                        EmployeePID = accountAuthData.fldEmployeePID.ToString(),
                        AdditionalAdminPID = accountAuthData.fldAdditionalAdminPID.ToString(),
                        UserRole = accountAuthData.UserRole,
                        UserName = accountAuthData.UserName,
                        Email = email,
                        Password = password,
                        CompanyName = accountAuthData.fldAccountCompanyName
                    };

                    // App.AccountStatus is a static on App, so the status message and title from
                    // the first account are visible app-wide after login.
                    App.AccountStatus = new AccountStatus(accountAuthData.AccountStatusResult,
                        accountAuthData.AccountStatusMessage,
                        accountAuthData.AccountStatusMessageTitle);

                    return true;
                }

                // Reached when the call itself did not succeed remotely. Stored settings are not
                // changed on this path.
                return false;
            }
            catch (Exception ex)
            {
                // Covers network errors, a bad SelectedAccountId and a null response.Value. In
                // each case the exception is reported and the login counts as failed.
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Extended login that returns a LoginResult instead of a bool. The caller supplies the
        /// account ID and the app-opened flag directly. With checkMultiAccount set, it can stop
        /// early and return the account list so the user can pick one, then call again with that
        /// account's ID.
        /// </summary>
        public async Task<LoginResponse> AuthenticateAsync(string email, string password, bool isReAuthorizing,
            long selectedAccountId, bool checkMultiAccount, bool shouldLogAppOpened)
        {
            var loginResponse = new LoginResponse();
            // The result starts as InvalidUserNamePassword, so every early exit, including the
            // catch, reports a failed login unless a later step sets another value.
            loginResponse.LoginResult = LoginResult.InvalidUserNamePassword;

            try
            {
                var response = await GetClient()
                    .PostAsync<APIResponse<System.Collections.Generic.List<AccountAuthData>>>(
                        LoginUrl,
                        new AuthenticationInfo
                        {
                            EmailAddress = email,
                            Password = password,
                            IsReAuthorizing = isReAuthorizing,
                            DeviceInfo = Global.DeviceInfoJson,
                            SelectedAccountId = selectedAccountId,
                            ShouldLogAppOpened = shouldLogAppOpened
                        });

                if (response.IsRemoteSuccess)
                {
                    // An empty Data list is reported the same way as wrong credentials, with no
                    // stored settings changed.
                    if (response.Value.Data.Count == 0)
                    {
                        loginResponse.LoginResult = LoginResult.InvalidUserNamePassword;
                        return loginResponse;
                    }

                    if (SettingHelper.RateUsTimeDuration == null || SettingHelper.RateUsTimeDuration == "")
                        SettingHelper.RateUsTimeDuration =
                            DateTime.Today.ToString(CultureInfo
                                .InvariantCulture); // to track user's App usage for Rate us popup
                    // These writes run before the multi-account check. A MultiAccountSelect result
                    // therefore still updates UserName and AccountAuthData, while SessionData and
                    // AccountStatus keep their earlier values.
                    SettingHelper.UserName = email;
                    if (Device.RuntimePlatform == "UWP")
                        SettingHelper.AccountAuthData = new System.Collections.Generic.List<AccountAuthData>()
                        {
                            response.Value.Data[0]
                        }; //because we need only one account details, when UWP supports multiple
                    else
                        SettingHelper.AccountAuthData = response.Value.Data;

                    var accountAuthData = response.Value.Data[0];

                    // All three conditions are needed. For example, if the server flags the list
                    // for display but UserAcounts has one entry, or the caller passed
                    // checkMultiAccount false, login completes with the first account instead.
                    if (checkMultiAccount && accountAuthData.ShouldDisplayMultiAccountList &&
                        accountAuthData.UserAcounts.Count > 1)
                    {
                        loginResponse.LoginResult = LoginResult.MultiAccountSelect;
                        loginResponse.UserAccounts = accountAuthData.UserAcounts;
                        return loginResponse;
                    }

                    // Same mapping as the bool overload: all IDs and the company name come from
                    // the first returned account.
                    SettingHelper.SessionData = new SessionData
                    {
                        AccountID = accountAuthData.fldAccountPID,
                        AdminPID = accountAuthData.fldAdminPID.ToString(),
                        ManagerPID = accountAuthData.fldManagerPID.ToString(),
                        EmployeePID = accountAuthData.fldEmployeePID.ToString(),
                        AdditionalAdminPID = accountAuthData.fldAdditionalAdminPID.ToString(),
                        UserRole = accountAuthData.UserRole,
                        UserName = accountAuthData.UserName,
                        Email = email,
                        Password = password,
                        CompanyName = accountAuthData.fldAccountCompanyName
                    };

                    App.AccountStatus = new AccountStatus(accountAuthData.AccountStatusResult,
                        accountAuthData.AccountStatusMessage,
                        accountAuthData.AccountStatusMessageTitle);

                    // LoginSuccessful is set only after SessionData and AccountStatus have both
                    // been written.
                    loginResponse.LoginResult = LoginResult.LoginSuccessful;
                    return loginResponse;
                }

                loginResponse.LoginResult = LoginResult.InvalidUserNamePassword;
                return loginResponse;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null response.Value, is reported and turned
                // into the InvalidUserNamePassword result.
                Crashes.TrackError(ex);
                loginResponse.LoginResult = LoginResult.InvalidUserNamePassword;
                return loginResponse;
            }
        }

        /// <summary>
        /// Order matters. The re-login refreshes AccountAuthData, which GetAppSettingsAsync then
        /// reads. The flag is set last so dashboard items reload after the settings are in place.
        /// </summary>
        public async Task RefreshAppSettings(string email, string password)
        {
            // The login result is ignored. If it fails, the settings request still runs on the
            // AccountAuthData already stored from an earlier login.
            await AuthenticateAsync(email, password, true);
            await GetAppSettingsAsync();
            App.ShouldRefreshDashboardItems = true;
        }

        /// <summary>
        /// Derives role-dependent IDs from the first stored account, requests account settings with
        /// them, and copies each returned value into SettingHelper. If AccountAuthData is null or
        /// empty, indexing throws, and the catch reports it without changing any settings.
        /// </summary>
        public async Task GetAppSettingsAsync()
        {
            try
            {
                // These conversions throw FormatException on non-numeric values, which ends the
                // method through the catch before any request is made.
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var additionalAdminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                long primaryAdminId = 0;
                long managerId;
                long employeeId;
                // The role check is a case-sensitive substring test against the lowercased enum
                // names. For example, "admin,employee" contains both, so manager and employee IDs
                // are sent. "admin" alone sends 0 for both. A role without "admin" always sends
                // its manager and employee IDs.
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

                // The primary admin ID is the account ID itself, and only for an admin with no
                // additional-admin ID. For example, account 100 with additionalAdminID 0 and role
                // "admin" sends primaryAdminId 100, managerId 0, employeeId 0. With
                // additionalAdminID 7, it sends 0.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()) &&
                    additionalAdminID <= 0)
                {
                    primaryAdminId = accountId;
                }

                var appSetting = await _appSettingService.GetAppSettings(accountId, accountKey, primaryAdminId,
                    additionalAdminID, managerId, employeeId);
                // A null result is retried once with identical arguments. Only a second null
                // forces a logout.
                if (appSetting == null)
                {
                    appSetting = await _appSettingService.GetAppSettings(accountId, accountKey, primaryAdminId,
                        additionalAdminID, managerId, employeeId);
                    if (appSetting == null)
                    {
                        // The reset touches UI, so it is posted to the main thread. It clears the
                        // stored login state, marks a logout and replaces the root page with a
                        // fresh login page. The method returns right away without waiting for this
                        // to run.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            SettingHelper.UserName = null;
                            SettingHelper.AccountAuthData = null;
                            SettingHelper.SessionData = null;
                            SettingHelper.StateData = null;
                            SettingHelper.IsLogout = true;
                            SettingHelper.SelectedAccountId = null;
                            Application.Current.MainPage = new NavigationPage(
                                new LoginPage(false)
                                {
                                    BindingContext = new LoginViewModel()
                                });
                            // The alert is shown on the new login page and is not awaited.
                            Application.Current.MainPage.DisplayAlert("",
                                "Unable to fetch account settings. Please try logging in again.", "Ok");
                        });
                        return;
                    }
                }

                // Blank or whitespace-only titles are stored as null rather than as text. For
                // example, "  " becomes null and "Regular" is stored unchanged. The same rule
                // applies to each timecard title below.
                SettingHelper.TimecardTitleTipAmount = string.IsNullOrWhiteSpace(appSetting.TimecardTitleTipAmount)
                    ? null
                    : appSetting.TimecardTitleTipAmount;
                SettingHelper.TimecardTitleBonusAmount = string.IsNullOrWhiteSpace(appSetting.TimecardTitleBonusAmount)
                    ? null
                    : appSetting.TimecardTitleBonusAmount;
                SettingHelper.TimecardTitleCommissionAmount =
                    string.IsNullOrWhiteSpace(appSetting.TimecardTitleCommissionAmount)
                        ? null
                        : appSetting.TimecardTitleCommissionAmount;
                SettingHelper.TimecardTitleUnitsOfWorkAmount =
                    string.IsNullOrWhiteSpace(appSetting.TimecardTitleUnitsOfWorkAmount)
                        ? null
                        : appSetting.TimecardTitleUnitsOfWorkAmount;
                SettingHelper.TimecardTitleTotalHours = string.IsNullOrWhiteSpace(appSetting.TimecardTitleTotalHours)
                    ? null
                    : appSetting.TimecardTitleTotalHours;
                SettingHelper.TimecardTitleRegularHours =
                    string.IsNullOrWhiteSpace(appSetting.TimecardTitleRegularHours)
                        ? null
                        : appSetting.TimecardTitleRegularHours;
                SettingHelper.TimecardTitlePersonal = string.IsNullOrWhiteSpace(appSetting.TimecardTitlePersonal)
                    ? null
                    : appSetting.TimecardTitlePersonal;
                SettingHelper.TimecardTitleOT1 = string.IsNullOrWhiteSpace(appSetting.TimecardTitleOT1)
                    ? null
                    : appSetting.TimecardTitleOT1;
                SettingHelper.TimecardTitleOT2 = string.IsNullOrWhiteSpace(appSetting.TimecardTitleOT2)
                    ? null
                    : appSetting.TimecardTitleOT2;
                SettingHelper.TimecardTitleOT3 = string.IsNullOrWhiteSpace(appSetting.TimecardTitleOT3)
                    ? null
                    : appSetting.TimecardTitleOT3;
                SettingHelper.TimecardTitleVacation = string.IsNullOrWhiteSpace(appSetting.TimecardTitleVacation)
                    ? null
                    : appSetting.TimecardTitleVacation;
                SettingHelper.TimecardTitleHoliday = string.IsNullOrWhiteSpace(appSetting.TimecardTitleHoliday)
                    ? null
                    : appSetting.TimecardTitleHoliday;
                SettingHelper.TimecardTitleSick = string.IsNullOrWhiteSpace(appSetting.TimecardTitleSick)
                    ? null
                    : appSetting.TimecardTitleSick;
                // The values from here on are copied exactly as received, with no null or blank
                // normalization.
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
                SettingHelper.EmployeeTimeCardApprovalRequireTyping =
                    appSetting.EmployeeTimeCardApprovalRequireTyping;
                SettingHelper.EmployeeTimeCardApprovalMessage = appSetting.EmployeeTimeCardApprovalMessage;
                // Parsed to an integer with 0 as the fallback value.
                SettingHelper.PhotoAttachmentRule = TryConvert.ToInt32(appSetting.PhotoAttachmentRule, 0);
                SettingHelper.AwsS3BucketName = appSetting.AwsS3BucketName;
                SettingHelper.AwsS3ThumbNailBucketName = appSetting.AwsS3ThumbNailBucketName;
                SettingHelper.AwsS3CustomerLogosBucketName = appSetting.AwsS3CustomerLogosBucketName;
                SettingHelper.AwsS3TeamProfilePicsBucketName = appSetting.AwsS3TeamProfilePicsBucketName;
                SettingHelper.AwsS3CMSImagesBucketName = appSetting.AwsS3CMSImagesBucketName;
                SettingHelper.ProfilePicUrl = appSetting.ProfilePicUrl;
                SettingHelper.AccountDisplayID = appSetting.AccountDisplayID;
                SettingHelper.MobileStatusLoggingEnabled = appSetting.MobileStatusLoggingEnabled;
                SettingHelper.EmployeeLocalGMT = appSetting.EmployeeLocalGMT;
                SettingHelper.EmployeeAutoAdjustDaylightSaving = appSetting.EmployeeAutoAdjustDaylightSaving;
                SettingHelper.AccountLocalUTCOffset = appSetting.AccountLocalUTCOffset;
                SettingHelper.AccountAutoAdjustDaylightSaving = appSetting.AccountAutoAdjustDaylightSaving;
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
                // Compares the flag still stored from before with the new value. This must run
                // before the assignment below, or the values would always match. When the flag
                // flips in either direction, the skipped marker resets to "False" so the survey
                // popup state starts over.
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
            }
            catch (Exception ex)
            {
                // Also catches failures inside the settings call and null fields in the stored
                // account data. Settings copied before the failing line keep their new values, and
                // the rest keep their old ones.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns true only when the call succeeded remotely, the envelope says Success, and Data
        /// is true. Any other outcome, including an exception, returns false.
        /// </summary>
        public async Task<bool> CheckAdministratorPasswordExists(long accountid, string accountkey, string password)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(
                    CheckAdministratorPasswordExistsPathUrl, new
                    {
                        accountid = accountid,
                        accountkey = accountkey,
                        deviceInfo = Global.DeviceInfoJson,
                        password = password
                    });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // When Success is false, it is returned itself, so the result is false.
                        // When Success is true, the server's Data decides.
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }

                    // With no deserialized envelope, the answer comes from the inherited
                    // GetValueFromResponseSuccess applied to the raw response content.
                    return GetValueFromResponseSuccess(response.Content);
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
        /// Asks the server to send a proof code to the given address. isCompleteRegistration is
        /// passed through unchanged. The result is the server's Data on success and null otherwise.
        /// </summary>
        public async Task<SendEmailAccessProofResponse> SendEmailAddressAccessProofCode(long accountid,
            string accountkey, string emailAddress, bool isCompleteRegistration = false)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<SendEmailAccessProofResponse>>(
                    SendEmailAddressAccessProofCodeUrl, new
                    {
                        accountid = accountid,
                        accountkey = accountkey,
                        deviceInfo = Global.DeviceInfoJson,
                        emailAddress = emailAddress,
                        isCompleteRegistration = isCompleteRegistration
                    });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // A remote success whose envelope reports Success false still yields null,
                        // the same as a transport failure.
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Forwards both the edited user's and the current user's email, role and support ID, plus
        /// the unlinking and joining flags, in a single request. The result is the server's
        /// availability Data, or null on any failure.
        /// </summary>
        public async Task<CheckEmailAvailibilityResponse> CheckEmailAvailibility(long accountID, string accountKey,
            string editedUserEmailAddress, SELLATIXRole editedUserRole, long editedUserSupportId,
            string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId, bool isUnlinking,
            bool isEmployeeJoining)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<CheckEmailAvailibilityResponse>>(
                    CheckEmailAvailibilityUrl, new
                    {
                        accountID = accountID,
                        accountKey = accountKey,
                        editedUserRole = editedUserRole,
                        editedUserEmailAddress = editedUserEmailAddress,
                        editedUserSupportId = editedUserSupportId,
                        currentUserEmailAddress = currentUserEmailAddress,
                        currentUserRole = currentUserRole,
                        currentUserSupportId = currentUserSupportId,
                        deviceInfo = Global.DeviceInfoJson,
                        isUnlinking = isUnlinking,
                        isEmployeeJoining = isEmployeeJoining
                    });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other calls, there is no IsRemoteSuccess or Success check. The EmailExists
        /// flag is read straight from the payload. If anything along that path is null, the
        /// resulting exception is caught and the method returns false.
        /// </summary>
        public async Task<bool> CheckAccountExists(string email, long accountid)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<EmailExist>>(CheckAccountExistsUrl,
                    new
                    {
                        email = email,
                        accountid = accountid,
                        deviceInfo = Global.DeviceInfoJson
                    });

                return response.Value.Data.EmailExists;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Posts a full sign-up to the path loaded from the "AccountSigninPath" key and returns
        /// true only when the call succeeds and the server's Data is true.
        /// </summary>
        public async Task<bool> NewRegisterAsync(string email, string password, string contactName, string phoneNumber,
            string signUpPlatform, bool agreedToTOS, string howDidYouHearAboutUs, string ipAddress,
            string companyName, string utcOffset, string employeeCount, string payrollProvider, string hearAboutSELLATIX, 
            string industry, string workType, string signupPurpose)
        {
            try
            {
                // The body sends agreedToTOS as the literal true and passes all other arguments
                // through under matching lowercase names.
                var response = await GetClient().PostAsync<APIResponse<bool>>(
                    SignInUrl,
                    new
                    {
                        email = email,
                        password = password,
                        contactName = contactName,
                        phoneNumber = phoneNumber,
                        signUpPlatform = signUpPlatform,
                        agreedToTOS = true,
                        howDidYouHearAboutUs = howDidYouHearAboutUs,
                        ipAddress = ipAddress,
                        companyName = companyName,
                        utcOffset = utcOffset,
                        deviceInfo = Global.DeviceInfoJson,
                        employeeCount = employeeCount,
                        payrollProvider = payrollProvider,
                        hearAboutSELLATIX = hearAboutSELLATIX,
                        industry = industry,
                        workType = workType,
                        signupPurpose = signupPurpose
                    });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }

                    return GetValueFromResponseSuccess(response.Content);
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
        /// Returns true only when the call succeeded remotely, the envelope reports Success, and
        /// Data is true. A missing envelope falls back to the inherited content check.
        /// </summary>
        public async Task<bool> ResendRegistrationEmail(string emailAddress)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(
                    ResendRegistrationEmailUrl,
                    new
                    {
                        emailAddress = emailAddress,
                        deviceInfo = Global.DeviceInfoJson
                    });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }

                    return GetValueFromResponseSuccess(response.Content);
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
        /// Starts the registration flow and returns the server's RegistrationResponse, or null when
        /// the call fails, the envelope reports Success false, or an exception is caught.
        /// agreedToTOS is always sent as true.
        /// </summary>
        public async Task<RegistrationResponse> BeginRegistrationAsync(string email, string password,
            string contactName, string phoneNumber, string signUpPlatform, string howDidYouHearAboutUs,
            string ipAddress, string companyName, string utcOffset)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<RegistrationResponse>>(BeginRegistrationUrl,
                    new
                    {
                        email = email,
                        password = password,
                        contactName = contactName,
                        phoneNumber = phoneNumber,
                        signUpPlatform = signUpPlatform,
                        agreedToTOS = true,
                        howDidYouHearAboutUs = howDidYouHearAboutUs,
                        ipAddress = ipAddress,
                        companyName = companyName,
                        utcOffset = utcOffset,
                        deviceInfo = Global.DeviceInfoJson
                    });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Exchanges a sign-up token for a CompleteRegistrationResponse. It returns null on remote
        /// failure, when Success is false, or on an exception.
        /// </summary>
        public async Task<CompleteRegistrationResponse> CompleteRegistration(string signupToken)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<CompleteRegistrationResponse>>(
                    CompleteRegistrationUrl,
                    new
                    {
                        signupToken = signupToken,
                        emailAddress = "",
                        deviceInfo = Global.DeviceInfoJson
                    });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Requests a sign-on shortcut for the given user's credentials and role IDs. The request
        /// always asks for a new QR code to be created.
        /// </summary>
        public async Task<GetSignOnShortcutResponse> GetSignOnShortCut(long accountId, string accountKey,
            string password, string emailAddress, long managerId, long employeeId, string userRole)
        {
            try
            {
                // This body is identical to the one sent by GetQRCodeGUID. Only the endpoint and
                // the expected response type differ.
                var body = new
                {
                    accountId = accountId,
                    accountKey = accountKey,
                    password = password,
                    emailAddress = emailAddress,
                    managerId = managerId,
                    employeeId = employeeId,
                    userRole = userRole,
                    deviceInfo = Global.DeviceInfoJson,
                    shouldCreateNewQRCode = true
                };
                var response =
                    await GetClient()
                        .PostAsync<APIResponse<GetSignOnShortcutResponse>>(GetSignOnShortCutPathUrl, body);
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Requests a QR-code GUID with the same credentials and role IDs as GetSignOnShortCut, and
        /// likewise always asks for a new code. The result is null on any failure.
        /// </summary>
        public async Task<GetQRCodeGUIDResponse> GetQRCodeGUID(long accountId, string accountKey,
            string password, string emailAddress, long managerId, long employeeId, string userRole)
        {
            try
            {
                var body = new
                {
                    accountId = accountId,
                    accountKey = accountKey,
                    password = password,
                    emailAddress = emailAddress,
                    managerId = managerId,
                    employeeId = employeeId,
                    userRole = userRole,
                    deviceInfo = Global.DeviceInfoJson,
                    shouldCreateNewQRCode = true
                };
                var response =
                    await GetClient()
                        .PostAsync<APIResponse<GetQRCodeGUIDResponse>>(GetQRCodeGUIDPathUrl, body);
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up invite details for a scanned QR-code GUID. This request sends only the GUID,
        /// without the deviceInfo field that most other calls include.
        /// </summary>
        public async Task<AccountInviteInfo> GetAccountInfoFromQRCode(string qRCodeGuid)
        {
            try
            {
                var response =
                    await GetClient().PostAsync<APIResponse<AccountInviteInfo>>(GetAccountInfoFromQRCodePathUrl,
                        new
                        {
                            qRCodeGuid = qRCodeGuid
                        });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes the invite tied to a QR-code GUID. It returns true only when the call succeeds
        /// remotely, Success is set, and Data is true.
        /// </summary>
        public async Task<bool> DeleteEmployeeInviteQRCode(string qRCodeGuid)
        {
            try
            {
                var response =
                    await GetClient().PostAsync<APIResponse<bool>>(GetDeleteEmployeeInviteQRCodePathUrl,
                        new
                        {
                            qRCodeGuid = qRCodeGuid
                        });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }

                    return GetValueFromResponseSuccess(response.Content);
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
        /// Asks the server for a generated password, sending only the device info. The result is
        /// null when the call fails or Success is false.
        /// </summary>
        public async Task<GetRandomGeneratedPasswordResponse> GetRandomGeneratedPassword()
        {
            try
            {
                var response =
                    await GetClient()
                        .PostAsync<APIResponse<GetRandomGeneratedPasswordResponse>>(
                            GetRandomGeneratedPasswordPathUrl, new
                            {
                                deviceInfo = Global.DeviceInfoJson
                            });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Checks a reset token and returns the server's PasswordResetResponse. ResetPassword needs
        /// that response to identify the account whose password is changed.
        /// </summary>
        public async Task<PasswordResetResponse> VerifyPasswordResetCode(string resetToken)
        {
            try
            {
                var body = new
                {
                    resetToken = resetToken,
                    deviceInfo = Global.DeviceInfoJson
                };
                var response =
                    await GetClient()
                        .PostAsync<APIResponse<PasswordResetResponse>>(PasswordResetCodesUrl, body);
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }

                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Sends the account, additional-admin and manager IDs and the email address taken from the
        /// verified reset response, together with the new password. A null passwordResetResponse
        /// throws while the body is built, and the catch turns that into false.
        /// </summary>
        public async Task<bool> ResetPassword(PasswordResetResponse passwordResetResponse,
            string newPassword)
        {
            try
            {
                // Success follows the same rule as the other bool calls: remote success, Success
                // set and Data true, or the inherited content check when no envelope was
                // deserialized.
                var response =
                    await GetClient()
                        .PostAsync<APIResponse<bool>>(ResetPasswordUrl,
                            new
                            {
                                accountID = passwordResetResponse.AccountID,
                                additionalAdministratorID = passwordResetResponse.AdditionalAdministratorID,
                                managerID = passwordResetResponse.ManagerID,
                                emailAddress = passwordResetResponse.EmailAddress,
                                newPassword = newPassword,
                                deviceInfo = Global.DeviceInfoJson
                            });
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }

                    return GetValueFromResponseSuccess(response.Content);
                }

                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }
    }
}
