/*
 * Runs the shared edit form for one person record, whatever the role. The form has five
 * validatable fields that are checked together, and commands that are created on first use and
 * then cached. A page calls OpenRecord first. It either loads the record through a callback or
 * prepares a blank form. The protected Show methods put loaded data on the form and keep the Old
 * copies that Unmerge and Cancel Password Change restore. Save runs the field rules, then the
 * role's IsFreeToSaveAsync, then the server e-mail check, and calls SaveRecordAsync only when the
 * e-mail is available or its access was verified in App.VerifiedEmailEditPermission.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using Rg.Plugins.Popup.Services;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// What the administrator, manager and employee settings share: name, e-mail, password and phone with
    /// their checks, the invites, the merged-roles handling, and the save, delete and back flows. Each role
    /// gives its service calls and its words.
    /// </summary>
    public abstract class PersonSettingViewModel : BaseViewModel
    {
        /// <summary>
        /// The fields Validate walks, filled once by AddValidations in the order first name, last
        /// name, e-mail, password, phone. That order is also the order of the messages in the Save
        /// alert.
        /// </summary>
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        /// <summary>
        /// Holds the first message of each failing field. Each Validate call clears and refills it,
        /// and Save joins it with newlines for its alert. It is protected, so a role's own checks
        /// can append to it.
        /// </summary>
        protected readonly List<string> _errors = new List<string>();
        private readonly IEmail _emailService;
        private readonly ISMS _sMSService;
        private readonly IAuthentication _authenticationService;
        private Command _backCommand;
        private Command _saveCommand;
        private Command _deleteCommand;
        private ValidatableObject<string> _firstName;
        private ValidatableObject<string> _lastName;
        private ValidatableObject<string> _email;
        private ValidatableObject<string> _password;
        private long _managerID;
        private bool _isSaveEnabled;
        private bool _isEditMode;
        private Command _changePasswordCommand;
        private Command _cancelPasswordChangeCommand;
        private Command _sendEmailInviteCommand;
        private Command _sendTextInviteCommand;
        private Command _verifyEmailAccessCommand;
        private Command _unlinkCommand;
        private Command _learnMoreCommand;
        /// <summary>
        /// Switched between "Unmerge" and "Cancel Unmerge" by Unlink, so the one button both starts
        /// and cancels the unmerge.
        /// </summary>
        private string _unlinkText = "Unmerge";
        private bool _isUnlinking;
        private ValidatableObject<string> _mobilePhoneNumber;
        private bool _isSendEmailInviteChecked;
        private bool _isSendTextInviteChecked;
        /// <summary>
        /// The e-mail as loaded by ShowPersonalFields. Unlink puts it back when an unmerge is
        /// cancelled.
        /// </summary>
        public string OldEmailAddress { get; set; } = "";
        private string _oldPassword;
        private bool _isPasswordEnabled;
        private bool _isPersonalFieldsEnabled = true;
        private bool _isVerifyAccessUnlockButtonVisible;
        private bool _isUnlinkVisible;
        /// <summary>
        /// The default wording. ShowPersonalEditAccess resets to it, and Save's need-access case
        /// replaces it with "Email already in use. Verify access."
        /// </summary>
        private string _verifyAccessDescription = "Verify access to email to modify personal info.";
        private bool _isUserRoleAttenionVisible;
        private string _roleIsLockedText;
        private string _userRolesBeingEditedText;
        /// <summary>
        /// The roles merged with this person. ShowOtherRoles clears and refills this same instance
        /// instead of replacing it, so views bound to the collection keep seeing the changes.
        /// </summary>
        private ObservableCollection<OtherRoleItem> _otherRoles = new ObservableCollection<OtherRoleItem>();
        private string _pageTitle;
        private bool _isShowHide;
        private bool _isChangePasswordVisible;
        private bool _isCancelPasswordChangeVisible;
        private bool _isPasswordOptionsVisible;
        /// <summary>
        /// Starts true so the password is masked. Both Change Password and Cancel Password Change
        /// set it back to true.
        /// </summary>
        private bool _isPassword = true;
        private bool _isEditingSelf;

        /// <summary>
        /// Each command is built on the first get and cached in its field, so every binding
        /// receives the same Command instance.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));

        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandAssetCommandAsync()));

        public Command ChangePasswordCommand => _changePasswordCommand ?? (_changePasswordCommand = new Command(() => ChangePasswordClicked()));

        public Command CancelPasswordChangeCommand => _cancelPasswordChangeCommand ?? (_cancelPasswordChangeCommand = new Command(() => CancelPasswordChangeClicked()));

        public Command SendEmailInviteCommand => _sendEmailInviteCommand ?? (_sendEmailInviteCommand = new Command(async () => await SendEmailInvite()));
        
        public Command SendTextInviteCommand => _sendTextInviteCommand ?? (_sendTextInviteCommand = new Command(async () => await SendTextInvite()));

        /// <summary>
        /// Opens the e-mail verification popup for the address now on the form. When the popup
        /// calls back, CheckEmailAccessValidation unlocks the fields only if
        /// App.VerifiedEmailEditPermission then holds an unexpired entry for that address.
        /// </summary>
        public Command VerifyEmailAccessCommand => _verifyEmailAccessCommand ?? (_verifyEmailAccessCommand = new Command(async () =>
        {
            long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            // The false argument pushes the popup without animation.
            await PopupNavigation.Instance.PushAsync(new Views.Popups.VerifyEmailAccessPopup(accountPID, accountKey, Email.Value, () =>
            {
                CheckEmailAccessValidation();
            }), false);
        }));

        public Command UnlinkCommand => _unlinkCommand ?? (_unlinkCommand = new Command(() => Unlink()));

        public Command LearnMoreCommand => _learnMoreCommand ?? (_learnMoreCommand = new Command(async () =>
        {
            try
            {

                // Opens the unmerge help page in the system browser. Any failure to launch is
                // swallowed, so the tap then does nothing.
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://www.timekeeping.example/Help/userconsolidationunlink.aspx"));
            }
            catch (Exception) { }
        }));

        public string UnlinkText
        {
            get { return _unlinkText; }
            set { _unlinkText = value; OnPropertyChanged("UnlinkText"); }
        }

        public bool IsUnlinking
        {
            get { return _isUnlinking; }
            set { _isUnlinking = value; OnPropertyChanged("IsUnlinking"); }
        }

        public ValidatableObject<string> MobilePhoneNumber
        {
            get { return _mobilePhoneNumber; }
            set { _mobilePhoneNumber = value;
                OnPropertyChanged("MobilePhoneNumber"); }
        }

        public bool IsSendEmailInviteChecked
        {
            get { return _isSendEmailInviteChecked; }
            set { _isSendEmailInviteChecked = value; OnPropertyChanged("IsSendEmailInviteChecked"); }
        }

        public bool IsSendTextInviteChecked
        {
            get { return _isSendTextInviteChecked; }
            set { _isSendTextInviteChecked = value; OnPropertyChanged("IsSendTextInviteChecked"); }
        }

        public string OldPassword
        {
            get { return _oldPassword; }
            set { _oldPassword = value; OnPropertyChanged("OldPassword"); }
        }

        public bool IsPasswordEnabled
        {
            get { return _isPasswordEnabled; }
            set { _isPasswordEnabled = value; OnPropertyChanged("IsPasswordEnabled"); }
        }

        public bool IsPersonalFieldsEnabled
        {
            get { return _isPersonalFieldsEnabled; }
            // IsPasswordOptionsVisible's getter reads this flag, so the setter raises that notice
            // too.
            set { _isPersonalFieldsEnabled = value; OnPropertyChanged("IsPersonalFieldsEnabled"); OnPropertyChanged("IsPasswordOptionsVisible"); }
        }

        public bool IsVerifyAccessUnlockButtonVisible
        {
            get { return _isVerifyAccessUnlockButtonVisible; }
            // The Verify button and Unmerge never show together: setting this flag sets
            // IsUnlinkVisible to the opposite value.
            set { _isVerifyAccessUnlockButtonVisible = value; IsUnlinkVisible = !value; OnPropertyChanged("IsVerifyAccessUnlockButtonVisible"); }
        }

        public bool IsUnlinkVisible
        {
            // Whatever value was set, Unmerge shows only in edit mode. The IsEditMode setter
            // raises this notice for that reason.
            get => _isUnlinkVisible && IsEditMode;
            set
            {
                _isUnlinkVisible = value; OnPropertyChanged("IsUnlinkVisible");
            }
        }

        public string VerifyAccessDescription
        {
            get { return _verifyAccessDescription; }
            set { _verifyAccessDescription = value; OnPropertyChanged("VerifyAccessDescription"); }
        }

        public bool IsUserRoleAttenionVisible
        {
            get { return _isUserRoleAttenionVisible; }
            set { _isUserRoleAttenionVisible = value; OnPropertyChanged("IsUserRoleAttenionVisible"); }
        }

        public string RoleIsLockedText
        {
            get { return _roleIsLockedText; }
            set { _roleIsLockedText = value; OnPropertyChanged("RoleIsLockedText"); }
        }

        public string UserRolesBeingEditedText
        {
            get { return _userRolesBeingEditedText; }
            set { _userRolesBeingEditedText = value; OnPropertyChanged("UserRolesBeingEditedText"); }
        }

        /// <summary>
        /// A copy of the merged-roles text taken by ShowOtherRoles. Unlink restores it when an
        /// unmerge is cancelled.
        /// </summary>
        public string UserRolesBeingEditedTextBeforeUnlink { get; set; }

        public ObservableCollection<OtherRoleItem> OtherRoles
        {
            get { return _otherRoles; }
            set { _otherRoles = value; OnPropertyChanged("OtherRoles"); }
        }

        public string PageTitle
        {
            get{ return _pageTitle;} 
            set {_pageTitle = value; OnPropertyChanged("PageTitle");} 
        }

        public bool IsShowHide
        {
            get { return _isShowHide; }
            set { _isShowHide = value; OnPropertyChanged("IsShowHide"); }
        }

        public bool IsChangePasswordVisible
        {
            get { return _isChangePasswordVisible; }
            set { _isChangePasswordVisible = value; OnPropertyChanged("IsChangePasswordVisible"); }
        }

        public bool IsCancelPasswordChangeVisible
        {
            get { return _isCancelPasswordChangeVisible; }
            set { _isCancelPasswordChangeVisible = value; OnPropertyChanged("IsCancelPasswordChangeVisible"); }
        }

        public bool IsPasswordOptionsVisible
        {
            // Combined with IsPersonalFieldsEnabled, so a locked record hides the password options
            // even in edit mode.
            get { return _isPasswordOptionsVisible && IsPersonalFieldsEnabled; }
            set { _isPasswordOptionsVisible = value; OnPropertyChanged("IsPasswordOptionsVisible"); }
        }

        public bool IsPassword
        {
            get { return _isPassword; }
            set { _isPassword = value; OnPropertyChanged("IsPassword"); }
        }

        public ValidatableObject<string> FirstName
        {
            get => _firstName;

            set { _firstName = value; OnPropertyChanged("FirstName"); }
        }


        public ValidatableObject<string> LastName
        {
            get => _lastName;
            set { _lastName = value; OnPropertyChanged("LastName"); }
        }

        public ValidatableObject<string> Email
        {
            get => _email;
            set { _email = value; OnPropertyChanged("Email"); }
        }

        public ValidatableObject<string> Password
        {
            get => _password;
            set { _password = value; OnPropertyChanged("Password"); }
        }

        public long ManagerID
        {
            get { return _managerID; }
            set { _managerID = value; OnPropertyChanged("ManagerID"); }
        }

        public bool IsSaveEnabled
        {
            get { return _isSaveEnabled; }
            set { _isSaveEnabled = value; OnPropertyChanged("IsSaveEnabled"); }
        }

        /// <summary>
        /// Whether the form was changed since it was opened: the page sets it, and Back asks before
        /// discarding. Each role shows it under its own name (IsAdministratorEdit...).
        /// </summary>
        public abstract bool IsEdited { get; set; }

        public virtual bool IsEditMode
        {
            get { return _isEditMode; }
            // IsUnlinkVisible's getter depends on this flag, so its notice is raised here as well.
            set { _isEditMode = value; OnPropertyChanged("IsEditMode"); OnPropertyChanged("IsUnlinkVisible"); }
        }

        public virtual bool IsEditingSelf
        {
            get { return _isEditingSelf; }
            set { _isEditingSelf = value; OnPropertyChanged("IsEditingSelf"); }
        }

        public string ExistingEmailAddress { get; set; }

        public event EventHandler<EventArgs> EmailValidationFailed;
        public event EventHandler<EventArgs> OtherRolesLoaded;

        /// <summary>
        /// The role's name in the page title and the unmerge text: "Administrator", "Manager" or "Employee".
        /// </summary>
        protected abstract string RoleName { get; }

        /// <summary>
        /// The role the e-mail and text invites name.
        /// </summary>
        protected abstract string InviteRole { get; }

        /// <summary>
        /// The role being edited, for the e-mail availability check.
        /// </summary>
        protected abstract SELLATIXRole EditedRole { get; }

        /// <summary>
        /// The id of the record being edited; null for a new one.
        /// </summary>
        protected abstract string EditedRecordID { get; }

        /// <summary>
        /// Whether a signed-in user who is neither an administrator nor a manager is taken as an
        /// employee when the server asks who is accessing; otherwise as the owner.
        /// </summary>
        protected virtual bool AllowsEmployeeAccess => false;

        /// <summary>
        /// What Delete asks, with its button, the toast after and the message when it fails.
        /// </summary>
        protected virtual string DeleteQuestion => "Are you sure you want to delete this record?";

        protected virtual string DeleteButtonText => "Delete";

        protected virtual string DeletedText => "Deleted successfully.";

        protected virtual string DeleteFailedText => "Unable to delete this item.";

        /// <summary>
        /// Saves the record through the role's service, after setting IsLoading; true when it was saved.
        /// </summary>
        protected abstract Task<bool> SaveRecordAsync(long accountPID, string accountKey);

        /// <summary>
        /// Deletes the record through the role's service; true when it was deleted.
        /// </summary>
        protected abstract Task<bool> DeleteRecordAsync(long accountPID, string accountKey);

        /// <summary>
        /// Checks that need the server, run after the field rules pass; a failed check adds its message
        /// to the errors shown.
        /// </summary>
        protected virtual Task<bool> IsFreeToSaveAsync(long accountPID, string editedID)
        {
            // By default there are no server-side checks, so Save goes straight on to the e-mail
            // availability check.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Called while an empty form for a new person is opened.
        /// </summary>
        protected virtual void PrepareNewRecord()
        {
        }

        /// <summary>
        /// The fields are created before AddValidations because the rules are attached to, and
        /// listed with, these exact instances. A field object put in later through its property
        /// setter carries no rules and is not walked by Validate. Services are resolved once here,
        /// and Save starts enabled.
        /// </summary>
        protected PersonSettingViewModel() : base(null)
        {
            _firstName = new ValidatableObject<string>();
            _lastName = new ValidatableObject<string>();
            _email = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            _mobilePhoneNumber = new ValidatableObject<string>();

            _emailService = DependencyService.Get<IEmail>();
            _sMSService = DependencyService.Get<ISMS>();
            _authenticationService = DependencyService.Get<IAuthentication>();

            AddValidations();
            IsSaveEnabled = true;
        }

        /// <summary>
        /// Opens the record for editing, loading it through <paramref name="getRecord"/>, or an empty form
        /// for a new person with both invites ticked; the password fields follow the mode.
        /// </summary>
        protected void OpenRecord(bool isEdit, Func<Task> getRecord)
        {
            // The edit path sets IsEditMode before the password block below, so that block takes
            // the edit branch. The add path leaves IsEditMode at its current value, false on a
            // fresh form. LoadRecordAsync is started but not awaited, so OpenRecord returns and
            // the password settings apply while the load may still be running.
            if (isEdit)
            {
                PageTitle = "Edit " + RoleName;
                IsEditMode = true;
                LoadRecordAsync(getRecord);
            }
            else
            {
                PageTitle = "Add " + RoleName;
                PrepareNewRecord();
                IsSendEmailInviteChecked = true;
                IsSendTextInviteChecked = true;
            }
            // In edit mode the stored password is shown locked, with a Change Password button and
            // the options row. For a new person the password field is open, IsShowHide is on, and
            // the options are hidden.
            if (IsEditMode)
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
        }

        /// <summary>
        /// Empties and unlocks the password so a new one can be typed, and swaps Change for Cancel.
        /// OldPassword is left untouched, so Cancel can restore it. The changes run on the main
        /// thread because they drive bound properties.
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
        /// Undoes Change Password: the field is relocked, masked, and refilled with OldPassword as
        /// kept by ShowPersonalFields.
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

        private void AddValidations()
        {
            _firstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "First name is required" });
            _lastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Last name is required" });
            AddEmailValidations();
            // The password is required in edit mode as well. A loaded record satisfies this rule
            // through the stored password that ShowPersonalFields puts in, unless the field is
            // then left empty, for example after Change Password.
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = $"Password is required." });
            // The phone has only a format rule and no required rule.
            _mobilePhoneNumber.Validations.Add(new PhoneRule<string> { ValidationMessage = $"Phone number is invalid." });

            _validatableEntries.Add(_firstName);
            _validatableEntries.Add(_lastName);
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_password);
            _validatableEntries.Add(_mobilePhoneNumber);
        }

        /// <summary>
        /// The e-mail's rules: a valid e-mail address is required.
        /// </summary>
        protected virtual void AddEmailValidations()
        {
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = $"Email is required." });
            _email.Validations.Add(new EmailRule<string> { ValidationMessage = $"Valid email address required." });
        }

        /// <summary>
        /// Validates every field rather than stopping at the first failure, so each field shows its
        /// own error state. For each failing field, the first of its messages goes into _errors.
        /// For example, if only first name and phone fail, _errors holds two lines, first name's
        /// before phone's.
        /// </summary>
        public bool Validate()
        {
            _errors.Clear();
            foreach (var entry in _validatableEntries)
            {
                if (!entry.Validate())
                {
                    _errors.Add(entry.Errors.FirstOrDefault());
                }
            }
            // The result is reread from each field's IsValid, so it is true only when all five
            // fields are currently valid.
            return !_validatableEntries.Any(a => !a.IsValid);
        }

        /// <summary>
        /// Checks the address with ValidateEmail rather than the field rules, so the invite can be
        /// sent before saving, using the unsaved form values and InviteRole. A toast reports the
        /// service's answer. An exception is only logged to App Center Crashes and shows nothing to
        /// the user.
        /// </summary>
        private async Task SendEmailInvite()
        {
            try
            {
                if (!ValidateEmail(Email.Value))
                {
                    await Application.Current.MainPage.DisplayAlert("", "We're sorry, please enter a valid email address.", "Ok");
                    return;
                }

                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                if (await _emailService.SendEmailInviteAsync(accountPID, accountKey, Email.Value, FirstName.Value, FirstName.Value, Password.Value, InviteRole))
                {
                    DependencyService.Get<ICustomToast>().LongAlert("Your email invite has been sent!");
                }
                else { DependencyService.Get<ICustomToast>().LongAlert("Please try again later."); }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Checks the number with Validation.IsValidatePhoneNumber, then texts the invite using the
        /// signed-in user's name with the form's name, e-mail and password. The reporting and the
        /// exception handling are the same as for the e-mail invite.
        /// </summary>
        private async Task SendTextInvite()
        {
            try
            {
                if (!Validation.IsValidatePhoneNumber(MobilePhoneNumber.Value))
                {
                    await Application.Current.MainPage.DisplayAlert("", "We're sorry, please enter a valid mobile phone number.", "Ok");
                    return;
                }
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                string accountName = SettingHelper.AccountAuthData[0].UserName;
                if (await _sMSService.SendTextInviteAsync(accountPID, accountKey, 0, MobilePhoneNumber.Value, accountName, FirstName.Value, Email.Value, Password.Value, InviteRole))
                {
                    DependencyService.Get<ICustomToast>().LongAlert("Your text invite has been sent!");
                }
                else { DependencyService.Get<ICustomToast>().LongAlert("Please try again later."); }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs the role's loader only when App.IsConnected. Otherwise it shows the connection
        /// alert, and the form keeps whatever it already holds.
        /// </summary>
        private async Task LoadRecordAsync(Func<Task> getRecord)
        {
            if (App.IsConnected)
            {
                await getRecord();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only input returns false before the regex is reached, so
        /// CommonData.EmailRegex never sees null.
        /// </summary>
        public bool ValidateEmail(string email)
        {
            // If email is null or empty , return false
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            return CommonData.EmailRegex.IsMatch(email);
        }

        /// <summary>
        /// Toggles the unmerge on the main thread. All five fields are first marked valid, so
        /// neither direction shows stale errors. Starting an unmerge blanks the five fields, opens
        /// the password through ChangePasswordClicked and hides the password options. Cancelling
        /// restores the Old values and the saved merged-roles text, and relocks the password
        /// through CancelPasswordChangeClicked.
        /// </summary>
        private void Unlink()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Email.IsValid = true;
                FirstName.IsValid = true;
                LastName.IsValid = true;
                Password.IsValid = true;
                MobilePhoneNumber.IsValid = true;

                if (IsUnlinking)
                {
                    IsUnlinking = !IsUnlinking;
                    UnlinkText = "Unmerge";
                    UserRolesBeingEditedText = UserRolesBeingEditedTextBeforeUnlink;
                    IsPasswordOptionsVisible = true;
                    CancelPasswordChangeClicked();
                    Email.Value = OldEmailAddress;
                    FirstName.Value = OldFirstName;
                    LastName.Value = OldLastName;
                    Password.Value = OldLinkedPassword;
                    MobilePhoneNumber.Value = OldMobilePhone;
                }
                else
                {
                    IsUnlinking = !IsUnlinking;
                    UnlinkText = "Cancel Unmerge";
                    // RoleName is lowercased into the sentence. For "Manager" the text ends "This
                    // will Unmerge the manager from these roles:".
                    UserRolesBeingEditedText = "Please enter a new first name, last name, email, password & mobile phone. This will Unmerge the " + RoleName.ToLower() + " from these roles:";
                    
                    IsPasswordOptionsVisible = false;
                    ChangePasswordClicked();
                    Email.Value = "";
                    FirstName.Value = "";
                    LastName.Value = "";
                    Password.Value = "";
                    MobilePhoneNumber.Value = "";
                }
            });
        }

        /// <summary>
        /// The loaded values kept by ShowPersonalFields. Cancelling an unmerge writes them back
        /// into the fields.
        /// </summary>
        public string OldFirstName { get; set; }
        public string OldLastName { get; set; }
        public string OldLinkedPassword { get; set; }
        public string OldMobilePhone { get; set; }

        /// <summary>
        /// Who is asking, as the server wants to know: the owner or an administrator, a manager, or
        /// (see AllowsEmployeeAccess) an employee.
        /// </summary>
        protected (SELLATIXRole, long) GetAccessingUser(long accountPID)
        {
            // administrator info
            long administratorPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

            // A user matching no branch keeps these defaults, Owner with id 0. This also covers a
            // plain employee when AllowsEmployeeAccess is false.
            SELLATIXRole accessingUserRole = SELLATIXRole.Owner;
            long accessingUserPID = 0;

            //If user role is Admin
            if(SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                if (administratorPID > 0)
                {
                    accessingUserPID = administratorPID;
                    accessingUserRole = SELLATIXRole.Administrator;
                }
                else
                {
                    accessingUserPID = accountPID;
                    accessingUserRole = SELLATIXRole.Owner;
                }
            }
            //If user role is Manager
            else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
            {
                accessingUserPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                accessingUserRole = SELLATIXRole.Manager;
            }
            //If user is only an employee
            else if (AllowsEmployeeAccess)
            {
                accessingUserPID = SettingHelper.AccountAuthData[0].fldEmployeePID;
                accessingUserRole = SELLATIXRole.Employee;
            }
            return (accessingUserRole, accessingUserPID);
        }

        /// <summary>
        /// Shows a loaded record's personal fields and keeps them for Unmerge and Cancel Password Change.
        /// </summary>
        protected void ShowPersonalFields(string emailAddress, string firstName, string lastName, string password, string mobilePhone)
        {
            OldEmailAddress = emailAddress;
            OldFirstName = firstName;
            OldLastName = lastName;
            OldLinkedPassword = password;
            OldMobilePhone = mobilePhone;

            Email.Value = emailAddress;
            ExistingEmailAddress = emailAddress;
            MobilePhoneNumber.Value = mobilePhone;
            FirstName.Value = firstName;
            LastName.Value = lastName;
            Password.Value = password;
            OldPassword = password;
        }

        /// <summary>
        /// Unlocks the personal fields when the record allows it or its e-mail was verified lately.
        /// </summary>
        protected void ShowPersonalEditAccess(bool allowPersonalEdit, string emailAddress)
        {
            VerifyAccessDescription = "Verify access to email to modify personal info.";
            IsPersonalFieldsEnabled = allowPersonalEdit || (!string.IsNullOrWhiteSpace(emailAddress) && App.VerifiedEmailEditPermission.ContainsKey(emailAddress) && App.VerifiedEmailEditPermission[emailAddress] > DateTime.UtcNow);
            IsVerifyAccessUnlockButtonVisible = !IsPersonalFieldsEnabled;
        }

        /// <summary>
        /// Lists the roles merged with this e-mail, with the notices about them, and raises OtherRolesLoaded.
        /// </summary>
        protected void ShowOtherRoles(List<OtherRoleItem> otherRoles)
        {
            OtherRoles.Clear();
            foreach (OtherRoleItem a in otherRoles)
            {
                OtherRoles.Add(a);
            }

            if (OtherRoles.Count > 0)
            {
                IsUserRoleAttenionVisible = true;
                // Picks singular or plural: for two roles the text reads "This user is merged with
                // 2 other roles."
                string roleTerm = OtherRoles.Count > 1 ? "roles" : "role";
                // Reads Email.Value at this moment, so the address shown is whatever the form
                // holds when this runs.
                RoleIsLockedText = $"This user is locked because the email address is being used in another role and or in a separate ZenlaNor account. To unlock, a code must be sent to {Email.Value}. Click “Unlock Now” to send the code.";
                UserRolesBeingEditedText = $"This user is merged with {OtherRoles.Count} other {roleTerm}. These roles will be updated when saved.";
                UserRolesBeingEditedTextBeforeUnlink = UserRolesBeingEditedText;
            }
            OtherRolesLoaded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Looks up the e-mail now on the form and compares its expiry with UtcNow. Without an
        /// unexpired entry it changes nothing, and the fields stay locked.
        /// </summary>
        public void CheckEmailAccessValidation()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (App.VerifiedEmailEditPermission.ContainsKey(Email.Value) && App.VerifiedEmailEditPermission[Email.Value] > DateTime.UtcNow)
                {
                    IsPersonalFieldsEnabled = true;
                    Email.IsValid = true;
                    IsVerifyAccessUnlockButtonVisible = false;
                }
            });
        }

        /// <summary>
        /// Save is disabled first, and the finally block re-enables it and clears IsLoading on
        /// every exit, including a cancelled confirmation and an error. A new record goes to the
        /// server with id "-1", converted to -1. The &amp;&amp; means IsFreeToSaveAsync runs only
        /// after the field rules pass. IsUnlinking is passed on to the e-mail check.
        /// </summary>
        private async Task SaveCommandAssetCommandAsync()
        {
            try
            {
                //If internet connection available for Save
                if (App.IsConnected)
                {
                    IsSaveEnabled = false;

                    // account info
                    long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                    // administrator info
                    string administratorEmailAddress = SettingHelper.SessionData.Email;
                    var (administratorRole, administratorRolePID) = GetAccessingUser(accountPID);

                    // role being edited
                    string editedID = "-1";
                    if (EditedRecordID != null)
                    {
                        editedID = EditedRecordID;
                    }


                    //If validation sucess
                    if (Validate() && await IsFreeToSaveAsync(accountPID, editedID))
                    {
                        var _response = await _authenticationService.CheckEmailAvailibility(accountPID, accountKey, Email.Value, EditedRole, Convert.ToInt64(editedID), administratorEmailAddress, administratorRole, administratorRolePID, IsUnlinking, false);
                        // Compares the codes by their lowercased names, which matches the same
                        // enum member.
                        if (_response.EmailValidationCode.ToString().ToLower() == EmailValidationCode.EmailAvailable.ToString().ToLower())
                        {
                            // Merged roles are confirmed only for a new record or a changed
                            // e-mail. An edit that keeps ExistingEmailAddress saves without
                            // asking.
                            if (_response.OtherRoles.Count > 0)
                            {
                                if (!IsEditMode || ExistingEmailAddress != Email.Value)
                                {
                                    if (!await ConfirmOtherRolesUpdateAsync(_response))
                                    {
                                        return;
                                    }
                                }
                            }
                            await SavePersonAsync();
                        }
                        else
                        {
                            // Clearing the Verify flag shows Unmerge again through its setter, and
                            // the e-mail is marked invalid for every failure code. A code not
                            // listed below does nothing further.
                            IsVerifyAccessUnlockButtonVisible = false;
                            Email.IsValid = false;
                            switch (_response.EmailValidationCode)
                            {
                                case EmailValidationCode.EmailAlreadyInUse:
                                    {
                                        EmailValidationFailed?.Invoke(this, new EventArgs());
                                        await Application.Current.MainPage.DisplayAlert("", _response.ValidationMessage, "Ok");
                                        break;
                                    }
                                case EmailValidationCode.EmailAlreadyInUseNeedAccess:
                                    {
                                        // Access verified earlier still counts while unexpired.
                                        // The confirmation is skipped when
                                        // IsUserRoleAttenionVisible shows the merged roles are
                                        // already on the page.
                                        if (App.VerifiedEmailEditPermission.ContainsKey(Email.Value) && App.VerifiedEmailEditPermission[Email.Value] > DateTime.UtcNow)
                                        {
                                            if (_response.OtherRoles.Count > 0)
                                            {
                                                if (!IsEditMode || ExistingEmailAddress != Email.Value)
                                                {
                                                    if (!IsUserRoleAttenionVisible)
                                                    {
                                                        if (!await ConfirmOtherRolesUpdateAsync(_response))
                                                        {
                                                            return;
                                                        }
                                                    }
                                                }
                                            }
                                            await SavePersonAsync();
                                        }
                                        else
                                        {
                                            // Without verified access, the returned roles are
                                            // shown and the Verify button appears with the
                                            // need-access wording, so the user can unlock and then
                                            // save again.
                                            ShowOtherRoles(_response.OtherRoles);
                                            EmailValidationFailed?.Invoke(this, new EventArgs());
                                            VerifyAccessDescription = "Email already in use. Verify access.";
                                            IsVerifyAccessUnlockButtonVisible = true;
                                            await Application.Current.MainPage.DisplayAlert("", _response.ValidationMessage, "Ok");
                                        }
                                        break;
                                    }
                                case EmailValidationCode.EmailRolesWouldIntersect:
                                    {
                                        EmailValidationFailed?.Invoke(this, new EventArgs());
                                        await Application.Current.MainPage.DisplayAlert("", _response.ValidationMessage, "Ok");
                                        break;
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Field failures and failed server-side checks both end here, one message
                        // per line.
                        await Application.Current.MainPage.DisplayAlert("", $"{string.Join("\n", _errors)}", "Ok");
                    }
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                await ReportCrashAsync(ex);
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        /// <summary>
        /// Lists the roles that saving will update, those already merged with this record and those the
        /// e-mail brings, and asks whether to go on.
        /// </summary>
        private async Task<bool> ConfirmOtherRolesUpdateAsync(CheckEmailAvailibilityResponse _response)
        {
            string confirmMessage = "";
            string linkedUserMessage = "";
            foreach (OtherRoleItem a in OtherRoles.Concat(_response.OtherRoles))
            {
                if (a.IsCrossAccount)
                {
                    string composedCompanyName = string.IsNullOrWhiteSpace(a.CompanyName) ? "another company" : a.CompanyName;
                    // Rebuilt for each role and appended to confirmMessage.
                    linkedUserMessage = "• " + a.UserName + " (" + a.RoleText + " at " + composedCompanyName + ")";
                }
                else
                {
                    linkedUserMessage = "• " + a.UserName + " (" + a.RoleText + ")";
                }
                confirmMessage = confirmMessage + linkedUserMessage + "\n";
            }
            string roleTerm = (_response.OtherRoles.Count + OtherRoles.Count) > 1 ? "roles" : "role";
            string displayMessage = $"When saving this record, {_response.OtherRoles.Count + OtherRoles.Count} other {roleTerm} will be updated...{Environment.NewLine}" +
                $"{Environment.NewLine}" + confirmMessage + $"{Environment.NewLine}" +
                $"Click OK to save and update the related {roleTerm}.";
            return await Application.Current.MainPage.DisplayAlert("", displayMessage, "Ok", "Cancel");
        }

        /// <summary>
        /// On success, RefreshListItem is set to "True", then the page closes after a toast. When
        /// the person saved is the signed-in user (the flag, or a trimmed, case-insensitive match
        /// with the session e-mail), app settings are refreshed. They use the form's e-mail and
        /// password normally, but the session's stored credentials during an unmerge. On failure,
        /// Save is re-enabled and an alert is shown.
        /// </summary>
        private async Task SavePersonAsync()
        {
            try
            {
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                var result = await SaveRecordAsync(accountPID, accountKey);
                IsLoading = false;
                if (result)
                {
                    SettingHelper.RefreshListItem = "True";
                    if (IsEditingSelf || Email.Value?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower())
                    {
                        IsLoading = true;
                        if (!IsUnlinking)
                        {
                            await _authenticationService.RefreshAppSettings(Email.Value, Password.Value);
                        } else
                        {
                            await _authenticationService.RefreshAppSettings(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password);
                        }
                        IsLoading = false;
                    }
                    DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    IsSaveEnabled = true;
                    await Application.Current.MainPage.DisplayAlert("Save failed", "Save failed.", "Ok");
                }
            }
            catch (Exception ex)
            {
                await ReportCrashAsync(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Asks with the role's wording and returns at once on Cancel. The finally block re-enables
        /// Save and clears IsLoading on every path. A successful delete marks the list for refresh,
        /// refreshes settings with the session credentials if the signed-in user was affected,
        /// shows the role's toast and closes the page.
        /// </summary>
        private async Task DeleteCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {

                    if (!await Application.Current.MainPage.DisplayAlert("", DeleteQuestion, DeleteButtonText, "Cancel"))
                    {
                        return;
                    }

                    IsSaveEnabled = false;

                    long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                    IsLoading = true;
                    var result = await DeleteRecordAsync(accountPID, accountKey);
                    if (result)
                    {
                        SettingHelper.RefreshListItem = "True";
                        if (IsEditingSelf || Email.Value?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower())
                        {
                            IsLoading = true;
                            await _authenticationService.RefreshAppSettings(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password);
                            IsLoading = false;
                        }
                        DependencyService.Get<ICustomToast>().ShortAlert(DeletedText);
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", DeleteFailedText, "Ok");
                    }
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                await ReportCrashAsync(ex);
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        /// <summary>
        /// Returns true when the page was closed and false when the user chose to stay. Either way
        /// out sets RefreshListItem to "False", so discarding never asks the list to reload.
        /// </summary>
        public async override Task<bool> BackCommandAssetCommand()
        {
            if (IsEdited)
            {
                if (await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel"))
                {
                    SettingHelper.RefreshListItem = "False";
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return true;
                }
                else { return false; }
            }
            else
            {
                SettingHelper.RefreshListItem = "False";
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }
        }
    }
}
