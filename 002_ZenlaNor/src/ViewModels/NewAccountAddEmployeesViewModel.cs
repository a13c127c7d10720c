/*
 * Drives a form for entering new employees one at a time. Each input is a ValidatableObject bound
 * to the view, and Validate runs their rules. The save commands copy the field values onto
 * CurrentEmployee, check the employee number and email with the employee and authentication
 * services, and then send the record. Employees holds every record entered in this session; after
 * a save the form moves to the following record or appends a blank one, so the last item is
 * normally the form being typed. Email checks can report other roles that share the address, which
 * the user either confirms in an alert or unlocks through a verify popup whose callback is
 * CheckEmailAccessValidation. Account id and key are read from SettingHelper.AccountAuthData[0] in
 * the constructor, so that data must be loaded before the view model is built.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;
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
    public class NewAccountAddEmployeesViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Holds the first error message of each entry that failed during the latest Validate call;
        /// it is cleared at the start of every call and joined with newlines for the alerts.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Entries that Validate checks, filled once by AddValidations. Employee number and time
        /// zone are not in this list, so their values never block a save through rules.
        /// </summary>
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();

        private readonly IEmployee _employeeService;
        private readonly IAuthentication _authenticationService;
        /// <summary>
        /// The record the form is editing; after construction and after every successful save it is
        /// one of the items in Employees.
        /// </summary>
        private Employee _currentEmployee;

        /// <summary>
        /// These objects are created in InitializeProperties before AddValidations attaches rules
        /// to them. Validate keeps checking those same instances, so an object assigned later
        /// through a property setter is not validated.
        /// </summary>
        private ValidatableObject<string> _employeeNumber;
        private ValidatableObject<string> _mobilePhoneNumber;
        private ValidatableObject<string> _firstName;
        private ValidatableObject<string> _lastName;
        private ValidatableObject<string> _email;
        private ValidatableObject<string> _password;

        private Command _saveAndDoneCommand;
        private Command _viewAddedListCommand;
        private Command _backToInviteCommand;
        private Command _saveAndNextCommand;
        private Command _addAnotherCommand;
        private Command _verifyEmailAccessCommand;
        private Command _unlinkCommand;

        /// <summary>
        /// Kept as the opposite of the verify button's visibility by the
        /// IsVerifyAccessUnlockButtonVisible setter.
        /// </summary>
        private bool _isUnlinkVisible;
        private string _unlinkText = "Unmerge";

        private bool _isUserRoleAttenionVisible;
        private bool _isVerifyAccessUnlockButtonVisible;

        private string _userRolesBeingEditedText;
        private bool _isUnlinking;
        private string _roleIsLockedText;
        private bool _shouldShowSaveAndPrev;
        private bool _shouldShowBackToInvite = true;
        private bool _isSendEmailInviteChecked = true;
        private bool _isSendTextInviteChecked = true;
        private bool _isDoneButtonVisible = true;
        private bool _isAddedCountVisible;
        private bool _isSaveIconVisible;
        private string _addedEmployeeCountText;
        private bool _hasUnsavedChanges;
        private bool _isEdit;
        private bool _isSaveEnabled;
        private bool _isEditingSelf;
        /// <summary>
        /// Default text next to the verify button; IsEmailAddressAvailableAsync replaces it when
        /// the email is in use and access must be proven.
        /// </summary>
        private string _verifyAccessDescription = "Verify access to email to modify personal info.";
        private ValidatableObject<string> _timeZone;
        /// <summary>
        /// Starts empty; the constructor adds the first blank employee, which also becomes
        /// CurrentEmployee.
        /// </summary>
        private ObservableCollection<Employee> _employees = new ObservableCollection<Employee>();
        private ObservableCollection<OtherRoleItem> _otherRoles = new ObservableCollection<OtherRoleItem>();
        private bool _isAddingFromEmployeeList;

        /// <summary>
        /// Read once in the constructor and used by the employee-number and email availability
        /// checks.
        /// </summary>
        private long _accountId;
        private string _accountKey;

        #endregion

        #region Properties

        public Employee CurrentEmployee
        {
            get => _currentEmployee;
            set
            {
                _currentEmployee = value;
                OnPropertyChanged(nameof(CurrentEmployee));
            }
        }

        public ObservableCollection<Employee> Employees
        {
            get => _employees;
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }

        public ValidatableObject<string> EmployeeNumber
        {
            get => _employeeNumber;
            set
            {
                _employeeNumber = value;
                OnPropertyChanged(nameof(EmployeeNumber));
            }
        }

        public ValidatableObject<string> MobilePhoneNumber
        {
            get => _mobilePhoneNumber;
            set
            {
                _mobilePhoneNumber = value;
                OnPropertyChanged(nameof(MobilePhoneNumber));
            }
        }

        public ValidatableObject<string> FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                OnPropertyChanged(nameof(FirstName));
            }
        }

        public ValidatableObject<string> LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                OnPropertyChanged(nameof(LastName));
            }
        }

        public ValidatableObject<string> Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public ValidatableObject<string> Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Each command is created on first read and cached, so the view always binds the same
        /// instance. Command takes an Action, so each async lambda runs as async void and the
        /// command does not wait for it; an exception not caught inside the called method is not
        /// returned to the caller.
        /// </summary>
        public Command SaveAndDoneCommand => _saveAndDoneCommand ?? (_saveAndDoneCommand = new Command(async () => await SaveAndDone()));
        public Command ViewAddedListCommand => _viewAddedListCommand ?? (_viewAddedListCommand = new Command(async () => await ViewAddedEmployees()));
        public Command BackToInviteCommand => _backToInviteCommand ?? (_backToInviteCommand = new Command(async () => await OnBack()));
        public Command SaveAndNextCommand => _saveAndNextCommand ?? (_saveAndNextCommand = new Command(async () => await SaveAndNext()));
        public Command AddAnotherCommand => _addAnotherCommand ?? (_addAnotherCommand = new Command(async () => await AddAnotherEmployee()));
        /// <summary>
        /// Reads the account id and key from SettingHelper when tapped and opens the popup for the
        /// email currently typed, handing it a callback to run once access is verified.
        /// </summary>
        public Command VerifyEmailAccessCommand => _verifyEmailAccessCommand ?? (_verifyEmailAccessCommand = new Command(async () =>
        {
            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            await PopupNavigation.Instance.PushAsync(new VerifyEmailAccessPopup(accountId, accountKey,
                Email.Value, () =>
                {
                    // CheckEmailAccessValidation moves its own work onto the main thread, so the
                    // popup may call this from any thread.
                    CheckEmailAccessValidation(); //will validate task on main thread
                }), animate: false);
        }));

        public Command UnlinkCommand => _unlinkCommand ?? (_unlinkCommand = new Command(() =>
        {
            Unlink();
        }));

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
        /// Plain property without change notification. IsEmailAddressAvailableAsync copies
        /// UserRolesBeingEditedText into it, and SaveAndNext clears it.
        /// </summary>
        public string UserRolesBeingEditedTextBeforeUnlink { get; set; }

        public bool IsUnlinkVisible
        {
            get => _isUnlinkVisible;
            set
            {
                _isUnlinkVisible = value;
                OnPropertyChanged(nameof(IsUnlinkVisible));
            }
        }

        public string UnlinkText
        {
            get => _unlinkText;
            set
            {
                _unlinkText = value;
                OnPropertyChanged(nameof(UnlinkText));
            }
        }

        public bool IsUserRoleAttenionVisible
        {
            get => _isUserRoleAttenionVisible;
            set
            {
                _isUserRoleAttenionVisible = value;
                OnPropertyChanged(nameof(IsUserRoleAttenionVisible));
            }
        }

        /// <summary>
        /// The setter also sets IsUnlinkVisible to the opposite value, so the verify button and the
        /// unlink control are not shown together; the IsUnlinkVisible notification is raised before
        /// this property's own.
        /// </summary>
        public bool IsVerifyAccessUnlockButtonVisible
        {
            get => _isVerifyAccessUnlockButtonVisible;
            set
            {
                _isVerifyAccessUnlockButtonVisible = value;
                IsUnlinkVisible = !value; //Opposite
                OnPropertyChanged(nameof(IsVerifyAccessUnlockButtonVisible));
            }
        }

        public string UserRolesBeingEditedText
        {
            get => _userRolesBeingEditedText;
            set
            {
                _userRolesBeingEditedText = value;
                OnPropertyChanged(nameof(UserRolesBeingEditedText));
            }
        }

        public bool IsUnlinking
        {
            get => _isUnlinking;
            set
            {
                _isUnlinking = value;
                OnPropertyChanged(nameof(IsUnlinking));
            }
        }

        public string RoleIsLockedText
        {
            get => _roleIsLockedText;
            set
            {
                _roleIsLockedText = value;
                OnPropertyChanged(nameof(RoleIsLockedText));
            }
        }

        public bool ShouldShowSaveAndPrev
        {
            get => _shouldShowSaveAndPrev;
            set
            {
                _shouldShowSaveAndPrev = value;
                OnPropertyChanged(nameof(ShouldShowSaveAndPrev));
            }
        }

        public bool ShouldShowBackToInvite
        {
            get => _shouldShowBackToInvite;
            set
            {
                _shouldShowBackToInvite = value;
                OnPropertyChanged(nameof(ShouldShowBackToInvite));
            }
        }

        public bool IsSendEmailInviteChecked
        {
            get => _isSendEmailInviteChecked;
            set
            {
                _isSendEmailInviteChecked = value;
                OnPropertyChanged(nameof(IsSendEmailInviteChecked));
            }
        }

        public bool IsSendTextInviteChecked
        {
            get => _isSendTextInviteChecked;
            set
            {
                _isSendTextInviteChecked = value;
                OnPropertyChanged(nameof(IsSendTextInviteChecked));
            }
        }

        public bool IsDoneButtonVisible
        {
            get => _isDoneButtonVisible;
            set
            {
                _isDoneButtonVisible = value;
                OnPropertyChanged(nameof(IsDoneButtonVisible));
            }
        }

        public bool IsAddedCountVisible
        {
            get => _isAddedCountVisible;
            set
            {
                _isAddedCountVisible = value;
                OnPropertyChanged(nameof(IsAddedCountVisible));
            }
        }

        public bool IsSaveIconVisible
        {
            get => _isSaveIconVisible;
            set
            {
                _isSaveIconVisible = value;
                OnPropertyChanged(nameof(IsSaveIconVisible));
            }
        }

        public string AddedEmployeeCountText
        {
            get => _addedEmployeeCountText;
            set
            {
                _addedEmployeeCountText = value;
                OnPropertyChanged(nameof(AddedEmployeeCountText));
            }
        }

        /// <summary>
        /// Read by OnBack to decide whether to ask before closing the page.
        /// </summary>
        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            set
            {
                _hasUnsavedChanges = value;
                OnPropertyChanged(nameof(HasUnsavedChanges));
            }
        }

        public bool IsEdit
        {
            get => _isEdit;
            set
            {
                _isEdit = value;
                OnPropertyChanged(nameof(IsEdit));
            }
        }

        public bool IsSaveEnabled
        {
            get => _isSaveEnabled;
            set
            {
                _isSaveEnabled = value;
                OnPropertyChanged(nameof(IsSaveEnabled));
            }
        }

        /// <summary>
        /// When true, SaveEmployeeAsync refreshes the app settings after a save even if the email
        /// differs from the session email.
        /// </summary>
        public bool IsEditingSelf
        {
            get => _isEditingSelf;
            set
            {
                _isEditingSelf = value;
                OnPropertyChanged(nameof(IsEditingSelf));
            }
        }

        public string VerifyAccessDescription
        {
            get => _verifyAccessDescription;
            set
            {
                _verifyAccessDescription = value;
                OnPropertyChanged(nameof(VerifyAccessDescription));
            }
        }

        /// <summary>
        /// EmailValidationFailed is raised by IsEmailAddressAvailableAsync for most rejected
        /// emails, OtherRolesLoaded after it refills OtherRoles, and SaveAndNextClicked once
        /// SaveAndNext has moved to the next record.
        /// </summary>
        public event EventHandler<EventArgs> EmailValidationFailed;
        public event EventHandler<EventArgs> OtherRolesLoaded;
        public event EventHandler<EventArgs> SaveAndNextClicked;
        public ValidatableObject<string> TimeZone
        {
            get => _timeZone;
            set
            {
                _timeZone = value;
                OnPropertyChanged(nameof(TimeZone));
            }
        }

        /// <summary>
        /// When true, SaveAndDone and OnBack close the modal and set SettingHelper.RefreshListItem;
        /// when false, SaveAndDone opens the instructions page instead.
        /// </summary>
        public bool IsAddingFromEmployeeList
        {
            get => _isAddingFromEmployeeList;
            set
            {
                _isAddingFromEmployeeList = value;
                OnPropertyChanged(nameof(IsAddingFromEmployeeList));
            }
        }

        #endregion

        /// <summary>
        /// The order matters: InitializeProperties must create the field objects before
        /// AddValidations adds rules to them, and the time zone can only be set after _timeZone
        /// exists.
        /// </summary>
        public NewAccountAddEmployeesViewModel(bool isAddingFromEmployeeList = false) : base()
        {
            IsAddingFromEmployeeList = isAddingFromEmployeeList;
            _employeeService = DependencyService.Get<IEmployee>();
            _authenticationService = DependencyService.Get<IAuthentication>();
            _accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            _accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

            // Save methods set this false while they run and restore it in their finally blocks;
            // it starts enabled.
            IsSaveEnabled = true;

            InitializeProperties();
            AddValidations();

            // CurrentEmployee and the first item of Employees are the same instance, so edits
            // copied onto CurrentEmployee show in the list.
            CurrentEmployee = new Employee();
            Employees.Add(CurrentEmployee);

            var timeZoneOffsetFromUTC = DateTimeOffset.Now.Offset;
            // Only the whole hours of the local offset are passed, as a string: an offset of
            // +05:30 gives "5" and one of -03:30 gives "-3", because TimeSpan.Hours drops the
            // minutes and keeps the sign.
            TimeZone.Value = CommonData.GetTimeZoneFromValue(timeZoneOffsetFromUTC.Hours.ToString());
        }

        #region Validation Methods

        /// <summary>
        /// Assigns the fields directly without raising PropertyChanged, which is enough because it
        /// runs in the constructor before the view binds.
        /// </summary>
        private void InitializeProperties()
        {
            _timeZone = new ValidatableObject<string>();
            _employeeNumber = new ValidatableObject<string>();
            _mobilePhoneNumber = new ValidatableObject<string>();
            _firstName = new ValidatableObject<string>();
            _lastName = new ValidatableObject<string>();
            _email = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
        }

        /// <summary>
        /// First and last names are required and limited to 30 characters, email is required,
        /// password is required with at least 4 characters, and the phone number has only the phone
        /// rule.
        /// </summary>
        private void AddValidations()
        {
            _firstName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "First name is required"
            });

            _firstName.Validations.Add(new StringLengthRule<string>
            {
                ValidationMessage = "First name should not exceed 30 characters.",
                Length = 30
            });

            _lastName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Last name is required"
            });
            _lastName.Validations.Add(new StringLengthRule<string>
            {
                ValidationMessage = "Last name should not exceed 30 characters.",
                Length = 30
            });

            _email.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Email address or user name is required."
            });

            _password.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Password is required."
            });

            _password.Validations.Add(new StringMinimumLengthRule<string>
            {
                ValidationMessage = "Password must be at least 4 characters.",
                Length = 4
            });

            _mobilePhoneNumber.Validations.Add(new PhoneRule<string>
            {
                ValidationMessage = "Phone number is invalid."
            });


            // The order of this list is the order in which messages appear in the validation
            // alert.
            _validatableEntries.Add(_firstName);
            _validatableEntries.Add(_lastName);
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_password);
            _validatableEntries.Add(_mobilePhoneNumber);
        }

        /// <summary>
        /// Every entry is validated, with no early stop, so one alert can show all problems at
        /// once. If first name and email fail and the rest pass, _errors holds two messages, first
        /// name's then email's, and the method returns false. The result is read from each entry's
        /// IsValid after validation.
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

            return !_validatableEntries.Any(a => a.IsValid == false);
        }

        #endregion

        /// <summary>
        /// Validates the form and, if it passes, copies the field values onto CurrentEmployee in
        /// memory only; the service is not called. Used by AddAnotherEmployee. Returns false after
        /// showing the error alert, or after logging an exception to App Center.
        /// </summary>
        private async Task<bool> SaveEmployee()
        {
            try
            {
                if (!Validate())
                {
                    await Application.Current.MainPage.DisplayAlert("", $"{string.Join("\n", _errors)}", "Ok");
                    return false;
                }

                // Only these eight values are copied; time zone and the defaults set in
                // SaveEmployeeAsync are left as they are on the record.
                CurrentEmployee.EmployeeNumber = EmployeeNumber.Value;
                CurrentEmployee.MobilePhoneNumber = MobilePhoneNumber.Value;
                CurrentEmployee.FirstName = FirstName.Value;
                CurrentEmployee.LastName = LastName.Value;
                CurrentEmployee.EmailAddress = Email.Value;
                CurrentEmployee.Password = Password.Value;
                CurrentEmployee.IsSendEmailInviteChecked = IsSendEmailInviteChecked;
                CurrentEmployee.IsSendTextInviteChecked = IsSendTextInviteChecked;

                return true;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Sends CurrentEmployee to the employee service. It returns false without any alert when
        /// offline, so SaveAndDone and SaveAndNext check connectivity themselves before calling it.
        /// The caller ids, user name and key are read from SettingHelper.AccountAuthData[0] on each
        /// call.
        /// </summary>
        private async Task<bool> SaveEmployeeAsync()
        {
            if (!App.IsConnected)
            {
                return false;
            }

            try
            {
                long accountID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                long employeeID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                long managerID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                long additionalAdminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                string myusername = SettingHelper.AccountAuthData[0].UserName;
                string accessKey = SettingHelper.AccountAuthData[0].fldAccountKey;


                // An empty or null employee number is sent as "". The phone number below uses
                // IsNullOrWhiteSpace, so a phone value of spaces only also becomes "", while an
                // employee number of spaces is sent unchanged.
                CurrentEmployee.EmployeeNumber = string.IsNullOrEmpty(EmployeeNumber.Value) ? "" : EmployeeNumber.Value;
                CurrentEmployee.FirstName = FirstName.Value;
                CurrentEmployee.LastName = LastName.Value;
                CurrentEmployee.EmailAddress = Email.Value;
                CurrentEmployee.Password = Password.Value;
                CurrentEmployee.IsSendEmailInviteChecked = IsSendEmailInviteChecked;
                CurrentEmployee.IsSendTextInviteChecked = IsSendTextInviteChecked;
                // The same "-1" id is passed to the employee-number and email checks; the
                // department, manager and the two "Off" settings are fixed values for every
                // employee saved here.
                CurrentEmployee.EmployeeID = "-1";

                CurrentEmployee.MobilePhoneNumber = string.IsNullOrWhiteSpace(MobilePhoneNumber.Value) ? "" : MobilePhoneNumber.Value;
                // Turns the time zone picked on the form into the value stored on the record
                // through CommonData.
                CurrentEmployee.LocalGMT = CommonData.GetTimeZonefromRegion(TimeZone.Value);
                CurrentEmployee.DefaultDepartmentID = "0";
                CurrentEmployee.ManagerID = "0";
                CurrentEmployee.AllowJobSelection = "Off";
                CurrentEmployee.EmployeeDepartmentTransfering = "Off";

                // IsLoading is set around the service call; if the call throws, the catch block
                // turns it back off.
                IsLoading = true;
                var isSaveSuccess = await _employeeService.SaveEmployeeAsync(accountID, accessKey, CurrentEmployee, employeeID, managerID, additionalAdminId, myusername, IsSendEmailInviteChecked, IsSendTextInviteChecked);
                IsLoading = false;

                if (isSaveSuccess)
                {
                    // A string flag, not a bool, set so that an employee list can know to reload.
                    SettingHelper.RefreshListItem = "True";
                    // Both emails are trimmed and lowercased, so values that differ only in case
                    // or surrounding spaces count as the same user and trigger a settings refresh.
                    if (IsEditingSelf || Email.Value?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower()) //only updates app settings when they edit themselves
                    {
                        IsLoading = true;
                        // While unlinking, the refresh uses the stored session credentials rather
                        // than the values in the form.
                        if (!IsUnlinking)
                        {
                            await _authenticationService.RefreshAppSettings(Email.Value, Password.Value);
                        }
                        else
                        {
                            await _authenticationService.RefreshAppSettings(SettingHelper.SessionData.Email, SettingHelper.SessionData.Password);
                        }
                        IsLoading = false;
                    }
                    return true;
                }
                else
                {
                    // A false result from the service shows an alert and returns false, so callers
                    // stay on the same record.
                    await Application.Current.MainPage.DisplayAlert("Save failed", "Save failed.", "Ok");
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Any exception turns off loading, is logged, and returns false without an alert.
                IsLoading = false;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Handles the Done button. A blank form after at least one saved record counts as success
        /// with nothing sent; a blank form as the only record asks for at least one employee;
        /// otherwise the form is validated, checked and saved as in SaveAndNext. On success it
        /// either closes the modal, when opened from the employee list, or opens the instructions
        /// page with the number of employees added.
        /// </summary>
        private async Task SaveAndDone()
        {
            try
            {
                if (!App.IsConnected)
                {
                    await Application.Current.MainPage.DisplayAlert("", "No internet connection. Please try again later.", "Ok");
                    return;
                }


                // Disabled before the first await so repeated taps do nothing; the finally block
                // enables it again even on an early return or an exception.
                IsSaveEnabled = false;
                bool success = false;
                // Only the four main fields decide whether the form is blank; an employee number
                // or phone number typed alone still counts as blank.
                if (Employees.Count > 1 &&
                    string.IsNullOrEmpty(FirstName.Value) &&
                    string.IsNullOrEmpty(LastName.Value) &&
                    string.IsNullOrEmpty(Email.Value) &&
                    string.IsNullOrEmpty(Password.Value)
               )
                {
                    success = true;
                }
                else
                {
                    if (Employees.Count == 1 &&
                        string.IsNullOrEmpty(FirstName.Value) &&
                        string.IsNullOrEmpty(LastName.Value) &&
                        string.IsNullOrEmpty(Email.Value) &&
                        string.IsNullOrEmpty(Password.Value)
                   )
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Please add at least one employee.", "Ok");
                        return;
                    }
                    // Each check shows its own alert or returns quietly; a false result ends the
                    // method with the form left as it is.
                    if (!await ValidateEntriesAsync())
                    {
                        return;
                    }

                    if (!await IsEmployeeNumberAvailableAsync(EmployeeNumber.Value))
                    {
                        return;
                    }

                    if (!await IsEmailAddressAvailableAsync(Email.Value))
                    {
                        return;
                    }

                    if (await SaveEmployeeAsync())
                    {
                        // If the saved record is not the last one, the form moves to the following
                        // record; otherwise a blank record is appended. With one record at index
                        // 0, 0 < 0 is false, so a second, blank record is added and becomes
                        // current.
                        int currentEmployeeIndex = Employees.IndexOf(CurrentEmployee);
                        if (currentEmployeeIndex < (Employees.Count - 1))
                        {
                            Employee nextEmployee = Employees[currentEmployeeIndex + 1];
                            CurrentEmployee = nextEmployee;
                            UpdateViewModelFromSelectedEmployee();
                        }
                        else
                        {
                            Employee newEmployee = new Employee();
                            Employees.Add(newEmployee);
                            CurrentEmployee = newEmployee;
                            UpdateViewModelFromSelectedEmployee();
                        }
                        // The toast service is looked up through DependencyService on each use.
                        DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                        success = true;
                    }
                }

                if (success)
                {
                    if (IsAddingFromEmployeeList)
                    {
                        SettingHelper.RefreshListItem = "True";
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        // After the advance above, the form usually shows the blank trailing
                        // record, whose empty first name means it is not counted. With two saved
                        // employees and a blank third, Employees.Count is 3 and the page receives
                        // 2.
                        int numEmpNoInviteInstruct = string.IsNullOrWhiteSpace(FirstName.Value) ? Employees.Count - 1 : Employees.Count;
                        App.PushModalPage(new NewAccountInstructionsPage(false, numEmpNoInviteInstruct));
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsSaveEnabled = true;
            }
        }

        /// <summary>
        /// The popup is shown only when more than one record exists. It receives a new List holding
        /// the same Employee objects, so adding or removing items there does not change Employees,
        /// while edits to an Employee would.
        /// </summary>
        private async Task ViewAddedEmployees()
        {
            try
            {
                if (Employees.Count > 1)
                {
                    await PopupNavigation.Instance.PushAsync(new EmployeeListPopup(new List<Employee>(Employees)), false);
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Validates, checks the employee number and email, saves, and moves to the next record,
        /// without the blank-form handling of SaveAndDone. After a save it hides the back button,
        /// updates the added count, raises SaveAndNextClicked, clears the merged-role state and
        /// shows a toast.
        /// </summary>
        private async Task SaveAndNext()
        {
            try
            {
                if (!App.IsConnected)
                {
                    await Application.Current.MainPage.DisplayAlert("", "No internet connection. Please try again later.", "Ok");
                    return;
                }

                IsSaveEnabled = false;
                if (await ValidateEntriesAsync())
                {
                    if (!await IsEmployeeNumberAvailableAsync(EmployeeNumber.Value))
                    {
                        return;
                    }

                    if (!await IsEmailAddressAvailableAsync(Email.Value))
                    {
                        return;
                    }

                    if (await SaveEmployeeAsync())
                    {
                        int currentEmployeeIndex = Employees.IndexOf(CurrentEmployee);
                        if (currentEmployeeIndex < (Employees.Count - 1))
                        {
                            Employee nextEmployee = Employees[currentEmployeeIndex + 1];
                            CurrentEmployee = nextEmployee;
                            UpdateViewModelFromSelectedEmployee();
                        }
                        else
                        {
                            Employee newEmployee = new Employee();
                            Employees.Add(newEmployee);
                            CurrentEmployee = newEmployee;
                            UpdateViewModelFromSelectedEmployee();
                        }

                        ShouldShowBackToInvite = false;
                        IsAddedCountVisible = true;
                        // The blank current record is not counted: after the first save
                        // Employees.Count is 2, so the text is "+1".
                        AddedEmployeeCountText = $"+{Employees.Count - 1}";
                        SaveAndNextClicked?.Invoke(this, new EventArgs());
                        // Clears the roles found for the previous email so the next record starts
                        // without the merged-role notice.
                        OtherRoles.Clear();
                        IsUserRoleAttenionVisible = false;
                        UserRolesBeingEditedTextBeforeUnlink = "";
                        UserRolesBeingEditedText = "";
                        DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsSaveEnabled = true;
            }
        }

        //Returns true if All entries is valid, false otherwise
        private async Task<bool> ValidateEntriesAsync()
        {
            // Wraps Validate and shows all collected messages in one alert when any entry fails.
            if (!Validate())
            {
                await Application.Current.MainPage.DisplayAlert("", $"{string.Join("\n", _errors)}", "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A blank employee number counts as available without a service call. When offline, when
        /// the number is already used, or when the call throws, it returns false, which stops the
        /// save.
        /// </summary>
        private async Task<bool> IsEmployeeNumberAvailableAsync(string employeeNumber)
        {
            try
            {
                if(string.IsNullOrWhiteSpace(employeeNumber)) { return true; }
                if (!App.IsConnected)
                {
                    return false;
                }
                var employeeNumberExist = await _employeeService.CheckEmployeeNumberExist(_accountId, "-1", employeeNumber);
                if (employeeNumberExist)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Decides whether the typed email may be saved for a new employee. It works out the
        /// caller's own role and id, asks the authentication service, and then either confirms any
        /// other roles the address is linked to or marks the email invalid and reacts by result
        /// code. A false return stops the caller's save.
        /// </summary>
        private async Task<bool> IsEmailAddressAvailableAsync(string emailAddress)
        {
            try
            {
                if (!App.IsConnected)
                {
                    return false;
                }

                string myusername = SettingHelper.SessionData.Email;
                SELLATIXRole SELLATIXRole = SELLATIXRole.Owner;
                long userID = 0;
                string myusertype = SettingHelper.AccountAuthData[0].UserRole;

                // The role string is matched by a case-sensitive Contains against the lowercase
                // enum name, such as "admin". An admin with a positive additional-admin id is sent
                // as Administrator with that id, any other admin as Owner with the account id, and
                // a manager as Manager with the manager id; any other role keeps Owner with user
                // id 0.
                if (myusertype.Contains(Enums.UserRoles.Admin.ToString().ToLower()))
                {
                    if (Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID) > 0) //if Admin not owner
                    {
                        userID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                        SELLATIXRole = SELLATIXRole.Administrator;
                    }
                    else //IF owner
                    {
                        userID = _accountId;
                        SELLATIXRole = SELLATIXRole.Owner;
                    }

                }
                else if (myusertype.Contains(Enums.UserRoles.Manager.ToString().ToLower()))
                {
                    userID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                    SELLATIXRole = SELLATIXRole.Manager;


                }
                // Converted to the number -1 below and sent as the id of the employee being
                // checked.
                string IddString = "-1";

                var result = await _authenticationService.CheckEmailAvailibility(_accountId, _accountKey, Email.Value, SELLATIXRole.Employee, Convert.ToInt64(IddString), myusername, SELLATIXRole, userID, IsUnlinking, false);
                // Result codes are compared by their lowercase names rather than as enum values.
                if (result.EmailValidationCode.ToString().ToLower() == EmailValidationCode.EmailAvailable.ToString().ToLower())
                {
                    string otherRolesMessage = "";
                    // The confirmation lists roles already held in OtherRoles first, then those
                    // just returned, and counts both. With one held and two returned it reads "3
                    // other roles"; a total of exactly 1 uses "role". No confirmation is shown
                    // when the service returns no other roles.
                    if (result.OtherRoles.Count > 0)
                    {
                        string bullet = "";
                        foreach (OtherRoleItem role in OtherRoles) {
                            if (role.IsCrossAccount) {
                                // Roles in another account include the company name, or "another
                                // company" when the name is blank.
                                var companyName = string.IsNullOrWhiteSpace(role.CompanyName) ? "another company" : role.CompanyName;
                                bullet = "• " + role.UserName + " (" + role.RoleText + " at " + companyName + ")";
                            } else {
                                bullet = "• " + role.UserName + " (" + role.RoleText + ")";
                            }

                            otherRolesMessage = otherRolesMessage + bullet + "\n";
                        }

                        foreach (OtherRoleItem role in result.OtherRoles) {
                            if (role.IsCrossAccount) {
                                var companyName = string.IsNullOrWhiteSpace(role.CompanyName) ? "another company" : role.CompanyName;
                                bullet = "• " + role.UserName + " (" + role.RoleText + " at " + companyName + ")";
                            } else {
                                bullet = "• " + role.UserName + " (" + role.RoleText + ")";
                            }

                            otherRolesMessage = otherRolesMessage + bullet + "\n";
                        }

                        var roles = result.OtherRoles.Count + OtherRoles.Count > 1 ? "roles" : "role"; 
                        string message =
                            $"When saving this record, {result.OtherRoles.Count + OtherRoles.Count} other {roles} will be updated...{Environment.NewLine}{Environment.NewLine}" +
                            otherRolesMessage + Environment.NewLine +
                            $"Click OK to save and update the related {roles}.";

                        // Cancel returns false, which stops the save; OK lets it go ahead.
                        if (!await Application.Current.MainPage.DisplayAlert("", message, "Ok", "Cancel"))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    // For every rejected result the verify button is hidden, which shows the
                    // unlink control, and the email is marked invalid before the code is handled.
                    IsVerifyAccessUnlockButtonVisible = false;
                    Email.IsValid = false;
                    switch (result.EmailValidationCode)
                    {
                        case EmailValidationCode.NonEmpRoleRequiresEmail:
                            EmailValidationFailed?.Invoke(this, new EventArgs());
                            await Application.Current.MainPage.DisplayAlert("", result.ValidationMessage, "Ok");
                            return false;
                        case EmailValidationCode.EmailAlreadyInUse:
                            EmailValidationFailed?.Invoke(this, new EventArgs());
                            await Application.Current.MainPage.DisplayAlert("", result.ValidationMessage, "Ok");
                            return false;
                        case EmailValidationCode.EmailAlreadyInUseNeedAccess:
                            // If this exact email has a verification entry whose expiry is still
                            // later than UtcNow, access was already proven through the popup, so
                            // the save may go ahead after the same confirmation as above.
                            if (App.VerifiedEmailEditPermission.ContainsKey(Email.Value) && App.VerifiedEmailEditPermission[Email.Value] > DateTime.UtcNow)
                            {
                                string otherRolesMessage1 = "";
                                // The confirmation is skipped when the merged-role notice is
                                // already visible on the form.
                                if (result.OtherRoles.Count > 0 && !IsUserRoleAttenionVisible) {
                                    string bullet = "";
                                    foreach (OtherRoleItem role in OtherRoles) {
                                        if (role.IsCrossAccount) {
                                            var companyName = string.IsNullOrWhiteSpace(role.CompanyName) ? "another company" : role.CompanyName;
                                            bullet = "• " + role.UserName + " (" + role.RoleText + " at " + companyName + ")";
                                        } else {
                                            bullet = "• " + role.UserName + " (" + role.RoleText + ")";
                                        }

                                        otherRolesMessage1 = otherRolesMessage1 + bullet + "\n";
                                    }

                                    foreach (OtherRoleItem role in result.OtherRoles) {
                                        if (role.IsCrossAccount) {
                                            var companyName = string.IsNullOrWhiteSpace(role.CompanyName) ? "another company" : role.CompanyName;
                                            bullet = "• " + role.UserName + " (" + role.RoleText + " at " + companyName + ")";
                                        } else {
                                            bullet = "• " + role.UserName + " (" + role.RoleText + ")";
                                        }

                                        otherRolesMessage1 = otherRolesMessage1 + bullet + "\n";
                                    }

                                    var roles = result.OtherRoles.Count+OtherRoles.Count > 1 ? "roles" : "role";
                                    string message =
                                        $"When saving this record, {result.OtherRoles.Count + OtherRoles.Count} other {roles} will be updated...{Environment.NewLine}{Environment.NewLine}" +
                                        otherRolesMessage1 + Environment.NewLine +
                                        $"Click OK to save and update the related {roles}.";

                                    if (!await Application.Current.MainPage.DisplayAlert("", message, "Ok", "Cancel"))
                                    {
                                        return false;
                                    }
                                }
                                return true;
                            }
                            else
                            {
                                // Replaces the held roles with those just returned, so a later
                                // confirmation after verification lists them.
                                OtherRoles.Clear();
                                foreach (OtherRoleItem role in result.OtherRoles)
                                {
                                    OtherRoles.Add(role);
                                }


                                // With no returned roles, the lock and merged texts are left
                                // unchanged.
                                if (OtherRoles.Count > 0)
                                {
                                    IsUserRoleAttenionVisible = true;
                                    string roles = OtherRoles.Count > 1 ? "roles" : "role";
                                    RoleIsLockedText = "This user is locked because the email address is being used in another role and or in a separate ZenlaNor account. To unlock, a code must be sent to " + Email.Value + ". Click “Unlock Now” to send the code.";
                                    UserRolesBeingEditedText = $"This user is merged with {OtherRoles.Count} other {roles}. These roles will be updated when saved.";
                                    UserRolesBeingEditedTextBeforeUnlink = UserRolesBeingEditedText;
                                }

                                // Raised even when no roles were returned, followed by the failure
                                // event, before the verify button is shown and the alert blocks.
                                OtherRolesLoaded?.Invoke(this, new EventArgs());
                                EmailValidationFailed?.Invoke(this, new EventArgs());
                                VerifyAccessDescription = "Email already in use. Verify access.";
                                IsVerifyAccessUnlockButtonVisible = true;
                                await Application.Current.MainPage.DisplayAlert("", result.ValidationMessage, "Ok");
                                return false;
                            }

                        case EmailValidationCode.EmailRolesWouldIntersect:
                            EmailValidationFailed?.Invoke(this, new EventArgs());
                            await Application.Current.MainPage.DisplayAlert("", result.ValidationMessage, "Ok");
                            return false;

                    }

                    // Any other result code returns false with the email marked invalid and no
                    // alert.
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged to App Center and treated as an unavailable email.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }

        }

        /// <summary>
        /// Stores the form into CurrentEmployee in memory only, with no connectivity, number or
        /// email check, and starts a blank record. The count text is built before the blank record
        /// is added: with one record it shows "+1", and the list then holds two.
        /// </summary>
        private async Task AddAnotherEmployee()
        {
            if (!(await SaveEmployee())) { return; }
            IsAddedCountVisible = true;
            AddedEmployeeCountText = $"+{Employees.Count}";


            Employee newEmployee = new Employee();
             Employees.Add(newEmployee);
             CurrentEmployee = newEmployee;
             UpdateViewModelFromSelectedEmployee();

             // Hides the back-to-invite button and shows the save-and-previous control once more
             // than one record exists.
             ShouldShowBackToInvite = false;
             ShouldShowSaveAndPrev = true;
        }

        /// <summary>
        /// Loads CurrentEmployee's values into the form fields and invite checkboxes; it does
        /// nothing when CurrentEmployee is null. Time zone is not copied, so it keeps its current
        /// value, and setting Value does not run the validation rules.
        /// </summary>
        private void UpdateViewModelFromSelectedEmployee()
        {
            if (CurrentEmployee == null)
            {
                return;
            }

            EmployeeNumber.Value = CurrentEmployee.EmployeeNumber;
            MobilePhoneNumber.Value = CurrentEmployee.MobilePhoneNumber;
            FirstName.Value = CurrentEmployee.FirstName;
            LastName.Value = CurrentEmployee.LastName;
            Email.Value = CurrentEmployee.EmailAddress;
            Password.Value = CurrentEmployee.Password;
            IsSendEmailInviteChecked = CurrentEmployee.IsSendEmailInviteChecked;
            IsSendTextInviteChecked = CurrentEmployee.IsSendTextInviteChecked;
        }

        /// <summary>
        /// Marks each field valid without running any rules, which clears error states shown on the
        /// form.
        /// </summary>
        private void ResetValidations()
        {
            EmployeeNumber.IsValid = true;
            MobilePhoneNumber.IsValid = true;
            FirstName.IsValid = true;
            LastName.IsValid = true;
            Email.IsValid = true;
            Password.IsValid = true;
        }

        /// <summary>
        /// Runs on the main thread because the popup callback may arrive from another thread. If no
        /// unexpired verification exists for the email, nothing changes and the field stays
        /// invalid.
        /// </summary>
        public void CheckEmailAccessValidation() //called after verification of access to email
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (App.VerifiedEmailEditPermission.ContainsKey(Email.Value) && App.VerifiedEmailEditPermission[Email.Value] > DateTime.UtcNow)
                {
                    Email.IsValid = true;
                    IsVerifyAccessUnlockButtonVisible = false;
                }

            });
        }

        /// <summary>
        /// With unsaved changes the user must confirm; Cancel returns false and leaves the page
        /// open. Otherwise the modal is closed and true is returned, and
        /// SettingHelper.RefreshListItem is set only when the page was opened from the employee
        /// list.
        /// </summary>
        public async Task<bool> OnBack()
        {
            if (HasUnsavedChanges)
            {
                if (await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel"))
                {
                    if (IsAddingFromEmployeeList)
                    {
                        SettingHelper.RefreshListItem = "True";
                    }
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return true;
                }
                return false;
            }

            if (IsAddingFromEmployeeList)
            {
                SettingHelper.RefreshListItem = "True";
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {

                await Application.Current.MainPage.Navigation.PopModalAsync();
            }

            return true;
        }

        private void Unlink()
        {
        }

    }
}
