using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using Rg.Plugins.Popup.Services;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Add or edit a manager: name, e-mail, password, phone, the two permissions, invites and the
    /// merged-roles handling, loaded and saved through IManager.
    /// </summary>
    public class ManagerSettingViewModel : BaseViewModel
    {
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        private readonly List<string> _errors = new List<string>();
        private readonly IManager _managerService;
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
        private string _selectedManagerID;
        private string _employeePermission = "All";
        private string _timeCardPermission = "Full";
        private long _managerID;
        private bool _isSaveEnabled;
        private bool _isManagerEdit;
        private bool _isEditMode;
        private Command _changePasswordCommand;
        private Command _cancelPasswordChangeCommand;
        private Command _sendEmailInviteCommand;
        private Command _sendTextInviteCommand;
        private Command _verifyEmailAccessCommand;
        private Command _unlinkCommand;
        private Command _learnMoreCommand;
        private string _unlinkText = "Unmerge";
        private bool _isUnlinking;
        private ValidatableObject<string> _mobilePhoneNumber;
        private bool _isSendEmailInviteChecked;
        private bool _isSendTextInviteChecked;
        public string OldEmailAddress { get; set; } = "";
        private string _oldPassword;
        private bool _isPasswordEnabled;
        private bool _isPersonalFieldsEnabled = true;
        private bool _isVerifyAccessUnlockButtonVisible;
        private bool _isUnlinkVisible;
        private string _verifyAccessDescription = "Verify access to email to modify personal info.";
        private bool _isUserRoleAttenionVisible;
        private string _roleIsLockedText;
        private string _userRolesBeingEditedText;
        private ObservableCollection<OtherRoleItem> _otherRoles = new ObservableCollection<OtherRoleItem>();
        private string _pageTitle = "Manager";
        private bool _isShowHide;
        private bool _isChangePasswordVisible;
        private bool _isCancelPasswordChangeVisible;
        private bool _isPasswordOptionsVisible;
        private bool _isPassword = true;
        private bool _isEditingSelf;

        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));

        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandAssetCommandAsync()));

        public Command ChangePasswordCommand => _changePasswordCommand ?? (_changePasswordCommand = new Command(() => ChangePasswordClicked()));

        public Command CancelPasswordChangeCommand => _cancelPasswordChangeCommand ?? (_cancelPasswordChangeCommand = new Command(() => CancelPasswordChangeClicked()));

        public Command SendEmailInviteCommand => _sendEmailInviteCommand ?? (_sendEmailInviteCommand = new Command(async () => await SendEmailInvite()));
        
        public Command SendTextInviteCommand => _sendTextInviteCommand ?? (_sendTextInviteCommand = new Command(async () => await SendTextInvite()));

        public Command VerifyEmailAccessCommand => _verifyEmailAccessCommand ?? (_verifyEmailAccessCommand = new Command(async () =>
        {
            long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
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
            set { _isPersonalFieldsEnabled = value; OnPropertyChanged("IsPersonalFieldsEnabled"); OnPropertyChanged("IsPasswordOptionsVisible"); }
        }

        public bool IsVerifyAccessUnlockButtonVisible
        {
            get { return _isVerifyAccessUnlockButtonVisible; }
            set { _isVerifyAccessUnlockButtonVisible = value; IsUnlinkVisible = !value; OnPropertyChanged("IsVerifyAccessUnlockButtonVisible"); }
        }

        public bool IsUnlinkVisible
        {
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

        public string SelectedManagerID
        {
            get { return _selectedManagerID; }
            set { _selectedManagerID = value; OnPropertyChanged("SelectedManagerID"); }
        }

        public List<string> EmployeePermissionChoices { get; } = new List<string> { "All", "Assigned" };

        public List<string> TimeCardPermissionChoices { get; } = new List<string> { "Full", "Read Only" };

        /// <summary>
        /// Which employees the manager sees: "All" or "Assigned".
        /// </summary>
        public string EmployeePermission
        {
            get { return _employeePermission; }
            set { _employeePermission = value; OnPropertyChanged("EmployeePermission"); }
        }

        /// <summary>
        /// What the manager may do with timecards: "Full" or "Read Only".
        /// </summary>
        public string TimeCardPermission
        {
            get { return _timeCardPermission; }
            set { _timeCardPermission = value; OnPropertyChanged("TimeCardPermission"); }
        }

        /// <summary>
        /// A manager changing their own login cannot change their own permissions.
        /// </summary>
        public bool IsPermissionEditable => !IsEditingSelf;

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

        public bool IsManagerEdit
        {
            get { return _isManagerEdit; }
            set { _isManagerEdit = value; OnPropertyChanged("IsManagerEdit"); }
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { _isEditMode = value; OnPropertyChanged("IsEditMode"); OnPropertyChanged("IsUnlinkVisible"); }
        }

        public bool IsEditingSelf
        {
            get { return _isEditingSelf; }
            set { _isEditingSelf = value; OnPropertyChanged("IsEditingSelf"); OnPropertyChanged("IsPermissionEditable"); }
        }

        public string ExistingEmailAddress { get; set; }

        public event EventHandler<EventArgs> EmailValidationFailed;
        public event EventHandler<EventArgs> OtherRolesLoaded;


        public ManagerSettingViewModel(Manager manager, string managerId, bool isEditingSelf = false) : base(null)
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
            _managerService = DependencyService.Get<IManager>();
            // A manager from the list or a manager id opens the record for editing; neither opens an
            // empty form for a new manager.
            string id = manager?.ManagerID ?? managerId;
            IsEditingSelf = isEditingSelf;
            if (!string.IsNullOrWhiteSpace(id))
            {
                PageTitle = "Edit Manager";
                IsEditMode = true;
                LoadManagerAsync(id);
            }
            else
            {
                PageTitle = "Add Manager";
                IsSendEmailInviteChecked = true;
                IsSendTextInviteChecked = true;
            }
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
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = $"Email is required." });
            _email.Validations.Add(new EmailRule<string> { ValidationMessage = $"Valid email address required." });
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = $"Password is required." });
            _mobilePhoneNumber.Validations.Add(new PhoneRule<string> { ValidationMessage = $"Phone number is invalid." });

            _validatableEntries.Add(_firstName);
            _validatableEntries.Add(_lastName);
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_password);
            _validatableEntries.Add(_mobilePhoneNumber);
        }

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
            return !_validatableEntries.Any(a => !a.IsValid);
        }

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
                if (await _emailService.SendEmailInviteAsync(accountPID, accountKey, Email.Value, FirstName.Value, FirstName.Value, Password.Value, "Manager"))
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
                if (await _sMSService.SendTextInviteAsync(accountPID, accountKey, 0, MobilePhoneNumber.Value, accountName, FirstName.Value, Email.Value, Password.Value, "Manager"))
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

        private async Task LoadManagerAsync(string managerId)
        {
            if (App.IsConnected)
            {
                await GetManagerAsync(managerId);
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        public bool ValidateEmail(string email)
        {
            // If email is null or empty , return false
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            return CommonData.EmailRegex.IsMatch(email);
        }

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
                    UserRolesBeingEditedText = "Please enter a new first name, last name, email, password & mobile phone. This will Unmerge the manager from these roles:";
                    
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

        public string OldFirstName { get; set; }
        public string OldLastName { get; set; }
        public string OldLinkedPassword { get; set; }
        public string OldMobilePhone { get; set; }

        private async Task GetManagerAsync(string managerId)
        {
            try
            {
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                // user role
                string userRole = SettingHelper.AccountAuthData[0].UserRole;

                // administrator info
                long administratorPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                string accessingUserEmailAddress = SettingHelper.SessionData.Email;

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

                long managerID = TryConvert.ToInt64(managerId, 0);
                IsLoading = true;
                var result = await _managerService.GetManagerByIdAsync(accountPID, accountKey, managerID, accessingUserEmailAddress, accessingUserRole, accessingUserPID);
                IsLoading = false;
                if (result != null)
                {
                    OldEmailAddress = result.EmailAddress;
                    OldFirstName = result.FirstName;
                    OldLastName = result.LastName;
                    OldLinkedPassword = result.Password;
                    OldMobilePhone = result.MobilePhoneNumber;

                    Email.Value = result.EmailAddress;
                    ExistingEmailAddress = result.EmailAddress;
                    MobilePhoneNumber.Value = result.MobilePhoneNumber;
                    FirstName.Value = result.FirstName;
                    LastName.Value = result.LastName;
                    Password.Value = result.Password;
                    OldPassword = result.Password;
                    SelectedManagerID = result.ManagerID;
                    EmployeePermission = string.IsNullOrWhiteSpace(result.EmployeePermission) ? EmployeePermission : result.EmployeePermission;
                    TimeCardPermission = string.IsNullOrWhiteSpace(result.TimeCardPermission) ? TimeCardPermission : result.TimeCardPermission;

                    VerifyAccessDescription = "Verify access to email to modify personal info.";
                    IsPersonalFieldsEnabled = result.AllowPersonalEdit || (!string.IsNullOrWhiteSpace(result.EmailAddress) && App.VerifiedEmailEditPermission.ContainsKey(result.EmailAddress) && App.VerifiedEmailEditPermission[result.EmailAddress] > DateTime.UtcNow);
                    IsVerifyAccessUnlockButtonVisible = !IsPersonalFieldsEnabled;

                    if (!string.IsNullOrWhiteSpace(result.EmailAddress))
                    {
                        IsEditingSelf = result.EmailAddress?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower() ? true : false;
                    }

                    OtherRoles.Clear();
                    foreach (OtherRoleItem a in result.OtherRoles ?? new List<OtherRoleItem>())
                    {
                        OtherRoles.Add(a);
                    }

                    if (OtherRoles.Count > 0)
                    {
                        IsUserRoleAttenionVisible = true;
                        string roleTerm = OtherRoles.Count > 1 ? "roles" : "role";
                        RoleIsLockedText = $"This user is locked because the email address is being used in another role and or in a separate ZenlaNor account. To unlock, a code must be sent to {Email.Value}. Click “Unlock Now” to send the code.";
                        UserRolesBeingEditedText = $"This user is merged with {OtherRoles.Count} other {roleTerm}. These roles will be updated when saved.";
                        UserRolesBeingEditedTextBeforeUnlink = UserRolesBeingEditedText;
                    }
                    OtherRolesLoaded?.Invoke(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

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

                    // user role
                    string userRole = SettingHelper.AccountAuthData[0].UserRole;

                    // administrator info
                    long administratorPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                    string administratorUsername = SettingHelper.AccountAuthData[0].UserName;
                    string administratorEmailAddress = SettingHelper.SessionData.Email;

                    SELLATIXRole administratorRole = SELLATIXRole.Owner;
                    long administratorRolePID = 0;

                    if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        if (administratorPID > 0)
                        {
                            administratorRolePID = administratorPID;
                            administratorRole = SELLATIXRole.Administrator;
                        }
                        else
                        {
                            administratorRolePID = accountPID;
                            administratorRole = SELLATIXRole.Owner;
                        }
                    }
                    else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        administratorRolePID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                        administratorRole = SELLATIXRole.Manager;
                    }

                    // role being edited
                    string editedManagerID = "-1";
                    if (SelectedManagerID != null)
                    {
                        editedManagerID = SelectedManagerID;
                    }


                    //If validation sucess
                    if (Validate())
                    {
                        var _response = await _authenticationService.CheckEmailAvailibility(accountPID, accountKey, Email.Value, SELLATIXRole.Manager, Convert.ToInt64(editedManagerID), administratorEmailAddress, administratorRole, administratorRolePID, IsUnlinking, false);
                        if (_response.EmailValidationCode.ToString().ToLower() == EmailValidationCode.EmailAvailable.ToString().ToLower())
                        {
                            string confirmMessage = "";
                            if (_response.OtherRoles.Count > 0)
                            {
                                if (!IsEditMode || ExistingEmailAddress != Email.Value)
                                {
                                    string linkedUserMessage = "";
                                    foreach (OtherRoleItem a in OtherRoles)
                                    {
                                        if (a.IsCrossAccount)
                                        {
                                            string composedCompanyName = string.IsNullOrWhiteSpace(a.CompanyName) ? "another company" : a.CompanyName;
                                            linkedUserMessage = "• " + a.UserName + " (" + a.RoleText + " at " + composedCompanyName + ")";
                                        }
                                        else
                                        {
                                            linkedUserMessage = "• " + a.UserName + " (" + a.RoleText + ")";
                                        }
                                        confirmMessage = confirmMessage + linkedUserMessage + "\n";
                                    }
                                    foreach (OtherRoleItem a in _response.OtherRoles)
                                    {
                                        if (a.IsCrossAccount)
                                        {
                                            string composedCompanyName = string.IsNullOrWhiteSpace(a.CompanyName) ? "another company" : a.CompanyName;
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
                                    if (!await Application.Current.MainPage.DisplayAlert("", displayMessage, "Ok", "Cancel"))
                                    {
                                        return;
                                    }
                                }
                            }
                            await SaveManagerAsync();
                        }
                        else
                        {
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
                                        if (App.VerifiedEmailEditPermission.ContainsKey(Email.Value) && App.VerifiedEmailEditPermission[Email.Value] > DateTime.UtcNow)
                                        {
                                            string confirmMessage = "";
                                            if (_response.OtherRoles.Count > 0)
                                            {
                                                if (!IsEditMode || ExistingEmailAddress != Email.Value)
                                                {
                                                    if (!IsUserRoleAttenionVisible)
                                                    {
                                                        string linkedUserMessage = "";
                                                        foreach (OtherRoleItem a in OtherRoles)
                                                        {
                                                            if (a.IsCrossAccount)
                                                            {
                                                                string composedCompanyName = string.IsNullOrWhiteSpace(a.CompanyName) ? "another company" : a.CompanyName;
                                                                linkedUserMessage = "• " + a.UserName + " (" + a.RoleText + " at " + composedCompanyName + ")";
                                                            }
                                                            else
                                                            {
                                                                linkedUserMessage = "• " + a.UserName + " (" + a.RoleText + ")";
                                                            }
                                                            confirmMessage = confirmMessage + linkedUserMessage + "\n";
                                                        }
                                                        foreach (OtherRoleItem a in _response.OtherRoles)
                                                        {
                                                            if (a.IsCrossAccount)
                                                            {
                                                                string composedCompanyName = string.IsNullOrWhiteSpace(a.CompanyName) ? "another company" : a.CompanyName;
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
                                                        if (!await Application.Current.MainPage.DisplayAlert("", displayMessage, "Ok", "Cancel"))
                                                        {
                                                            return;
                                                        }
                                                    }
                                                }
                                            }
                                            await SaveManagerAsync();
                                        }
                                        else
                                        {
                                            OtherRoles.Clear();
                                            foreach (OtherRoleItem a in _response.OtherRoles)
                                            {
                                                OtherRoles.Add(a);
                                            }

                                            if (OtherRoles.Count > 0)
                                            {
                                                IsUserRoleAttenionVisible = true;
                                                string roleTerm = OtherRoles.Count > 1 ? "roles" : "role";
                                                RoleIsLockedText = $"This user is locked because the email address is being used in another role and or in a separate ZenlaNor account. To unlock, a code must be sent to {Email.Value}. Click “Unlock Now” to send the code.";
                                                UserRolesBeingEditedText = $"This user is merged with {OtherRoles.Count} other {roleTerm}. These roles will be updated when saved.";
                                                UserRolesBeingEditedTextBeforeUnlink = UserRolesBeingEditedText;
                                            }
                                            OtherRolesLoaded?.Invoke(this, new EventArgs());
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
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        private async Task SaveManagerAsync()
        {
            try
            {
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                if (SelectedManagerID == null)
                {
                    SelectedManagerID = "0";
                }

                var managerID = Convert.ToInt64(SelectedManagerID);
                IsLoading = true;
                var result = await _managerService.SaveManagerAsync(accountPID, accountKey, managerID, FirstName.Value, LastName.Value, Email.Value, Password.Value, EmployeePermission, TimeCardPermission, MobilePhoneNumber.Value, IsSendEmailInviteChecked, IsSendTextInviteChecked, IsPersonalFieldsEnabled, IsUnlinking, OldEmailAddress);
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
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task DeleteCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {

                    if (!await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to delete this record?", "Delete", "Cancel"))
                    {
                        return;
                    }

                    IsSaveEnabled = false;

                    long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                    IsLoading = true;
                    var result = await _managerService.DeleteManagerAsync(accountPID, accountKey, TryConvert.ToInt64(SelectedManagerID, -1), FirstName.Value, LastName.Value);
                    if (result)
                    {
                        SettingHelper.RefreshListItem = "True";
                        if (IsEditingSelf || Email.Value?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower())
                        {
                            IsLoading = true;
                            await _authenticationService.RefreshAppSettings(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password);
                            IsLoading = false;
                        }
                        DependencyService.Get<ICustomToast>().ShortAlert("Deleted successfully.");
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Unable to delete this item.", "Ok");
                    }
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        public async override Task<bool> BackCommandAssetCommand()
        {
            if (IsManagerEdit)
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
