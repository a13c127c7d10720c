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
    /// Add or edit an employee: name, number, e-mail or user name, password, phone, department, invites
    /// and the merged-roles handling, loaded and saved through IEmployee.
    /// </summary>
    public class EmployeeSettingsViewModel : BaseViewModel
    {
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        private readonly List<string> _errors = new List<string>();
        private readonly IEmployee _employeeService;
        private readonly IDepartment _departmentService;
        private Employee _currentEmployee = new Employee();
        private ValidatableObject<string> _employeeNumber;
        private List<Department> _departments = new List<Department>();
        private Department _selectedDepartment;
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
        private string _selectedEmployeeID;
        private long _managerID;
        private bool _isSaveEnabled;
        private bool _isEmployeeEdit;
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
        private string _pageTitle = "Employee";
        private bool _isShowHide;
        private bool _isChangePasswordVisible;
        private bool _isCancelPasswordChangeVisible;
        private bool _isPasswordOptionsVisible;
        private bool _isPassword = true;
        private bool _isEditingSelf;

        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));

        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandAssetCommandAsync()));

        private Command _activateCommand;
        public Command ActivateCommand => _activateCommand ?? (_activateCommand = new Command(async () => await ActivateCommandAssetCommandAsync()));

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

        public string SelectedEmployeeID
        {
            get { return _selectedEmployeeID; }
            set { _selectedEmployeeID = value; OnPropertyChanged("SelectedEmployeeID"); }
        }

        public ValidatableObject<string> EmployeeNumber
        {
            get { return _employeeNumber; }
            set { _employeeNumber = value; OnPropertyChanged("EmployeeNumber"); }
        }

        /// <summary>
        /// The account's departments for the default-department picker.
        /// </summary>
        public List<Department> Departments
        {
            get { return _departments; }
            set { _departments = value; OnPropertyChanged("Departments"); }
        }

        public Department SelectedDepartment
        {
            get { return _selectedDepartment; }
            set { _selectedDepartment = value; OnPropertyChanged("SelectedDepartment"); }
        }

        /// <summary>
        /// Active employees when the page was opened; the list's seat check used it before opening
        /// an empty form.
        /// </summary>
        public int ActiveEmployeeCount { get; }

        /// <summary>
        /// An employee editing their own record sees neither the department nor the deactivate
        /// button.
        /// </summary>
        public bool IsPermissionEditable => !IsEditingSelf;

        public bool IsDeactivateVisible => IsEditMode && !IsEditingSelf && _currentEmployee.IsActive;

        public bool IsActivateVisible => IsEditMode && !IsEditingSelf && !_currentEmployee.IsActive;

        /// <summary>
        /// The record being edited: the punch, overtime, break, PTO and pay-rate fields bind to it
        /// directly and are saved with it.
        /// </summary>
        public Employee CurrentEmployee => _currentEmployee;

        public List<string> OnOffChoices { get; } = new List<string> { "Off", "On" };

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

        public bool IsEmployeeEdit
        {
            get { return _isEmployeeEdit; }
            set { _isEmployeeEdit = value; OnPropertyChanged("IsEmployeeEdit"); }
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { _isEditMode = value; OnPropertyChanged("IsEditMode"); OnPropertyChanged("IsUnlinkVisible"); OnPropertyChanged("IsDeactivateVisible"); }
        }

        public bool IsEditingSelf
        {
            get { return _isEditingSelf; }
            set { _isEditingSelf = value; OnPropertyChanged("IsEditingSelf"); OnPropertyChanged("IsPermissionEditable"); OnPropertyChanged("IsDeactivateVisible"); }
        }

        public string ExistingEmailAddress { get; set; }

        public event EventHandler<EventArgs> EmailValidationFailed;
        public event EventHandler<EventArgs> OtherRolesLoaded;


        public EmployeeSettingsViewModel(string employeeId, int activeEmployeeCount) : base(null)
        {
            _firstName = new ValidatableObject<string>();
            _lastName = new ValidatableObject<string>();
            _email = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            _mobilePhoneNumber = new ValidatableObject<string>();
            _employeeNumber = new ValidatableObject<string>();
            ActiveEmployeeCount = activeEmployeeCount;

            _emailService = DependencyService.Get<IEmail>();
            _sMSService = DependencyService.Get<ISMS>();
            _authenticationService = DependencyService.Get<IAuthentication>();

            AddValidations();
            IsSaveEnabled = true;
            _employeeService = DependencyService.Get<IEmployee>();
            _departmentService = DependencyService.Get<IDepartment>();
            // An employee id opens the record for editing; null opens an empty form for a new
            // employee. Employees opening their own settings pass their own id.
            IsEditingSelf = employeeId != null && employeeId == SettingHelper.AccountAuthData[0].fldEmployeePID.ToString()
                && !SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower())
                && !SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower());
            if (!string.IsNullOrWhiteSpace(employeeId))
            {
                PageTitle = "Edit Employee";
                IsEditMode = true;
                LoadEmployeeAsync(employeeId);
            }
            else
            {
                PageTitle = "Add Employee";
                LoadDepartmentsAsync(null);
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
            // Employees may sign in with a user name, so only a value is required.
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = $"Email address or user name is required." });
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
                if (await _emailService.SendEmailInviteAsync(accountPID, accountKey, Email.Value, FirstName.Value, FirstName.Value, Password.Value, "Employee"))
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
                if (await _sMSService.SendTextInviteAsync(accountPID, accountKey, 0, MobilePhoneNumber.Value, accountName, FirstName.Value, Email.Value, Password.Value, "Employee"))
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

        private async Task LoadEmployeeAsync(string employeeId)
        {
            if (App.IsConnected)
            {
                await GetEmployeeAsync(employeeId);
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
                    UserRolesBeingEditedText = "Please enter a new first name, last name, email, password & mobile phone. This will Unmerge the employee from these roles:";
                    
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

        private async Task GetEmployeeAsync(string employeeId)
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

                //If user is only an employee
                else
                {
                    accessingUserPID = SettingHelper.AccountAuthData[0].fldEmployeePID;
                    accessingUserRole = SELLATIXRole.Employee;
                }

                long employeeID = TryConvert.ToInt64(employeeId, 0);
                long managerID = SettingHelper.AccountAuthData[0].fldManagerPID;
                IsLoading = true;
                var result = await _employeeService.GetEmployeeByIdAsync(accountPID, accountKey, managerID, employeeID, accessingUserEmailAddress, accessingUserRole, accessingUserPID);
                IsLoading = false;
                if (result != null)
                {
                    _currentEmployee = result;
                    OnPropertyChanged(nameof(CurrentEmployee));
                    OnPropertyChanged(nameof(IsDeactivateVisible));
                    OnPropertyChanged(nameof(IsActivateVisible));
                    EmployeeNumber.Value = result.EmployeeNumber;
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
                    SelectedEmployeeID = result.EmployeeID;
                    if (!IsEditingSelf)
                    {
                        await LoadDepartmentsAsync(result.DefaultDepartmentID);
                    }

                    VerifyAccessDescription = "Verify access to email to modify personal info.";
                    IsPersonalFieldsEnabled = result.AllowPersonalEdit || (!string.IsNullOrWhiteSpace(result.EmailAddress) && App.VerifiedEmailEditPermission.ContainsKey(result.EmailAddress) && App.VerifiedEmailEditPermission[result.EmailAddress] > DateTime.UtcNow);
                    IsVerifyAccessUnlockButtonVisible = !IsPersonalFieldsEnabled;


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
                    else
                    {
                        administratorRolePID = SettingHelper.AccountAuthData[0].fldEmployeePID;
                        administratorRole = SELLATIXRole.Employee;
                    }

                    // role being edited
                    string editedEmployeeID = "-1";
                    if (SelectedEmployeeID != null)
                    {
                        editedEmployeeID = SelectedEmployeeID;
                    }


                    //If validation sucess
                    if (Validate() && await IsEmployeeNumberFreeAsync(accountPID, editedEmployeeID))
                    {
                        var _response = await _authenticationService.CheckEmailAvailibility(accountPID, accountKey, Email.Value, SELLATIXRole.Employee, Convert.ToInt64(editedEmployeeID), administratorEmailAddress, administratorRole, administratorRolePID, IsUnlinking, false);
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
                            await SaveEmployeeAsync();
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
                                            await SaveEmployeeAsync();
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

        private async Task SaveEmployeeAsync()
        {
            try
            {
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                long employeeID = SettingHelper.AccountAuthData[0].fldEmployeePID;
                long managerID = SettingHelper.AccountAuthData[0].fldManagerPID;
                long additionalAdminID = SettingHelper.AccountAuthData[0].fldAdditionalAdminPID;
                string userName = SettingHelper.AccountAuthData[0].UserName;

                // Fields this page does not show keep the values loaded with the record; a new
                // employee ("-1") starts with the account's defaults.
                _currentEmployee.EmployeeID = SelectedEmployeeID ?? "-1";
                _currentEmployee.EmployeeNumber = EmployeeNumber.Value ?? "";
                _currentEmployee.FirstName = FirstName.Value;
                _currentEmployee.LastName = LastName.Value;
                _currentEmployee.EmailAddress = Email.Value;
                _currentEmployee.Password = Password.Value;
                _currentEmployee.MobilePhoneNumber = string.IsNullOrWhiteSpace(MobilePhoneNumber.Value) ? "" : MobilePhoneNumber.Value;
                _currentEmployee.DefaultDepartmentID = SelectedDepartment?.DepartmentID ?? _currentEmployee.DefaultDepartmentID ?? "0";
                _currentEmployee.LocalGMT = _currentEmployee.LocalGMT ?? SettingHelper.EmployeeLocalGMT;
                _currentEmployee.ManagerID = _currentEmployee.ManagerID ?? (managerID > 0 ? managerID.ToString() : "0");
                _currentEmployee.AllowJobSelection = _currentEmployee.AllowJobSelection ?? "Off";
                _currentEmployee.EmployeeDepartmentTransfering = _currentEmployee.EmployeeDepartmentTransfering ?? "Off";
                _currentEmployee.IsSendEmailInviteChecked = IsSendEmailInviteChecked;
                _currentEmployee.IsSendTextInviteChecked = IsSendTextInviteChecked;

                IsLoading = true;
                var result = await _employeeService.SaveEmployeeAsync(accountPID, accountKey, _currentEmployee, employeeID, managerID, additionalAdminID, userName, IsSendEmailInviteChecked, IsSendTextInviteChecked, IsPersonalFieldsEnabled, IsUnlinking, OldEmailAddress);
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

        private async Task ActivateCommandAssetCommandAsync()
        {
            try
            {
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                IsSaveEnabled = false;
                IsLoading = true;
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var result = await _employeeService.SetEmployeeActiveAsync(accountPID, accountKey, TryConvert.ToInt64(SelectedEmployeeID, -1),
                    $"{LastName.Value}, {FirstName.Value}", SettingHelper.AccountAuthData[0].fldManagerPID,
                    SettingHelper.AccountAuthData[0].fldAdditionalAdminPID, SettingHelper.AccountAuthData[0].UserName) != null;
                IsLoading = false;
                if (result)
                {
                    SettingHelper.RefreshListItem = "True";
                    DependencyService.Get<ICustomToast>().ShortAlert("Employee is now active.");
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("", "Unable to make this employee active.", "Ok");
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        private async Task DeleteCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {

                    if (!await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to make this employee inactive?", "Deactivate", "Cancel"))
                    {
                        return;
                    }

                    IsSaveEnabled = false;

                    long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                    IsLoading = true;
                    // Employees are never deleted: they are made inactive and stay in the inactive list.
                    var result = await _employeeService.SetEmployeeInactiveAsync(accountPID, accountKey, TryConvert.ToInt64(SelectedEmployeeID, -1),
                        $"{LastName.Value}, {FirstName.Value}", SettingHelper.AccountAuthData[0].fldManagerPID,
                        SettingHelper.AccountAuthData[0].fldAdditionalAdminPID, SettingHelper.AccountAuthData[0].UserName) != null;
                    if (result)
                    {
                        SettingHelper.RefreshListItem = "True";
                        if (IsEditingSelf || Email.Value?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower())
                        {
                            IsLoading = true;
                            await _authenticationService.RefreshAppSettings(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password);
                            IsLoading = false;
                        }
                        DependencyService.Get<ICustomToast>().ShortAlert("Employee is now inactive.");
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Unable to make this employee inactive.", "Ok");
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
            if (IsEmployeeEdit)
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


        /// <summary>
        /// Fills the department picker and selects the employee's default department.
        /// </summary>
        private async Task LoadDepartmentsAsync(string defaultDepartmentId)
        {
            try
            {
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                // Filling the picker while loading is not an edit of the form.
                IsLoading = true;
                var result = await _departmentService.GetAllDepartmentsAsync(accountPID, accountKey);
                Departments = result?.DepartmentList ?? new List<Department>();
                SelectedDepartment = Departments.FirstOrDefault(d => d.DepartmentID == defaultDepartmentId);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// An employee number, when given, must not belong to another employee of the account.
        /// </summary>
        private async Task<bool> IsEmployeeNumberFreeAsync(long accountPID, string editedEmployeeID)
        {
            if (string.IsNullOrWhiteSpace(EmployeeNumber.Value))
            {
                return true;
            }

            if (await _employeeService.CheckEmployeeNumberExist(accountPID, editedEmployeeID, EmployeeNumber.Value))
            {
                // Shown with the validation messages by the caller.
                EmployeeNumber.IsValid = false;
                _errors.Add("This employee number is already in use.");
                return false;
            }
            return true;
        }
    }
}
