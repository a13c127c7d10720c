/*
 * Backs the account settings screen. The constructor attaches validation rules to the email and
 * password fields, builds the day-of-month and day-of-week pick lists, and starts loading the
 * account's settings from IAccountSetting into bindable properties. Dropdown modals and help
 * alerts let the user change the time zone, pay period, punch rounding and credentials.
 * SaveCommand then runs SaveSettingCommand (validation), SaveSettings (email availability check
 * through IAuthentication, plus a confirmation when other roles are affected) and
 * SaveSettingsAsync (the write and an optional app-settings refresh). Every server call reads
 * SettingHelper.AccountAuthData[0] and SessionData. App.VerifiedEmailEditPermission, which maps an
 * email to an expiry time, decides whether personal fields can be edited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;
using RulesEngine.Base;
using RulesEngine.Rules;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using Enums = ZenlaNor.Enums;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Account Setting view model
    /// </summary>
    public class AccountSettingsViewModel : BaseViewModel
    {
        private readonly IAccountSetting _accSettingService;
        private readonly IAuthentication _authenticationService;
        private readonly ISignOnShortcutService _signOnShortcutService;
        private Command _backCommand;
        private Command _timeZoneCommand;
        private Command _firstDayFirstPeriodCommand;
        private AccountSetting _accSettings;
        private Command _payPeriodTypeCommand;
        private Command _payPeriodSecondStartDayCommand;
        private Command _payPeriodFirstStartDayCommand;
        private Command _punchRoundingCommand;
        private Command _startDayOfWeekCommand;
        private Command _punchRoundingQuestionCommand;
        private Command _payPeriodStartDateQuestionCommand;
        private Command _startDayOfWeekQuestionCommand;
        private Command _firstDaySecondPeriodQuestionCommand;
        private string _accountKey;
        private ValidatableObject<string> _email;
        private ValidatableObject<string> _password;
        private string _localUTCOffset;
        private string _payPeriodType;
        private string _payPeriodFirstStartDay;
        private string _payPeriodSecondStartDay;
        private string _payPeriodStartDate;
        private string _payPeriodFirstStartDayOfWorkWeek;
        private string _punchRounding;
        private string _companyName;
        private Command _saveCommand;
        private bool _isMonthly;
        private bool _isSemiMonthly;
        private bool _isStartDayOfWeekVisible;
        private bool _isPayPeriodStartDateVisible;
        private List<ListItem> _utcOffsets;
        private List<ListItem> _payPeriodTypes;
        private List<ListItem> _payPeriodFirstStartDays;
        private List<ListItem> _punchRoundings;
        private string _localUTCOffsetId;
        private string _localUTCOffsetValue;
        private string _payPeriodTypeId;
        private string _punchRoundingId;
        private string _startDay;
        private List<ListItem> _firstStartDay;
        private List<ListItem> _startDayOfWeek;
        /// <summary>
        /// Filled by Validate with at most one message per failing entry. SaveSettingCommand joins
        /// these messages with newlines into its "missed one or more required fields" alert.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Holds the email and password objects, added by AddValidations. Validate walks this list,
        /// so a new validated field only takes part in saving if it is added here.
        /// </summary>
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();

        private bool _isSaveEnabled;
        private string _payPeriodFirstStartDayId;
        private Command _dayOfMonthQuestionCommand;
        private bool _isAccountEdit;
        private Command _changePasswordCommand;
        private Command _cancelPasswordChangeCommand;
        private Command _verifyEmailAccessCommand;
        private Command _unlinkCommand;
        private Command _learnMoreCommand;
        private Command _launchInBrowserCommand;
        private bool _isLaunchInBrowserLinksVisible;
        private bool _isUnlinking;
        private bool _isVerifyAccessUnlockButtonVisible;
        private bool _isUserRoleAttenionVisible;
        private string _roleIsLockedText;
        private string _userRolesBeingEditedText;
        private string _oldPassword;
        private bool _isPasswordEnabled;
        private bool _isShowHide;
        private bool _isChangePasswordVisible;
        private bool _isCancelPasswordChangeVisible;
        private bool _isPasswordOptionsVisible;
        /// <summary>
        /// Matches the text Unlink restores when an unmerge is cancelled. Unlink switches it to
        /// "Cancel Unmerge" while IsUnlinking is true.
        /// </summary>
        private string _unlinkText = "Unmerge";
        /// <summary>
        /// Starts true so fields are editable before loading finishes. GetAccountSettingsAsync then
        /// recomputes it from the server flag and any unexpired email verification.
        /// </summary>
        private bool _isPersonalFieldsEnabled = true;
        private string _verifyAccessDescription = "Verify access to email to modify personal info.";
        /// <summary>
        /// Cleared and refilled in place by the load and by SaveSettings, rather than replaced, so
        /// views bound to this same ObservableCollection see each added role.
        /// </summary>
        private ObservableCollection<OtherRoleItem> _otherRoles = new ObservableCollection<OtherRoleItem>();
        private bool _isEditingSelf;
        /// <summary>
        /// Starts masked. Both ChangePasswordClicked and CancelPasswordChangeClicked set it back to
        /// true whenever the password mode changes.
        /// </summary>
        private bool _isPassword = true;

        /// <summary>
        /// Gets or sets the back command.
        /// </summary>
        /// <value>The back command.</value>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        /// <summary>
        /// Gets or sets the FirstDayFirstPeriod command.
        /// </summary>
        /// <value>The FirstDayFirstPeriod command.</value>
        public Command FirstDayFirstPeriodCommand => _firstDayFirstPeriodCommand ?? (_firstDayFirstPeriodCommand = new Command(async () => await FirstDayFirstPeriodCommandAssetCommand()));
        /// <summary>
        /// Gets or sets the DayOfMonthQuestion command.
        /// </summary>
        /// <value>The DayOfMonthQuestion command.</value>
        public Command DayOfMonthQuestionCommand => _dayOfMonthQuestionCommand ?? (_dayOfMonthQuestionCommand = new Command(async () => await DayOfMonthQuestionCommandAssetCommand()));
        /// <summary>
        /// Gets or sets the PunchRoundingQuestion command.
        /// </summary>
        /// <value>The PunchRoundingQuestion command.</value>
        public Command PunchRoundingQuestionCommand => _punchRoundingQuestionCommand ?? (_punchRoundingQuestionCommand = new Command(async () => await PunchRoundingQuestionCommandAssetCommand()));
        /// <summary>
        /// Gets or sets the PayPeriodStartDateQuestion command.
        /// </summary>
        /// <value>The PayPeriodStartDateQuestion command.</value>
        public Command PayPeriodStartDateQuestionCommand => _payPeriodStartDateQuestionCommand ?? (_payPeriodStartDateQuestionCommand = new Command(async () => await PayPeriodStartDateQuestionCommandAssetCommand()));
        /// <summary>
        /// Gets or sets the StartDayOfWeekQuestion command.
        /// </summary>
        /// <value>The StartDayOfWeekQuestion command.</value>
        public Command StartDayOfWeekQuestionCommand => _startDayOfWeekQuestionCommand ?? (_startDayOfWeekQuestionCommand = new Command(async () => await StartDayOfWeekQuestionCommandAssetCommand()));
        /// <summary>
        /// Gets or sets the FirstDaySecondPeriodQuestion command.
        /// </summary>
        /// <value>The FirstDaySecondPeriodQuestion command.</value>
        public Command FirstDaySecondPeriodQuestionCommand => _firstDaySecondPeriodQuestionCommand ?? (_firstDaySecondPeriodQuestionCommand = new Command(async () => await FirstDaySecondPeriodQuestionCommandAssetCommand()));
        /// <summary>
        /// Gets or sets the timezone command.
        /// </summary>
        /// <value>The timezone command.</value>
        public Command TimeZoneCommand => _timeZoneCommand ?? (_timeZoneCommand = new Command(TimeZoneCommandAssetCommandAsync));
        /// <summary>
        /// Gets or sets the PayPeriodType command.
        /// </summary>
        /// <value>The PayPeriodType command.</value>
        public Command PayPeriodTypeCommand => _payPeriodTypeCommand ?? (_payPeriodTypeCommand = new Command(async () => await PayPeriodTypeCommandAssetCommandAsync()));
        /// <summary>
        /// Gets or sets the PayPeriodFirstStartDay command.
        /// </summary>
        /// <value>The PayPeriodFirstStartDay command.</value>
        public Command PayPeriodFirstStartDayCommand => _payPeriodFirstStartDayCommand ?? (_payPeriodFirstStartDayCommand = new Command(async () => await PayPeriodFirstStartDayCommandAsync()));
        /// <summary>
        /// Gets or sets the StartDayOfWeek command.
        /// </summary>
        /// <value>The StartDayOfWeek command.</value>
        public Command StartDayOfWeekCommand => _startDayOfWeekCommand ?? (_startDayOfWeekCommand = new Command(async () => await StartDayOfWeekCommandAsync()));
        /// <summary>
        /// Gets or sets the PayPeriodSecondStartDay command.
        /// </summary>
        /// <value>The PayPeriodSecondStartDay command.</value>
        public Command PayPeriodSecondStartDayCommand => _payPeriodSecondStartDayCommand ?? (_payPeriodSecondStartDayCommand = new Command(async () => await PayPeriodSecondStartDayCommandAsync()));
        /// <summary>
        /// Gets or sets the PunchRounding command.
        /// </summary>
        /// <value>The PunchRounding command.</value>
        public Command PunchRoundingCommand => _punchRoundingCommand ?? (_punchRoundingCommand = new Command(async () => await PunchRoundingCommandAsync()));
        /// <summary>
        /// Gets the ChangePasswordCommand.
        /// </summary>
        /// <value>The ChangePasswordCommand.</value>
        public Command ChangePasswordCommand => _changePasswordCommand ?? (_changePasswordCommand = new Command(() => ChangePasswordClicked()));
        /// <summary>
        /// Gets the CancelPasswordChangeCommand.
        /// </summary>
        /// <value>The CancelPasswordChangeCommand.</value>
        public Command CancelPasswordChangeCommand => _cancelPasswordChangeCommand ?? (_cancelPasswordChangeCommand = new Command(() => CancelPasswordChangeClicked()));
        /// <summary>
        /// Gets the VerifyEmailAccessCommand.
        /// </summary>
        /// <value>The VerifyEmailAccessCommand.</value>
        public Command VerifyEmailAccessCommand => _verifyEmailAccessCommand ?? (_verifyEmailAccessCommand = new Command(async () =>
        { 
            // The account id and key come from the first auth entry, as in every server call here.
            // Convert.ToInt64 turns the stored id into the long the popup constructor takes.
            long id = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string key = SettingHelper.AccountAuthData[0].fldAccountKey;
            // The popup is pushed without animation. Its callback re-runs
            // CheckEmailAccessValidation, which unlocks the personal fields only if a future
            // expiry has been recorded in App.VerifiedEmailEditPermission for the current email.
            await PopupNavigation.Instance.PushAsync(new VerifyEmailAccessPopup(id, key, Email.Value, () => {
                CheckEmailAccessValidation();
            }), false);
        }));


        /// <summary>
        /// Gets the UnlinkCommand.
        /// </summary>
        /// <value>The UnlinkCommand.</value>
        public Command UnlinkCommand => _unlinkCommand ?? (_unlinkCommand = new Command(() => Unlink()));

        /// <summary>
        /// Opens a fixed help page through the Xamarin.Essentials launcher. Any exception is
        /// swallowed, so a failed launch leaves the screen unchanged with no message.
        /// </summary>
        public Command LearnMoreCommand => _learnMoreCommand ?? (_learnMoreCommand = new Command(async () =>
        {
            try {
                await Launcher.OpenAsync(new Uri("https://www.timekeeper.example/Help/userconsolidationunlink.aspx"));
            } 
            catch (Exception) { }
        }));

        /// <summary>
        /// A typed Command whose parameter is the LaunchEventKey bound in the view. LaunchInBrowser
        /// checks connectivity before handing the key to the sign-on shortcut service.
        /// </summary>
        public Command LaunchInBrowserCommand => _launchInBrowserCommand ?? (_launchInBrowserCommand = new Command<LaunchEventKey>(async (LaunchEventKey launchEventKey) =>
        {
            await LaunchInBrowser(launchEventKey);
        }));


        /// <summary>
        /// Stores & exposes the current launch in browser visiblity state.
        /// </summary>
        public bool IsLaunchInBrowserLinksVisible
        {
            get { return _isLaunchInBrowserLinksVisible; }
            set
            {
                _isLaunchInBrowserLinksVisible = value;
                // The notification uses a literal property name, so renaming this property also
                // needs this string updated, or bindings stop refreshing.
                this.OnPropertyChanged("IsLaunchInBrowserLinksVisible");
            }
        }

        /// <summary>
        /// Stores & exposes the current unlink button text.
        /// </summary>
        public string UnlinkText
        {
            get { return this._unlinkText; }
            set
            {
                this._unlinkText = value;
                this.OnPropertyChanged("UnlinkText");
            }
        }


        /// <summary>
        /// Stores & exposes the current IsUnlinking state.
        /// </summary>
        public bool IsUnlinking
        {
            get { return this._isUnlinking; }
            set
            {
                this._isUnlinking = value;
                this.OnPropertyChanged("IsUnlinking");
            }
        }

        /// <summary>
        /// Stores & exposes the current allow personal field edit state.
        /// </summary>
        public bool IsPersonalFieldsEnabled
        {
            get { return _isPersonalFieldsEnabled; }
            set
            {
                _isPersonalFieldsEnabled = value;
                this.OnPropertyChanged("IsPersonalFieldsEnabled");
                // Also raises IsPasswordOptionsVisible, because that getter ANDs its own flag with
                // this one. Without this second notification, the password options would stay
                // visible after the personal fields lock.
                this.OnPropertyChanged("IsPasswordOptionsVisible");
            }
        }

        /// <summary>
        /// Loading sets this to the opposite of IsPersonalFieldsEnabled. A successful verification
        /// clears it, SaveSettings hides it on any failed availability check, and the
        /// EmailAlreadyInUseNeedAccess branch shows it again.
        /// </summary>
        public bool IsVerifyAccessUnlockButtonVisible
        {
            get { return _isVerifyAccessUnlockButtonVisible; }
            set
            {
                _isVerifyAccessUnlockButtonVisible = value;
                this.OnPropertyChanged("IsVerifyAccessUnlockButtonVisible");
            }
        }

        /// <summary>
        /// Set true whenever loaded or returned other roles are non-empty, which shows the notice
        /// about merged or locked roles.
        /// </summary>
        public bool IsUserRoleAttenionVisible
        {
            get { return _isUserRoleAttenionVisible; }
            set
            {
                _isUserRoleAttenionVisible = value;
                this.OnPropertyChanged("IsUserRoleAttenionVisible");
            }
        }

        /// <summary>
        /// Built with the current Email.Value at the moment roles are loaded. It does not update if
        /// the email changes later.
        /// </summary>
        public string RoleIsLockedText
        {
            get { return _roleIsLockedText; }
            set
            {
                _roleIsLockedText = value;
                this.OnPropertyChanged("RoleIsLockedText");
            }
        }

        /// <summary>
        /// Shows how many merged roles a save will touch. Unlink replaces it with unmerge
        /// instructions and later restores it from UserRolesBeingEditedTextBeforeUnlink.
        /// </summary>
        public string UserRolesBeingEditedText
        {
            get { return _userRolesBeingEditedText; }
            set
            {
                _userRolesBeingEditedText = value;
                this.OnPropertyChanged("UserRolesBeingEditedText");
            }
        }

        /// <summary>
        /// keep text for restoring after selecting "unlink", then "cancel unlink"
        /// </summary>
        public string UserRolesBeingEditedTextBeforeUnlink { get; set; }

        /// <summary>
        /// Each load resets this to the default prompt. SaveSettings swaps it for an "already in
        /// use" message when the server needs access verification for the email.
        /// </summary>
        public string VerifyAccessDescription
        {
            get { return _verifyAccessDescription; }
            set
            {
                _verifyAccessDescription = value;
                this.OnPropertyChanged("VerifyAccessDescription");
            }
        }

        /// <summary>
        /// Gets or sets the first start day.
        /// </summary>
        /// <value>The first start day.</value>
        public List<ListItem> FirstStartDay
        {
            // Built once in the constructor from CommonData.FirstStartDay. Its items carry only a
            // DisplayValue, and both the first and second start-day dropdowns use this list.
            get => _firstStartDay;
            set
            {
                _firstStartDay = value;
                OnPropertyChanged(nameof(FirstStartDay));
            }
        }

        /// <summary>
        /// Gets or sets the start day of week.
        /// </summary>
        /// <value>The start day of week.</value>
        public List<ListItem> StartDayOfWeek
        {
            // Built in the constructor from CommonData.StartDayOfWeek with display text only.
            // StartDayOfWeekCommandAsync opens its dropdown from this list.
            get => _startDayOfWeek;
            set
            {
                _startDayOfWeek = value;
                OnPropertyChanged(nameof(StartDayOfWeek));
            }
        }

        /// <summary>
        /// Gets the time zone list.
        /// </summary>
        /// <value>The time zones.</value>
        public List<ListItem> UTCOffsets
        {
            get => _utcOffsets;
            set
            {
                // Compares list references only. Assigning the same list again raises no
                // notification, and changes made inside the list are never announced.
                if (_utcOffsets != value)
                {
                    _utcOffsets = value;
                    OnPropertyChanged("UTCOffsets");
                }
            }
        }

        /// <summary>
        /// Gets the pay period type list.
        /// </summary>
        /// <value>The pay period types.</value>
        public List<ListItem> PayPeriodTypes
        {
            get => _payPeriodTypes;
            set
            {
                if (_payPeriodTypes != value)
                {
                    _payPeriodTypes = value;
                    OnPropertyChanged("PayPeriodTypes");
                }
            }
        }

        /// <summary>
        /// Gets or sets the AccountSettings
        /// </summary>
        /// <value>The AccountSettings.</value>
        public AccountSetting AccountSettings
        {
            get => _accSettings;
            set
            {
                _accSettings = value;
                OnPropertyChanged("AccountSettings");
            }
        }

        /// <summary>
        /// Gets or sets the account key.
        /// </summary>
        /// <value>The account key.</value>
        public string AccountKey
        {
            // Loaded from the server, passed to SaveSettingAsync, then replaced with the key
            // returned by a successful save.
            get => _accountKey;
            set
            {
                _accountKey = value;
                OnPropertyChanged("AccountKey");
            }
        }

        /// <summary>
        /// Gets or sets other roles associated with this email
        /// </summary>
        public ObservableCollection<OtherRoleItem> OtherRoles
        {
            get => _otherRoles;
            set
            {
                _otherRoles = value;
                OnPropertyChanged(nameof(OtherRoles));
            }
        }

        /// <summary>
        /// The email as loaded. Cancelling an unmerge restores it, and SaveSettingsAsync sends it
        /// with the new email on every save.
        /// </summary>
        public string OldEmailAddress { get; set; } = "";

        /// <summary>
        /// Gets or sets the Email.
        /// </summary>
        /// <value>The Email.</value>
        public ValidatableObject<string> Email
        {
            // A ValidatableObject carrying the required and email-format rules. Besides Validate,
            // Unlink, CheckEmailAccessValidation and SaveSettings set its IsValid directly to show
            // or clear the error state.
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Gets or sets the Password.
        /// </summary>
        /// <value>The Password.</value>
        public ValidatableObject<string> Password
        {
            // Carries the required and four-character minimum rules. Its Value is blanked when a
            // password change or an unmerge starts.
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Gets or sets the old password.
        /// </summary>
        /// <value>The old password.</value>
        public string OldPassword
        {
            // The password as loaded. CancelPasswordChangeClicked writes it back into
            // Password.Value to undo an edit in progress.
            get => _oldPassword;
            set
            {
                _oldPassword = value;
                OnPropertyChanged("OldPassword");
            }
        }

        /// <summary>
        /// Gets or sets the LocalUTCOffset.
        /// </summary>
        /// <value>The LocalUTCOffset.</value>
        public string LocalUTCOffset
        {
            // The time zone text shown to the user. LocalUTCOffsetId holds the value that
            // SaveSettingsAsync actually sends.
            get => _localUTCOffset;
            set
            {
                _localUTCOffset = value;
                OnPropertyChanged("LocalUTCOffset");
            }
        }

        /// <summary>
        /// Gets or sets the LocalUTCOffsetId.
        /// </summary>
        /// <value>The LocalUTCOffsetId.</value>
        public string LocalUTCOffsetId
        {
            // The server value for the time zone. It is set on load and by the time zone dropdown,
            // and is sent on save.
            get => _localUTCOffsetId;
            set
            {
                _localUTCOffsetId = value;
                OnPropertyChanged("LocalUTCOffsetId");
            }
        }
        /// <summary>
        /// Gets or sets the LocalUTCOffsetValue.
        /// </summary>
        /// <value>The LocalUTCOffsetValue.</value>
        public string LocalUTCOffsetValue
        {
            get => _localUTCOffsetValue;
            set
            {
                _localUTCOffsetValue = value;
                OnPropertyChanged("LocalUTCOffsetValue");
            }
        }

        /// <summary>
        /// Gets or sets the pay period first start day.
        /// </summary>
        /// <value>The pay period first start day.</value>
        public string PayPeriodFirstStartDay
        {
            // Display text of the first pay-period start day, with any " of the Month" suffix
            // removed by the dropdown. This text is what gets saved.
            get => _payPeriodFirstStartDay;
            set
            {
                _payPeriodFirstStartDay = value;
                OnPropertyChanged("PayPeriodFirstStartDay");
            }
        }
        /// <summary>
        /// Gets or sets the pay period first start day id .
        /// </summary>
        /// <value>The first start day.</value>
        public string PayPeriodFirstStartDayId
        {
            // Set from the chosen item's ID in the first start-day dropdown. Items built from
            // CommonData carry no ID of their own.
            get => _payPeriodFirstStartDayId;
            set
            {
                _payPeriodFirstStartDayId = value;
                OnPropertyChanged("PayPeriodFirstStartDayId");
            }
        }

        /// <summary>
        /// Gets or sets the PayPeriodSecondStartDay.
        /// </summary>
        /// <value>The PayPeriodSecondStartDay.</value>
        public string PayPeriodSecondStartDay
        {
            get => _payPeriodSecondStartDay;
            set
            {
                _payPeriodSecondStartDay = value;
                OnPropertyChanged("PayPeriodSecondStartDay");
            }
        }
        /// <summary>
        /// Gets or sets the PayPeriodStartDate.
        /// </summary>
        /// <value>The PayPeriodStartDate.</value>
        public string PayPeriodStartDate
        {
            // Loaded from the server and sent back on save without any editor in this class
            // changing it.
            get => _payPeriodStartDate;
            set
            {
                _payPeriodStartDate = value;
                OnPropertyChanged("PayPeriodStartDate");
            }
        }
        /// <summary>
        /// Gets or sets the PayPeriodFirstStartDayOfWorkWeek.
        /// </summary>
        /// <value>The PayPeriodFirstStartDayOfWorkWeek.</value>
        public string PayPeriodFirstStartDayOfWorkWeek
        {
            // Both loaders write the backing field directly, so no PropertyChanged is raised for
            // it when settings arrive.
            get => _payPeriodFirstStartDayOfWorkWeek;
            set
            {
                _payPeriodFirstStartDayOfWorkWeek = value;
                OnPropertyChanged("PayPeriodFirstStartDayOfWorkWeek");
            }
        }
        /// <summary>
        /// Gets or sets the PunchRounding.
        /// </summary>
        /// <value>The PunchRounding.</value>
        public string PunchRounding
        {
            // The punch rounding display text. PunchRoundingId is the value sent on save, and the
            // dropdown sets both together.
            get => _punchRounding;
            set
            {
                _punchRounding = value;
                OnPropertyChanged("PunchRounding");
            }
        }

        /// <summary>
        /// Gets or sets the IsPasswordEnabled.
        /// </summary>
        /// <value>The IsPasswordEnabled.</value>
        public bool IsPasswordEnabled
        {
            // False while a stored password is shown locked. ChangePasswordClicked enables it, and
            // cancelling disables it again.
            get => _isPasswordEnabled;
            set
            {
                _isPasswordEnabled = value;
                OnPropertyChanged("IsPasswordEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the ShowHide.
        /// </summary>
        /// <value>The ShowHide.</value>
        public bool IsShowHide
        {
            // Shows the show/hide toggle only while the password is being typed, or when no
            // password exists yet.
            get => _isShowHide;
            set
            {
                _isShowHide = value;
                OnPropertyChanged("IsShowHide");
            }
        }

        /// <summary>
        /// Gets or sets the IsChangePasswordVisible.
        /// </summary>
        /// <value>The IsChangePasswordVisible.</value>
        public bool IsChangePasswordVisible
        {
            get => _isChangePasswordVisible;
            set
            {
                _isChangePasswordVisible = value;
                OnPropertyChanged("IsChangePasswordVisible");
            }
        }

        /// <summary>
        /// Gets or sets the IsCancelPasswordChangeVisible.
        /// </summary>
        /// <value>The IsCancelPasswordChangeVisible.</value>
        public bool IsCancelPasswordChangeVisible
        {
            get => _isCancelPasswordChangeVisible;
            set
            {
                _isCancelPasswordChangeVisible = value;
                OnPropertyChanged("IsCancelPasswordChangeVisible");
            }
        }

        /// <summary>
        /// Gets or sets the IsPasswordOptionsVisible.
        /// </summary>
        /// <value>The IsPasswordOptionsVisible.</value>
        public bool IsPasswordOptionsVisible
        {
            // Visible only when the flag is set and personal fields are editable. For example,
            // true AND false gives false, which hides the options for a locked user.
            get => _isPasswordOptionsVisible && IsPersonalFieldsEnabled;
            set
            {
                _isPasswordOptionsVisible = value;
                OnPropertyChanged("IsPasswordOptionsVisible");
            }
        }

        /// <summary>
        /// Gets or sets the IsPassword.
        /// </summary>
        /// <value>The IsPassword.</value>
        public bool IsPassword
        {
            // True masks the password entry. Both password-mode switches reset it to true.
            get => _isPassword;
            set
            {
                _isPassword = value;
                OnPropertyChanged("IsPassword");
            }
        }

        /// <summary>
        /// Gets or sets the PunchRoundingId.
        /// </summary>
        /// <value>The PunchRoundingId.</value>
        public string PunchRoundingId
        {
            get => _punchRoundingId;
            set
            {
                _punchRoundingId = value;
                OnPropertyChanged("PunchRoundingId");
            }
        }
        /// <summary>
        /// Gets or sets the punchrounding.
        /// </summary>
        /// <value>The PunchRounding.</value>
        public List<ListItem> PunchRoundings
        {
            get => _punchRoundings;
            set
            {
                if (_punchRoundings != value)
                {
                    _punchRoundings = value;
                    OnPropertyChanged("PunchRoundings");
                }
            }
        }
        /// <summary>
        /// Gets or sets the pay period first start days.
        /// </summary>
        /// <value>The pay period first start days.</value>
        public List<ListItem> PayPeriodFirstStartDays
        {
            get => _payPeriodFirstStartDays;
            set
            {
                if (_payPeriodFirstStartDays != value)
                {
                    _payPeriodFirstStartDays = value;
                    OnPropertyChanged("PayPeriodFirstStartDays");
                }
            }
        }


        /// <summary>
        /// Gets or sets the PayPeriodType.
        /// </summary>
        /// <value>The PayPeriodType.</value>
        public string PayPeriodType
        {
            // The type name drives which pay-period fields are visible. SaveSettingsAsync sends
            // this display text, not PayPeriodTypeId.
            get => _payPeriodType;
            set
            {
                _payPeriodType = value;
                OnPropertyChanged("PayPeriodType");
            }
        }
        /// <summary>
        /// Gets or sets the PayPeriodTypeId.
        /// </summary>
        /// <value>The PayPeriodTypeId.</value>
        public string PayPeriodTypeId
        {
            get => _payPeriodTypeId;
            set
            {
                _payPeriodTypeId = value;
                OnPropertyChanged("PayPeriodTypeId");
            }
        }

        /// <summary>
        /// Gets or sets the StartDay.
        /// </summary>
        /// <value>The StartDay.</value>
        public string StartDay
        {
            // The chosen start day of the work week. SaveSettings overwrites it with "PayPeriod"
            // before saving any type other than Monthly or Semi-Monthly.
            get => _startDay;
            set
            {
                _startDay = value;
                OnPropertyChanged("StartDay");
            }
        }
        /// <summary>
        /// Gets or sets the CompanyName.
        /// </summary>
        /// <value>The CompanyName.</value>
        public string CompanyName
        {
            get => _companyName;
            set
            {
                _companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }
        /// <summary>
        /// Gets or sets the IsMonthly.
        /// </summary>
        /// <value>The IsMonthly.</value>
        public bool IsMonthly
        {
            get => _isMonthly;
            set
            {
                _isMonthly = value;
                OnPropertyChanged("IsMonthly");
            }

        }
        /// <summary>
        /// Gets or sets the IsSemiMonthly.
        /// </summary>
        /// <value>The IsSemiMonthly.</value>
        public bool IsSemiMonthly
        {
            get => _isSemiMonthly;
            set
            {
                _isSemiMonthly = value;
                OnPropertyChanged("IsSemiMonthly");
            }
        }
        /// <summary>
        /// Gets or sets the IsPayPeriodStartDateVisible.
        /// </summary>
        /// <value>The IsPayPeriodStartDateVisible.</value>
        public bool IsPayPeriodStartDateVisible
        {
            get => _isPayPeriodStartDateVisible;
            set
            {
                _isPayPeriodStartDateVisible = value;
                OnPropertyChanged("IsPayPeriodStartDateVisible");
            }
        }
        /// <summary>
        /// Gets or sets the IsStartDayOfWeekVisible.
        /// </summary>
        /// <value>The IsStartDayOfWeekVisible.</value>
        public bool IsStartDayOfWeekVisible
        {
            get => _isStartDayOfWeekVisible;
            set
            {
                _isStartDayOfWeekVisible = value;
                OnPropertyChanged("IsStartDayOfWeekVisible");
            }
        }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>The save command.</value>

        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveSettingCommand()));

        /// <summary>
        /// Gets or sets the IsSaveEnabled.
        /// </summary>
        /// <value>The IsSaveEnabled.</value>
        public bool IsSaveEnabled
        {
            get => _isSaveEnabled;
            set
            {
                _isSaveEnabled = value;
                OnPropertyChanged("IsSaveEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the IsAccountEdit.
        /// </summary>
        /// <value>The IsAccountEdit.</value>
        public bool IsAccountEdit
        {
            // Only the dropdown callbacks in this class set this to true. When it is true,
            // BackCommandAssetCommand asks before discarding changes.
            get => _isAccountEdit;
            set
            {
                _isAccountEdit = value;
                OnPropertyChanged("IsAccountEdit");
            }
        }

        /// <summary>
        /// Gets or sets if user record being edited is current settings user/self.
        /// </summary>
        /// <value>IsEditingSelf.</value>
        public bool IsEditingSelf
        {
            // True when the loaded email equals the session email after trimming and lowercasing.
            // SaveSettingsAsync uses it to decide whether to refresh the app's settings.
            get => _isEditingSelf;
            set
            {
                _isEditingSelf = value;
                OnPropertyChanged(nameof(IsEditingSelf));
            }
        }

        /// <summary>
        /// The email as loaded. SaveSettings asks for confirmation about other roles only when
        /// Email.Value differs from this value.
        /// </summary>
        public string ExistingEmailAddress { get; set; }

        /// <summary>
        /// Raised for EmailAlreadyInUse, EmailRolesWouldIntersect, and NeedAccess without a valid
        /// verification, before the message alert is shown.
        /// </summary>
        public event EventHandler<EventArgs> EmailValidationFailed;
        /// <summary>
        /// Raised after each load or reload of OtherRoles, even when the list is empty, so the view
        /// can re-lay itself out.
        /// </summary>
        public event EventHandler<EventArgs> OtherRolesLoaded;

        /// <summary>
        /// The validation objects must exist before AddValidations attaches rules to them.
        /// IsLoading stays true until GetAccountSettingsAsync clears it.
        /// </summary>
        public AccountSettingsViewModel() : base(null)
        {
            _email = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            AddValidations();
            IsSaveEnabled = true;
            IsLoading = true;
            _accSettingService = DependencyService.Get<IAccountSetting>();
            _authenticationService = DependencyService.Get<IAuthentication>();
            _signOnShortcutService = DependencyService.Get<ISignOnShortcutService>();

            // Reads the first auth entry and assumes one exists. Admin status is a substring match
            // of the role string against the lowercased enum name, for example "admin".
            var userRole = SettingHelper.AccountAuthData[0].UserRole;
            if (userRole.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                IsLaunchInBrowserLinksVisible = true;
            }

            // Wraps each CommonData day string in a ListItem with only DisplayValue set, producing
            // the lists the two start-day dropdowns and the week dropdown offer.
            FirstStartDay = new List<ListItem>();
            foreach (string firstStart in CommonData.FirstStartDay)
            {
                ListItem list = new ListItem();
                list.DisplayValue = firstStart;
                FirstStartDay.Add(list);
            }
            StartDayOfWeek = new List<ListItem>();
            foreach (string start in CommonData.StartDayOfWeek)
            {
                ListItem list = new ListItem();
                list.DisplayValue = start;
                StartDayOfWeek.Add(list);
            }
            // The returned task is not awaited, so the constructor returns at once. Results arrive
            // through property notifications, and GetAccountSettingsAsync handles its own
            // exceptions.
            LoadAccountSettingsAsync();
        }

        /// <summary>
        /// Runs on the main thread because it changes bound properties. Unlink calls it from within
        /// its own main-thread block. It blanks the entry and unlocks it, swapping the Change
        /// button for Cancel.
        /// </summary>
        private void ChangePasswordClicked()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPassword = true;
                Password.Value = "";
                IsShowHide = true;
                IsPasswordEnabled = true;
                IsChangePasswordVisible = false;
                IsCancelPasswordChangeVisible = true;
            });
        }

        /// <summary>
        /// Puts the masked, locked OldPassword back into the entry and restores the Change button.
        /// Unlink also calls it to leave unmerge mode.
        /// </summary>
        private void CancelPasswordChangeClicked()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPassword = true;
                IsShowHide = false;
                IsPasswordEnabled = false;
                Password.Value = OldPassword;
                IsCancelPasswordChangeVisible = false;
                IsChangePasswordVisible = true;
            });
        }

        /// <summary>
        /// Adds the validations.
        /// </summary>
        private void AddValidations()
        {
            // The emptiness rule is added before the format rule for each field. Validate keeps
            // only Errors.FirstOrDefault() per entry, so the message shown for each field is its
            // first reported error.
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email is required." });
            _email.Validations.Add(new EmailRule<string> { ValidationMessage = "Valid email address required." });
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Password is required." });
            // A three-character password such as "abc" passes the required rule but fails this
            // one, with Length = 4.
            _password.Validations.Add(new StringMinimumLengthRule<string> { ValidationMessage = "Password must be at least 4 characters.", Length = 4 });
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_password);
        }

        /// <summary>
        /// Validates the validatableEntries and collects the first error message
        /// of each validation that fails.
        /// </summary>
        /// <returns>A value indicating whether or not all validatableEntries are valid.</returns>
        public bool Validate()
        {
            // Clears the errors from the last attempt so messages do not pile up. Every entry is
            // validated, with no early stop, so each field updates its own error state.
            _errors.Clear();
            foreach (var entry in _validatableEntries)
            {
                if (!entry.Validate())
                {
                    _errors.Add(entry.Errors.FirstOrDefault());
                }
            }
            // The result comes from each entry's IsValid after validation, not from the error
            // list.
            return _validatableEntries.All(entry => entry.IsValid);
        }

        /// <summary>
        /// Saves the setting command.
        /// </summary>
        /// <returns>The setting command.</returns>
        private async Task SaveSettingCommand()
        {
            try
            {
                if (App.IsConnected)
                {
                    // Disables the button for the whole attempt. The finally block re-enables it
                    // on every path, including failed validation and the IsBusy early return.
                    IsSaveEnabled = false;
                    if (!Validate())
                    {
                        await Application.Current.MainPage.DisplayAlert("", $"Looks like you missed one or more required fields.\n\n{string.Join("\n", _errors)}", "Ok");
                        return;
                    }
                    // Guards against a second save starting while one is still running. The check
                    // runs after validation, so a repeat tap still re-validates the fields.
                    if (IsBusy) return;
                    IsLoading = true;
                    IsBusy = true;
                    SaveCommand.ChangeCanExecute();
                    IsLoading = false;
                    
                    // SaveSettings catches its own exceptions, so IsBusy is cleared after it
                    // returns whether the save succeeded, was cancelled or failed.
                    await SaveSettings();
                    IsBusy = false;
                    SaveCommand.ChangeCanExecute();
                }
                else
                {
                    IsLoading = false;
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                // Reports the exception through App Center Crashes. If the crash alert returns
                // true, the settings modal is closed; otherwise a Contact Us page is pushed as a
                // modal.
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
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
                IsSaveEnabled = true;
            }
        }

        /// <summary>
        /// Loads the account settings asynchronous.
        /// </summary>
        /// <returns>The account settings asynchronous.</returns>
        private async Task LoadAccountSettingsAsync()
        {
            await GetAccountSettingsAsync();
        }

        /// <summary>
        /// Backs the command asset command.
        /// </summary>
        /// <returns>The command asset command.</returns>
        public override async Task<bool> BackCommandAssetCommand()
        {
            // With unsaved dropdown changes, the user must confirm. Returning false tells the
            // caller the page stayed open; true means the modal was popped.
            if (IsAccountEdit)
            {
                if (await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel"))
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }
        }

        /// <summary>
        /// The password as loaded. Cancelling an unmerge restores it into Password.Value.
        /// </summary>
        public string OldLinkedPassword { get; set; }

        /// <summary>
        /// Gets the settings asynchronous.
        /// </summary>
        /// <returns>The settings asynchronous.</returns>
        private async Task GetAccountSettingsAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    // All values come from the first auth entry, and Convert.ToInt64 parses the
                    // stored ids. The session email identifies who is logged in.
                    long ID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string key = SettingHelper.AccountAuthData[0].fldAccountKey;
                    string userRole = SettingHelper.AccountAuthData[0].UserRole;
                    long adminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

                    string loginEmail = SettingHelper.SessionData.Email;

                    SELLATIXRole loginRole = SELLATIXRole.Owner;
                    long loginPID = 0;
                    // Picks the caller's identity. An admin role with additional-admin PID 57
                    // gives Administrator with PID 57. An admin role with PID 0 gives Owner with
                    // the account ID. A manager role gives Manager with the manager PID. Anything
                    // else gives Owner with PID 0.
                    if (userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        if (adminPID > 0)
                        {
                            loginPID = adminPID;
                            loginRole = SELLATIXRole.Administrator;
                        }
                        else
                        {
                            loginPID = ID;
                            loginRole = SELLATIXRole.Owner;
                        }
                    }
                    else if (userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        loginPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                        loginRole = SELLATIXRole.Manager;
                    }

                    // A null result only clears the loading state, and the fields keep their
                    // defaults.
                    AccountSetting accountSetting = await _accSettingService.GetSettings(ID, key, loginEmail, loginRole, loginPID);
                    if (accountSetting != null)
                    {
                        // Kept separately from Email and Password so that Unlink can restore them
                        // after an unmerge is cancelled.
                        OldEmailAddress = accountSetting.EmailAddress;
                        OldLinkedPassword = accountSetting.Password;

                        UTCOffsets = accountSetting.UTCOffsets;
                        LocalUTCOffsetId = accountSetting.LocalUTCOffset;
                        PayPeriodTypes = accountSetting.PayPeriodTypeList;
                        PayPeriodTypeId = accountSetting.PayPeriodType;
                        PunchRoundings = accountSetting.PunchRoundingList;
                        PunchRoundingId = accountSetting.PunchRounding;
                        PayPeriodFirstStartDays = accountSetting.PayPeriodFirstStartDayList;
                        AccountKey = accountSetting.AccountKey;
                        // Sets the existing Email object's Value instead of replacing the object,
                        // so the rules attached in AddValidations stay in place.
                        Email.Value = accountSetting.EmailAddress;
                        ExistingEmailAddress = accountSetting.EmailAddress;
                        Password.Value = accountSetting.Password;
                        OldPassword = accountSetting.Password;
                        PayPeriodStartDate = accountSetting.PayPeriodStartDate;
                        PayPeriodType = accountSetting.PayPeriodType;
                        StartDay = accountSetting.PayPeriodStartDayOfWorkWeek;
                        if (!string.IsNullOrWhiteSpace(accountSetting.EmailAddress))
                        {
                            IsEditingSelf = accountSetting.EmailAddress?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower() ? true : false;
                        }

                        // With a stored password, the entry starts locked with a Change Password
                        // button. With none, it starts editable and the password options are
                        // hidden.
                        if (!string.IsNullOrWhiteSpace(accountSetting.Password))
                        {
                            IsShowHide = false;
                            IsPasswordEnabled = false;
                            IsPasswordOptionsVisible = true;
                            IsChangePasswordVisible = true;
                        }
                        else
                        {
                            IsShowHide = true;
                            IsPasswordEnabled = true;
                            IsPasswordOptionsVisible = false;
                            IsChangePasswordVisible = false;
                        }

                        // Matching here ignores case, while SetUIFromPayPeriod compares exactly.
                        // Semi-Monthly and Monthly show the start-day fields, and the weekly types
                        // show the start date. An unknown type leaves all four flags as they were.
                        if (string.Equals(PayPeriodType, "Semi-Monthly", StringComparison.OrdinalIgnoreCase))
                        {
                            IsSemiMonthly = true;
                            IsMonthly = false;
                            IsStartDayOfWeekVisible = true;
                            IsPayPeriodStartDateVisible = false;
                        }
                        else if (string.Equals(PayPeriodType, "Weekly", StringComparison.OrdinalIgnoreCase))
                        {
                            IsSemiMonthly = false;
                            IsMonthly = false;
                            IsStartDayOfWeekVisible = false;
                            IsPayPeriodStartDateVisible = true;
                        }
                        else if (string.Equals(PayPeriodType, "Bi-Weekly", StringComparison.OrdinalIgnoreCase))
                        {
                            IsSemiMonthly = false;
                            IsStartDayOfWeekVisible = false;
                            IsMonthly = false;
                            IsPayPeriodStartDateVisible = true;
                        }
                        else if (string.Equals(PayPeriodType, "Monthly", StringComparison.OrdinalIgnoreCase))
                        {
                            IsSemiMonthly = false;
                            IsStartDayOfWeekVisible = true;
                            IsMonthly = true;
                            IsPayPeriodStartDateVisible = false;
                        }
                        PayPeriodSecondStartDay = accountSetting.PayPeriodSecondStartDay;
                        PayPeriodFirstStartDay = accountSetting.PayPeriodFirstStartDay;
                        PunchRounding = accountSetting.PunchRounding;
                        // Writes the backing field, so no notification is raised for this value.
                        _payPeriodFirstStartDayOfWorkWeek = accountSetting.PayPeriodFirstStartDayOfWorkWeek;
                        CompanyName = accountSetting.CompanyName;
                        // Turns the stored offset into display text through CommonData. When the
                        // offset is null, the displayed time zone is left unchanged.
                        if (accountSetting.LocalUTCOffset != null)
                            LocalUTCOffset = CommonData.GetTimeZoneFromValue(accountSetting.LocalUTCOffset);

                        VerifyAccessDescription = "Verify access to email to modify personal info.";
                        // Editable when the server allows it, or when a verification stored for
                        // this email has not expired. For example, an expiry of 10:15 UTC checked
                        // at 10:00 UTC enables the fields.
                        IsPersonalFieldsEnabled = accountSetting.AllowPersonalEdit ||
                            (!string.IsNullOrWhiteSpace(accountSetting.EmailAddress) && App.VerifiedEmailEditPermission.ContainsKey(accountSetting.EmailAddress) && App.VerifiedEmailEditPermission[accountSetting.EmailAddress] > DateTime.UtcNow);
                        IsVerifyAccessUnlockButtonVisible = !IsPersonalFieldsEnabled;

                        // Replaces any roles from an earlier load, then adds each role the server
                        // returned.
                        OtherRoles.Clear();
                        foreach (var otherRole in accountSetting.OtherRoles)
                        {
                            OtherRoles.Add(otherRole);
                        }
                        if (OtherRoles.Count > 0)
                        {
                            IsUserRoleAttenionVisible = true;
                            // Chooses the plural: one role gives "role", and two or more give
                            // "roles".
                            string roles = OtherRoles.Count > 1 ? "roles" : "role";
                            RoleIsLockedText = $"This user is locked because the email address is being used in another role and or in a separate ZenlaNor account. To unlock, a code must be sent to {Email.Value}. Click “Unlock Now” to send the code.";
                            UserRolesBeingEditedText = $"This user is merged with {OtherRoles.Count} other {roles}. These roles will be updated when saved.";
                            // Saved so that cancelling an unmerge can restore this exact text.
                            UserRolesBeingEditedTextBeforeUnlink = UserRolesBeingEditedText;
                        }

                        OtherRolesLoaded?.Invoke(this, new EventArgs());

                        IsLoading = false;
                    }
                    else
                    {
                        IsLoading = false;
                    }
                }
                else
                {
                    IsLoading = false;
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void Unlink()
        {
            Device.BeginInvokeOnMainThread(() =>
            {

                // Clears any error state left from earlier save attempts before the credentials
                // are swapped.
                this.Email.IsValid = true;
                this.Password.IsValid = true;
                // Toggles unmerge mode. Leaving it restores the loaded email, password and roles
                // text and re-locks the password. Entering it blanks both credentials and opens
                // the password for a fresh entry.
                if (IsUnlinking)
                {
                    this.IsUnlinking = !this.IsUnlinking;
                    this.UnlinkText = "Unmerge";
                    this.UserRolesBeingEditedText = UserRolesBeingEditedTextBeforeUnlink;
                    this.IsPasswordOptionsVisible = true;
                    this.CancelPasswordChangeClicked();
                    this.Email.Value = this.OldEmailAddress;
                    this.Password.Value = this.OldLinkedPassword;
                }
                else
                {
                    this.IsUnlinking = !this.IsUnlinking;
                    this.UnlinkText = "Cancel Unmerge";
                    this.UserRolesBeingEditedText = $"Please enter a new email & password. This will Unmerge the main administrator from these roles:";
                    this.IsPasswordOptionsVisible = false;
                    this.ChangePasswordClicked();
                    this.Email.Value = "";
                    this.Password.Value = "";
                }
            });
        }

        public void CheckEmailAccessValidation()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Looks up the current Email.Value exactly as typed and unlocks only when the
                // stored expiry is still in the future. It never locks fields again.
                if (App.VerifiedEmailEditPermission.ContainsKey(this.Email.Value) && App.VerifiedEmailEditPermission[this.Email.Value] > DateTime.UtcNow)
                {
                    this.IsPersonalFieldsEnabled = true;
                    this.Email.IsValid = true;
                    this.IsVerifyAccessUnlockButtonVisible = false;
                }
            });
        }
        /// <summary>
        /// Checks that the email may be used, warns when other merged roles will change, then calls
        /// SaveSettingsAsync. Rejection codes update the email error state and the unlock prompts
        /// instead of saving.
        /// </summary>
        private async Task SaveSettings()
        {
            try
            {
                long ID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string key = SettingHelper.AccountAuthData[0].fldAccountKey;
                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                long adminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

                string loginEmail = SettingHelper.SessionData.Email;

                // Uses the same role-to-identity mapping as GetAccountSettingsAsync, so the
                // availability check runs as the same login as the load.
                SELLATIXRole loginRole = SELLATIXRole.Owner;
                long loginPID = 0;
                if (userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (adminPID > 0)
                    {
                        loginPID = adminPID;
                        loginRole = SELLATIXRole.Administrator;
                    }
                    else
                    {
                        loginPID = ID;
                        loginRole = SELLATIXRole.Owner;
                    }
                }
                else if (userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    loginPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                    loginRole = SELLATIXRole.Manager;
                }

                long employeeID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                long managerID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                long adminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                string userName = SettingHelper.AccountAuthData[0].UserName;

                // An exact compare: for Weekly or Bi-Weekly, StartDay is replaced with "PayPeriod"
                // before saving. This also changes the bound StartDay.
                if (PayPeriodType != "Monthly" && PayPeriodType != "Semi-Monthly")
                {
                    StartDay = "PayPeriod";
                }

                // Asks whether Email.Value is free for the account owner, identified by the
                // account ID, from the caller's login. IsUnlinking tells the server whether this
                // is an unmerge.
                CheckEmailAvailibilityResponse response = await _authenticationService.CheckEmailAvailibility(
                    ID,
                    key,
                    Email.Value,
                    SELLATIXRole.Owner,
                    Convert.ToInt64(ID),
                    loginEmail,
                    loginRole,
                    loginPID,
                    IsUnlinking,
                    false);

                // Compares codes by their lowercased names, so only EmailAvailable leads straight
                // on to saving.
                if (response.EmailValidationCode.ToString().ToLower() == EmailValidationCode.EmailAvailable.ToString().ToLower())
                {
                    // Confirmation is needed only when the server reports other roles and the
                    // email was changed from the loaded one.
                    if (response.OtherRoles.Count > 0 && ExistingEmailAddress != Email.Value)
                    {
                        string rolesDisplayText = "";
                        string entry = "";

                        // Lists the already-known roles first, then those from the response. Each
                        // line ends with a newline.
                        foreach (var item in OtherRoles)
                        {
                            if (item.IsCrossAccount)
                            {
                                // Cross-account roles name their company, with "another company"
                                // used when the name is blank. For example: "• {UserName} (Manager
                                // at another company)".
                                var displayCompanyName = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;
                                entry = $"• {item.UserName} ({item.RoleText} at {displayCompanyName})";
                            }
                            else
                            {
                                entry = $"• {item.UserName} ({item.RoleText})";
                            }
                            rolesDisplayText = rolesDisplayText + entry + "\n";
                        }

                        foreach (var item in response.OtherRoles)
                        {
                            if (item.IsCrossAccount)
                            {
                                var displayCompanyName = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;
                                entry = $"• {item.UserName} ({item.RoleText} at {displayCompanyName})";
                            }
                            else
                            {
                                entry = $"• {item.UserName} ({item.RoleText})";
                            }
                            rolesDisplayText = rolesDisplayText + entry + "\n";
                        }

                        // The plural uses the combined count. One known role plus one returned
                        // role gives 2 and "roles".
                        string roles = response.OtherRoles.Count + OtherRoles.Count > 1 ? "roles" : "role";
                        string displayMessage = $"When saving this record, {response.OtherRoles.Count + OtherRoles.Count} other {roles} will be updated...{Environment.NewLine}{Environment.NewLine}" + rolesDisplayText + Environment.NewLine +
                            $"Click OK to save and update the related {roles}.";
                        // Cancelling returns without saving. The finally block clears loading, and
                        // SaveSettingCommand's finally re-enables the button.
                        if (!await Application.Current.MainPage.DisplayAlert("", displayMessage, "Ok", "Cancel"))
                        {
                            return;
                        }
                    }
                    await SaveSettingsAsync();
                }
                else
                {
                    // Every rejection first marks the email invalid and hides the unlock button.
                    // Only the NeedAccess branch may show the button again.
                    IsVerifyAccessUnlockButtonVisible = false;
                    Email.IsValid = false;
                    switch (response.EmailValidationCode)
                    {
                        case EmailValidationCode.EmailAlreadyInUse:
                            EmailValidationFailed?.Invoke(this, new EventArgs());
                            await Application.Current.MainPage.DisplayAlert("", response.ValidationMessage, "Ok");
                            break;

                        case EmailValidationCode.EmailAlreadyInUseNeedAccess:

                            // If this email was verified and the verification has not expired, the
                            // rejection is overridden and the save goes ahead.
                            if(App.VerifiedEmailEditPermission.ContainsKey(this.Email.Value) && App.VerifiedEmailEditPermission[this.Email.Value] > DateTime.UtcNow)
                            {
                                this.Email.IsValid = true;
                                await SaveSettingsAsync();
                            }
                            else
                            {
                                // Otherwise the roles that share the email replace OtherRoles, the
                                // locked notice is rebuilt, and the unlock button is offered with
                                // the server's message.
                                this.OtherRoles.Clear();
                                foreach (var otherRole in response.OtherRoles)
                                {
                                    OtherRoles.Add(otherRole);
                                }
                                if (OtherRoles.Count > 0)
                                {
                                    IsUserRoleAttenionVisible = true;
                                    string roles = OtherRoles.Count > 1 ? "roles" : "role";
                                    RoleIsLockedText = $"This user is locked because the email address is being used in another role and or in a separate ZenlaNor account. To unlock, a code must be sent to {Email.Value}. Click “Unlock Now” to send the code.";
                                    UserRolesBeingEditedText = $"This user is merged with {OtherRoles.Count} other {roles}. These roles will be updated when saved.";
                                    UserRolesBeingEditedTextBeforeUnlink = UserRolesBeingEditedText;
                                }

                                OtherRolesLoaded?.Invoke(this, new EventArgs());

                                EmailValidationFailed?.Invoke(this, new EventArgs());
                                this.VerifyAccessDescription = "Email already in use. Verify access.";
                                IsVerifyAccessUnlockButtonVisible = true;
                                await Application.Current.MainPage.DisplayAlert("", response.ValidationMessage, "Ok");
                            }
                            break;
                        case EmailValidationCode.EmailRolesWouldIntersect:
                            EmailValidationFailed?.Invoke(this, new EventArgs());
                            await Application.Current.MainPage.DisplayAlert("", response.ValidationMessage, "Ok");
                            break;
                        // Any other code leaves the email marked invalid with no message and no
                        // save.
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Same crash handling as the other commands, re-enabling Save before the alert
                // appears.
                IsSaveEnabled = true;
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task SaveSettingsAsync()
        {
            long ID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string key = SettingHelper.AccountAuthData[0].fldAccountKey;
            long employeeID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
            long managerID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
            long adminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
            string userName = SettingHelper.AccountAuthData[0].UserName;

            // Arguments are positional. "Off" and the two empty strings are fixed values. The time
            // zone and punch rounding are sent by ID, while the pay period type and start days are
            // sent as display text.
            AccountSetting accountSetting = await _accSettingService.SaveSettingAsync(ID, AccountKey,
                LocalUTCOffsetId, PayPeriodType, PayPeriodFirstStartDay, PayPeriodSecondStartDay, PayPeriodStartDate,
                StartDay, PunchRoundingId, "Off", Email.Value, Password.Value, CompanyName,
                employeeID, managerID, adminID, userName, IsPersonalFieldsEnabled, IsUnlinking, OldEmailAddress, "", "");
            if (accountSetting != null)
            {
                // Captured before the server's values overwrite Password.Value, so the refresh
                // below signs in with what the user typed.
                string loginPassword = this.Password.Value;
                AccountKey = accountSetting.AccountKey;
                Email.Value = accountSetting.EmailAddress;
                Password.Value = accountSetting.Password;
                PayPeriodStartDate = accountSetting.PayPeriodStartDate;
                PayPeriodType = accountSetting.PayPeriodType;
                PayPeriodSecondStartDay = accountSetting.PayPeriodSecondStartDay;
                PayPeriodFirstStartDay = accountSetting.PayPeriodFirstStartDay;
                PunchRounding = accountSetting.PunchRounding;
                _payPeriodFirstStartDayOfWorkWeek = accountSetting.PayPeriodFirstStartDayOfWorkWeek;
                CompanyName = accountSetting.CompanyName;
                LocalUTCOffset = accountSetting.LocalUTCOffset;

                // Refreshes app settings when the user edited their own record, or when the saved
                // email equals the session email. During an unmerge, the session's stored
                // credentials are used instead of the entered ones.
                if (IsEditingSelf || Email.Value?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower())
                {
                    IsLoading = true;
                    if (!IsUnlinking)
                    {
                        await _authenticationService.RefreshAppSettings(Email.Value, loginPassword);
                    }
                    else
                    {
                        await _authenticationService.RefreshAppSettings(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password);
                    }
                    IsLoading = false;
                }

                // The modal closes only after a successful save. A null result keeps the page open
                // with an error alert.
                await Application.Current.MainPage.DisplayAlert("", "Settings saved", "Ok");
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Save failed.", "Ok");
            }
        }

        /// <summary>
        /// Opens the time zone drop down.
        /// </summary>
        private void TimeZoneCommandAssetCommandAsync()
        {
            // Does nothing until the offsets have loaded. Picking an item updates the displayed
            // text and the ID that is saved, and marks the page as edited.
            if (UTCOffsets != null)
            {
                App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(UTCOffsets, DropDownTypes.TimeZone, null, LocalUTCOffset, false, (value) =>
                {
                    LocalUTCOffset = value.DisplayValue;
                    LocalUTCOffsetId = value.ID;
                    IsAccountEdit = true;
                }), true, false);
            }
        }

        /// <summary>
        /// This help text is the same as the one DayOfMonthQuestionCommand shows.
        /// </summary>
        private async Task FirstDayFirstPeriodCommandAssetCommand()
        {
            await Application.Current.MainPage.DisplayAlert("", "Specifies the start day for the first work period of the month.", "Ok");
        }

        private async Task DayOfMonthQuestionCommandAssetCommand()
        {
            await Application.Current.MainPage.DisplayAlert("", "Specifies the start day for the first work period of the month.", "Ok");
        }

        private async Task PunchRoundingQuestionCommandAssetCommand()
        {
            await Application.Current.MainPage.DisplayAlert("", "Specifies how minutes will be rounded during punch in/out operations.", "Ok");
        }

        private async Task PayPeriodStartDateQuestionCommandAssetCommand()
        {
            await Application.Current.MainPage.DisplayAlert("", "Specifies the initial start date when the first work period will begin.", "Ok");
        }

        private async Task StartDayOfWeekQuestionCommandAssetCommand()
        {
            await Application.Current.MainPage.DisplayAlert("", "Specifies the first day of the business week.", "Ok");
        }
        private async Task FirstDaySecondPeriodQuestionCommandAssetCommand()
        {
            await Application.Current.MainPage.DisplayAlert("", "Specifies the start day for the second work period of the month.", "Ok");
        }
        private async Task PayPeriodTypeCommandAssetCommandAsync()
        {
            try
            {
                if (PayPeriodTypes != null)
                {
                    // Picking a type updates its text and ID, then runs SetUIFromPayPeriod so the
                    // visible pay-period fields follow the new type.
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(PayPeriodTypes, DropDownTypes.PayPeriod, PayPeriodTypeId, PayPeriodType, false, (value) =>
                    {
                        PayPeriodType = value.DisplayValue;
                        PayPeriodTypeId = value.ID;
                        SetUIFromPayPeriod();
                        IsAccountEdit = true;
                    }), true, false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Opens the pay period first start day drop down.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task PayPeriodFirstStartDayCommandAsync()
        {
            try
            {
                // Opens only after the server list PayPeriodFirstStartDays has loaded, but offers
                // the locally built FirstStartDay items.
                if (PayPeriodFirstStartDays != null)
                {
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(FirstStartDay, DropDownTypes.PayPeriodFirstStartDay, null, PayPeriodFirstStartDay, false, (value) =>
                     {
                         PayPeriodFirstStartDayId = value.ID;
                         // Removes the " of the Month" suffix before storing. For example, "15th
                         // of the Month" becomes "15th", and that text is what gets saved.
                         PayPeriodFirstStartDay = value.DisplayValue.Replace(" of the Month", "");
                         IsAccountEdit = true;
                     }), true, false);
                 }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Opens the pay period second start day drop down.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task PayPeriodSecondStartDayCommandAsync()
        {
            try
            {
                if (PayPeriodFirstStartDays != null)
                {
                    // Uses the same FirstStartDay list and suffix stripping as the first start
                    // day, and keeps only the display text.
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(FirstStartDay, DropDownTypes.PayPeriodSecondStartDay, null, PayPeriodSecondStartDay, false, (value) =>
                    {
                        PayPeriodSecondStartDay = value.DisplayValue.Replace(" of the Month", "");
                        IsAccountEdit = true;
                    }), true, false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }


        /// <summary>
        /// Opens the punch rounding drop down.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task PunchRoundingCommandAsync()
        {
            try
            {
                if (PunchRoundings != null)
                {
                    // Passes the current ID and text so the dropdown can mark the current choice.
                    // Both are replaced when the user picks an item.
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(PunchRoundings, DropDownTypes.PunchRounding, PunchRoundingId, PunchRounding, false, (value) =>
                    {
                        PunchRounding = value.DisplayValue;
                        PunchRoundingId = value.ID;
                        IsAccountEdit = true;
                    }), true, false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Opens the start day of week drop down.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task StartDayOfWeekCommandAsync()
        {
            try
            {
                if (StartDayOfWeek != null)
                {
                    // StartDay is passed as both the selected ID and the display text, since the
                    // week-day items carry only display text.
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(StartDayOfWeek, DropDownTypes.StartDayOfWeek, StartDay, StartDay, false, (value) =>
                    {
                        StartDay = value.DisplayValue;
                        IsAccountEdit = true;
                    }), true, false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Sets the user interface from pay period.
        /// </summary>
        private void SetUIFromPayPeriod()
        {
            // Exact string compares. Semi-Monthly and Monthly show the start-day fields, Weekly
            // and Bi-Weekly show the start date, and any other value changes nothing.
            if (PayPeriodType == "Semi-Monthly")
            {
                IsSemiMonthly = true;
                IsMonthly = false;
                IsStartDayOfWeekVisible = true;
                IsPayPeriodStartDateVisible = false;
            }
            else if (PayPeriodType == "Weekly" || PayPeriodType == "Bi-Weekly")
            {
                IsSemiMonthly = false;
                IsMonthly = false;
                IsStartDayOfWeekVisible = false;
                IsPayPeriodStartDateVisible = true;
            }
            else if (PayPeriodType == "Monthly")
            {
                IsSemiMonthly = false;
                IsMonthly = true;
                IsPayPeriodStartDateVisible = false;
                IsStartDayOfWeekVisible = true;
            }
        }
        
        /// <summary>
        /// Conditionally LaunchInBrowser providing lauch event key.
        /// </summary>
        private async Task LaunchInBrowser(LaunchEventKey launchEventKey)
        {
            // When offline, a network alert is shown and nothing is launched. Other failures are
            // only reported to Crashes, with no alert to the user.
            try
            {
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }
                await _signOnShortcutService.LaunchInBrowser(launchEventKey);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
