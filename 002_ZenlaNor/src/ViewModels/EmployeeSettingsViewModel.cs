/*
 * Drives the add/edit employee form on top of the shared person-settings base class. The
 * constructor decides whether the signed-in user is editing their own record, then gives the base
 * a flag and a loader for an existing record. GetEmployeeAsync fetches the employee, keeps the
 * returned object as the record being edited, and copies its values into the form fields and the
 * department picker. SaveRecordAsync writes the form values back onto that same object, so fields
 * the page does not show keep their loaded values, and then sends it to the service. Deactivation
 * runs through the base delete flow via DeleteRecordAsync, activation through ActivateCommand, and
 * IsFreeToSaveAsync checks that the employee number is not already in use before a save.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Add or edit an employee: name, number, e-mail or user name, password, phone, department, invites
    /// and the merged-roles handling, loaded and saved through IEmployee.
    /// </summary>
    public class EmployeeSettingsViewModel : PersonSettingViewModel
    {
        /// <summary>
        /// Resolved from DependencyService in the constructor; it serves the load, save, activate,
        /// deactivate and employee-number check.
        /// </summary>
        private readonly IEmployee _employeeService;
        private readonly IDepartment _departmentService;
        /// <summary>
        /// Starts as an empty Employee so the visibility properties and the save path have an
        /// object even for a new employee. GetEmployeeAsync replaces it, and SaveRecordAsync
        /// mutates whichever instance is current.
        /// </summary>
        private Employee _currentEmployee = new Employee();
        private ValidatableObject<string> _employeeNumber;
        private List<Department> _departments = new List<Department>();
        private Department _selectedDepartment;
        /// <summary>
        /// The id returned with the loaded record; it stays null for a new employee, which makes
        /// SaveRecordAsync send "-1".
        /// </summary>
        private string _selectedEmployeeID;
        private bool _isEmployeeEdit;

        private Command _activateCommand;
        /// <summary>
        /// Created on first read and cached, so the binding always gets the same Command instance.
        /// </summary>
        public Command ActivateCommand => _activateCommand ?? (_activateCommand = new Command(async () => await ActivateCommandAssetCommandAsync()));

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

        /// <summary>
        /// Shown only for an existing record that is not the user's own and is active. For example,
        /// IsEditMode true, IsEditingSelf false and IsActive false hides this button and shows
        /// Activate.
        /// </summary>
        public bool IsDeactivateVisible => IsEditMode && !IsEditingSelf && _currentEmployee.IsActive;

        public bool IsActivateVisible => IsEditMode && !IsEditingSelf && !_currentEmployee.IsActive;

        /// <summary>
        /// The record being edited: the punch, overtime, break, PTO and pay-rate fields bind to it
        /// directly and are saved with it.
        /// </summary>
        public Employee CurrentEmployee => _currentEmployee;

        /// <summary>
        /// Index 0 is "Off"; the same "Off" string is the default SaveRecordAsync writes into
        /// switch fields the record leaves null.
        /// </summary>
        public List<string> OnOffChoices { get; } = new List<string> { "Off", "On" };

        public bool IsEmployeeEdit
        {
            get { return _isEmployeeEdit; }
            set { _isEmployeeEdit = value; OnPropertyChanged("IsEmployeeEdit"); }
        }

        /// <summary>
        /// Maps the base class's edited flag onto IsEmployeeEdit, so bindings on either name see
        /// the same value and change notification.
        /// </summary>
        public override bool IsEdited
        {
            get { return IsEmployeeEdit; }
            set { IsEmployeeEdit = value; }
        }

        /// <summary>
        /// IsDeactivateVisible depends on IsEditMode, so it is raised again whenever the mode
        /// changes.
        /// </summary>
        public override bool IsEditMode
        {
            get { return base.IsEditMode; }
            set { base.IsEditMode = value; OnPropertyChanged("IsDeactivateVisible"); }
        }

        /// <summary>
        /// Both dependent properties read IsEditingSelf and are raised again when it changes.
        /// </summary>
        public override bool IsEditingSelf
        {
            get { return base.IsEditingSelf; }
            set { base.IsEditingSelf = value; OnPropertyChanged("IsPermissionEditable"); OnPropertyChanged("IsDeactivateVisible"); }
        }

        protected override string RoleName => "Employee";

        protected override string InviteRole => "Employee";

        protected override SELLATIXRole EditedRole => SELLATIXRole.Employee;

        /// <summary>
        /// Read on each access, so after GetEmployeeAsync sets SelectedEmployeeID the base sees the
        /// loaded id; for a new employee it is null.
        /// </summary>
        protected override string EditedRecordID => SelectedEmployeeID;

        protected override bool AllowsEmployeeAccess => true;

        /// <summary>
        /// The Delete* texts feed the base class's delete flow, which for employees performs a
        /// deactivation rather than a removal.
        /// </summary>
        protected override string DeleteQuestion => "Are you sure you want to make this employee inactive?";

        protected override string DeleteButtonText => "Deactivate";

        protected override string DeletedText => "Employee is now inactive.";

        protected override string DeleteFailedText => "Unable to make this employee inactive.";

        public EmployeeSettingsViewModel(string employeeId, int activeEmployeeCount)
        {
            // Created here, before the base starts loading, so GetEmployeeAsync can assign
            // EmployeeNumber.Value.
            _employeeNumber = new ValidatableObject<string>();
            ActiveEmployeeCount = activeEmployeeCount;

            _employeeService = DependencyService.Get<IEmployee>();
            _departmentService = DependencyService.Get<IDepartment>();
            // An employee id opens the record for editing; null opens an empty form for a new
            // employee. Employees opening their own settings pass their own id.
            IsEditingSelf = employeeId != null && employeeId == SettingHelper.AccountAuthData[0].fldEmployeePID.ToString()
                && !SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower())
                && !SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower());
            // IsEditingSelf, set just above, is true only when the id equals the signed-in
            // employee's PID and the role string contains neither "admin" nor "manager". For
            // example, id "42" with PID 42 and a plain employee role gives true. A blank or
            // whitespace id opens a new record; the lambda defers loading until the base calls it.
            OpenRecord(!string.IsNullOrWhiteSpace(employeeId), () => GetEmployeeAsync(employeeId));
        }

        protected override void AddEmailValidations()
        {
            // Employees may sign in with a user name, so only a value is required.
            Email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = $"Email address or user name is required." });
        }

        protected override void PrepareNewRecord()
        {
            // No department id exists for a new employee, so the picker is filled without a
            // selection.
            LoadDepartmentsAsync(null);
        }

        private async Task GetEmployeeAsync(string employeeId)
        {
            try
            {
                // Convert.ToInt64 throws on a non-numeric account id; the catch below reports the
                // exception through ReportCrashAsync.
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                // administrator info
                string accessingUserEmailAddress = SettingHelper.SessionData.Email;
                var (accessingUserRole, accessingUserPID) = GetAccessingUser(accountPID);

                // A non-numeric id falls back to 0 rather than throwing.
                long employeeID = TryConvert.ToInt64(employeeId, 0);
                long managerID = SettingHelper.AccountAuthData[0].fldManagerPID;
                IsLoading = true;
                var result = await _employeeService.GetEmployeeByIdAsync(accountPID, accountKey, managerID, employeeID, accessingUserEmailAddress, accessingUserRole, accessingUserPID);
                IsLoading = false;
                // A null result leaves the form empty and _currentEmployee as the blank instance
                // from construction.
                if (result != null)
                {
                    _currentEmployee = result;
                    // The object itself is replaced, so bindings to CurrentEmployee and to the two
                    // IsActive-based buttons must be told to re-read.
                    OnPropertyChanged(nameof(CurrentEmployee));
                    OnPropertyChanged(nameof(IsDeactivateVisible));
                    OnPropertyChanged(nameof(IsActivateVisible));
                    EmployeeNumber.Value = result.EmployeeNumber;
                    ShowPersonalFields(result.EmailAddress, result.FirstName, result.LastName, result.Password, result.MobilePhoneNumber);
                    SelectedEmployeeID = result.EmployeeID;
                    // The department picker is hidden when editing self, so its list is fetched
                    // only in the other case.
                    if (!IsEditingSelf)
                    {
                        await LoadDepartmentsAsync(result.DefaultDepartmentID);
                    }

                    ShowPersonalEditAccess(result.AllowPersonalEdit, result.EmailAddress);

                    // A null role list is passed on as an empty list.
                    ShowOtherRoles(result.OtherRoles ?? new List<OtherRoleItem>());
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
        /// The ids and user name read here belong to the signed-in user and are sent as the acting
        /// user, not as the edited employee.
        /// </summary>
        protected override async Task<bool> SaveRecordAsync(long accountPID, string accountKey)
        {
            long employeeID = SettingHelper.AccountAuthData[0].fldEmployeePID;
            long managerID = SettingHelper.AccountAuthData[0].fldManagerPID;
            long additionalAdminID = SettingHelper.AccountAuthData[0].fldAdditionalAdminPID;
            string userName = SettingHelper.AccountAuthData[0].UserName;

            // Fields this page does not show keep the values loaded with the record; a new
            // employee ("-1") starts with the account's defaults.
            _currentEmployee.EmployeeID = SelectedEmployeeID ?? "-1";
            // Null form values become empty strings for the number and phone; a whitespace-only
            // phone is also cleared.
            _currentEmployee.EmployeeNumber = EmployeeNumber.Value ?? "";
            _currentEmployee.FirstName = FirstName.Value;
            _currentEmployee.LastName = LastName.Value;
            _currentEmployee.EmailAddress = Email.Value;
            _currentEmployee.Password = Password.Value;
            _currentEmployee.MobilePhoneNumber = string.IsNullOrWhiteSpace(MobilePhoneNumber.Value) ? "" : MobilePhoneNumber.Value;
            // Precedence is the picked department, then the loaded value, then "0". For example, a
            // new employee with nothing picked is saved with "0".
            _currentEmployee.DefaultDepartmentID = SelectedDepartment?.DepartmentID ?? _currentEmployee.DefaultDepartmentID ?? "0";
            _currentEmployee.LocalGMT = _currentEmployee.LocalGMT ?? SettingHelper.EmployeeLocalGMT;
            // A record without a manager takes the signed-in manager's PID when it is positive;
            // with fldManagerPID 0 it gets "0".
            _currentEmployee.ManagerID = _currentEmployee.ManagerID ?? (managerID > 0 ? managerID.ToString() : "0");
            _currentEmployee.AllowJobSelection = _currentEmployee.AllowJobSelection ?? "Off";
            _currentEmployee.EmployeeDepartmentTransfering = _currentEmployee.EmployeeDepartmentTransfering ?? "Off";
            _currentEmployee.IsSendEmailInviteChecked = IsSendEmailInviteChecked;
            _currentEmployee.IsSendTextInviteChecked = IsSendTextInviteChecked;

            IsLoading = true;
            // The service's bool is the method's result. IsPersonalFieldsEnabled, IsUnlinking and
            // OldEmailAddress come from the base class's personal-access state.
            return await _employeeService.SaveEmployeeAsync(accountPID, accountKey, _currentEmployee, employeeID, managerID, additionalAdminID, userName, IsSendEmailInviteChecked, IsSendTextInviteChecked, IsPersonalFieldsEnabled, IsUnlinking, OldEmailAddress);
        }

        private async Task ActivateCommandAssetCommandAsync()
        {
            try
            {
                // Checked before any state is changed, so an offline tap leaves the save button
                // and loading flag untouched.
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                // Save stays disabled while the request runs; the finally block re-enables it on
                // every path, including errors.
                IsSaveEnabled = false;
                IsLoading = true;
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                // Any non-null response counts as success. The name is sent as "Last, First", and
                // an unparsable id is sent as -1.
                var result = await _employeeService.SetEmployeeActiveAsync(accountPID, accountKey, TryConvert.ToInt64(SelectedEmployeeID, -1),
                    $"{LastName.Value}, {FirstName.Value}", SettingHelper.AccountAuthData[0].fldManagerPID,
                    SettingHelper.AccountAuthData[0].fldAdditionalAdminPID, SettingHelper.AccountAuthData[0].UserName) != null;
                IsLoading = false;
                if (result)
                {
                    // The flag makes the list page reload when it reappears after this modal
                    // closes.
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
                // Exceptions are only tracked; the user sees no alert here.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
                IsSaveEnabled = true;
            }
        }

        /// <summary>
        /// Takes the same arguments as activation, and likewise treats a non-null response as
        /// success.
        /// </summary>
        protected override async Task<bool> DeleteRecordAsync(long accountPID, string accountKey)
        {
            // Employees are never deleted: they are made inactive and stay in the inactive list.
            return await _employeeService.SetEmployeeInactiveAsync(accountPID, accountKey, TryConvert.ToInt64(SelectedEmployeeID, -1),
                $"{LastName.Value}, {FirstName.Value}", SettingHelper.AccountAuthData[0].fldManagerPID,
                SettingHelper.AccountAuthData[0].fldAdditionalAdminPID, SettingHelper.AccountAuthData[0].UserName) != null;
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
                // A null response or missing list yields an empty picker instead of a null list.
                Departments = result?.DepartmentList ?? new List<Department>();
                // SelectedDepartment ends up null when the id is null or matches no department.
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
        protected override async Task<bool> IsFreeToSaveAsync(long accountPID, string editedEmployeeID)
        {
            // A blank number skips the service call and never blocks the save.
            if (string.IsNullOrWhiteSpace(EmployeeNumber.Value))
            {
                return true;
            }

            // The edited employee's id is sent along with the number.
            if (await _employeeService.CheckEmployeeNumberExist(accountPID, editedEmployeeID, EmployeeNumber.Value))
            {
                // Shown with the validation messages by the caller.
                EmployeeNumber.IsValid = false;
                // _errors is the base class's message list, shown by the caller.
                _errors.Add("This employee number is already in use.");
                return false;
            }
            return true;
        }
    }
}
