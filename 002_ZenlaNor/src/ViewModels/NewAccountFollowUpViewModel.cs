/*
 * Drives the follow-up screen shown after sign-up: it loads the account's settings, offers chip
 * choices for tracking purpose and employee count, and saves them back. The constructor builds the
 * chip lists and starts the settings load. That load fills the pay-period, timezone, credential
 * and company fields, which the later save sends back. Each of the three forward actions saves
 * first through SaveSettings and goes on only when it returns true. Next and Try As Employee then
 * create an employee record for the owner once, guarded by _isEmployeeRoleCreated, before opening
 * the instructions page. Account IDs are read from SettingHelper.AccountAuthData[0] at each use.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class NewAccountFollowUpViewModel : BaseViewModel
    {
        /// <summary>
        /// Services are resolved from DependencyService in the constructor and kept for the life of
        /// the view model.
        /// </summary>
        readonly IAccountSetting _accSettingService;
        readonly IEmployee _employeeService;
        readonly IAuthentication _authenticationService;
        /// <summary>
        /// Holds the first message of each failed entry from the latest Validate run; it is cleared
        /// at the start of every run and shown in the save alert.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Entries checked by Validate. Only AddFollowUpScreenValidations adds to this list, where
        /// it registers SignupPurpose; while the list is empty, Validate returns true.
        /// </summary>
        readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        /// <summary>
        /// Each command field is created on first access through its property below and then
        /// reused.
        /// </summary>
        Command _saveCommand;

        Command _laterCommand;

        Command _nextCommand;
        Command _tryAsEmloyeeCommand;
        Command _inviteImployeesCommand;
        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveSettings()));
        /// <summary>
        /// Later skips saving and goes straight to the dashboard with clearStack set.
        /// </summary>
        public Command LaterCommand => _laterCommand ?? (_laterCommand = new Command(() => App.PushModalPage(new DashboardPage(), new DashboardViewModel(isNewAccount: false), pushToStack: true, clearStack: true)));
        public Command NextCommand => _nextCommand ?? (_nextCommand = new Command(async () => await OnNextClicked()));
        public Command TryAsEmloyeeCommand => _tryAsEmloyeeCommand ?? (_tryAsEmloyeeCommand = new Command(async () => await OnTryAsEmployeeClicked()));
        public Command InviteImployeesCommand => _inviteImployeesCommand ?? (_inviteImployeesCommand = new Command(async () => await GoToInviteEmployeesPage()));

        ObservableCollection<Timezone> _timezones;
        public ObservableCollection<Timezone> Timezones
        {
            get { return _timezones; }
            set
            {
                _timezones = value;
                OnPropertyChanged(nameof(Timezones));
            }
        }
        string _timezone;
        public string Timezone
        {
            get { return _timezone; }
            set
            {
                _timezone = value;
                OnPropertyChanged(nameof(Timezone));
            }
        }
        /// <summary>
        /// Index into Timezones, which equals a Timezone's ID because InitTimezones numbers the
        /// entries by position.
        /// </summary>
        int _timezoneSelectedIndex;

        public int TimezoneSelectedIndex
        {
            get { return _timezoneSelectedIndex; }
            set
            {
                _timezoneSelectedIndex = value;
                OnPropertyChanged(nameof(TimezoneSelectedIndex));
            }
        }

        string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                _companyName = value;
                OnPropertyChanged(nameof(CompanyName));
            }
        }
        bool _isSaveEnabled;
        public bool IsSaveEnabled
        {
            get { return _isSaveEnabled; }
            set
            {
                _isSaveEnabled = value;
                OnPropertyChanged(nameof(IsSaveEnabled));
            }
        }

        ValidatableObject<string> _password;
        public ValidatableObject<string> Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        ValidatableObject<string> _signupPurpose;
        public ValidatableObject<string> SignupPurpose
        {
            get { return _signupPurpose; }
            set
            {
                _signupPurpose = value;
                OnPropertyChanged(nameof(SignupPurpose));
            }
        }
        ValidatableObject<string> _employeeCount;
        public ValidatableObject<string> EmployeeCount
        {
            get { return _employeeCount; }
            set
            {
                _employeeCount = value;
                OnPropertyChanged(nameof(EmployeeCount));
            }
        }

        ObservableCollection<SignupSurveyChoice> _signupPurposeChoices = new ObservableCollection<SignupSurveyChoice>();
        public ObservableCollection<SignupSurveyChoice> SignupPurposeChoices
        {
            get { return _signupPurposeChoices; }
            set
            {
                _signupPurposeChoices = value;
                OnPropertyChanged(nameof(SignupPurposeChoices));
            }
        }

        ObservableCollection<SignupSurveyChoice> _empCountRangeChoices = new ObservableCollection<SignupSurveyChoice>();
        public ObservableCollection<SignupSurveyChoice> EmpCountRangeChoices
        {
            get { return _empCountRangeChoices; }
            set
            {
                _empCountRangeChoices = value;
                OnPropertyChanged(nameof(EmpCountRangeChoices));
            }
        }

        bool _isEmployeeTrackingSelected;
        public bool IsEmployeeTrackingSelected
        {
            get => _isEmployeeTrackingSelected;
            set
            {
                _isEmployeeTrackingSelected = value;
                OnPropertyChanged(nameof(IsEmployeeTrackingSelected));
            }
        }

        bool _isJustMineTrackingSelected;
        public bool IsJustMineTrackingSelected
        {
            get => _isJustMineTrackingSelected;
            set
            {
                _isJustMineTrackingSelected = value;
                OnPropertyChanged(nameof(IsJustMineTrackingSelected));
            }
        }

        bool _isEmployeeCountSelected;
        public bool IsEmployeeCountSelected
        {
            get => _isEmployeeCountSelected;
            set
            {
                _isEmployeeCountSelected = value;
                OnPropertyChanged(nameof(IsEmployeeCountSelected));
            }
        }


        public string AccountKey { get; set; }


        /// <summary>
        /// Raw offset list from the settings load; InitTimezones turns it into Timezones.
        /// </summary>
        List<ListItem> _utcOffsets;
        /// <summary>
        /// LocalUTCOffsetId holds the raw offset value that is sent back on save and set on the new
        /// employee. LocalUTCOffset holds the display name looked up from it, which is matched
        /// against Timezones.
        /// </summary>
        public string LocalUTCOffsetId { get; set; }
        /// <summary>
        /// The pay-period and punch-rounding values are copied from the loaded settings and passed
        /// back to SaveSettingAsync; of them, only StartDay is changed here, by SaveSettings.
        /// </summary>
        public string PayPeriodType { get; set; }
        public string PayPeriodFirstStartDay { get; set; }
        public string PayPeriodSecondStartDay { get; set; }
        public string PayPeriodStartDate { get; set; }
        public string StartDay { get; set; }
        public string PunchRoundingId { get; set; }
        public string MyProperty { get; set; }
        public string Email { get; set; }
        public string PunchRounding { get; set; }
        public string PayPeriodFirstStartDayOfWorkWeek { get; set; }
        public string LocalUTCOffset { get; set; }
        public List<ListItem> UTCOffsets
        {
            get => _utcOffsets;
            set
            {
                // The notification fires only when a different list instance is assigned.
                if (_utcOffsets != value)
                {
                    _utcOffsets = value;
                    OnPropertyChanged(nameof(UTCOffsets));
                }
            }
        }
        /// <summary>
        /// Mobile number from the loaded settings, used only for the owner's employee record.
        /// </summary>
        string _accountMobilePhoneNumber;
        /// <summary>
        /// Set once the owner's employee record is saved, so repeated Next or Try As Employee taps
        /// don't create it again.
        /// </summary>
        bool _isEmployeeRoleCreated = false;
        /// <summary>
        /// The ValidatableObject fields must exist before GetAccountSettingsAsync runs, because it
        /// writes Password.Value. The load is started without being awaited, so the constructor
        /// returns at its first await and the loaded values arrive later through property-change
        /// notifications. Its exceptions are handled inside it.
        /// </summary>
        public NewAccountFollowUpViewModel() : base()
        {
            _accSettingService = DependencyService.Get<IAccountSetting>();
            _employeeService = DependencyService.Get<IEmployee>();
            _authenticationService = DependencyService.Get<IAuthentication>();

            _signupPurpose = new ValidatableObject<string>();
            _employeeCount = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            InitializeNewAccountQuestions();

            GetAccountSettingsAsync();
        }

        /// <summary>
        /// Resets SignupPurpose to a single not-empty rule and makes it the only entry that
        /// Validate checks, clearing earlier entries and errors.
        /// </summary>
        void AddFollowUpScreenValidations()
        {

            _signupPurpose.Validations.Clear();

            _signupPurpose.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please select how many employees." });



            _validatableEntries.Clear();
            _errors.Clear();

            _validatableEntries.Add(_signupPurpose);

        }
        /// <summary>
        /// Fills both chip lists. Each Init method appends, so a second call would duplicate the
        /// chips.
        /// </summary>
        void InitializeNewAccountQuestions()
        {
            InitEmployeeCount();
            InitSignupPurpose();
        }
        /// <summary>
        /// Four range chips. SetSurveyAnswers stores the selected chip's Text, such as "16-25", in
        /// EmployeeCount. Each chip carries the property name "EmployeeCount" as its
        /// QuestionIdentifier.
        /// </summary>
        void InitEmployeeCount()
        {

            EmpCountRangeChoices.Add(new SignupSurveyChoice
            {
                Text = "1-15",
                ChipCornerRadius = new Thickness(25, 25, 25, 25),
                QuestionIdentifier = nameof(EmployeeCount)
            });
            EmpCountRangeChoices.Add(new SignupSurveyChoice
            {
                Text = "16-25",
                ChipCornerRadius = new Thickness(25, 25, 25, 25),
                QuestionIdentifier = nameof(EmployeeCount)
            });
            EmpCountRangeChoices.Add(new SignupSurveyChoice
            {
                Text = "26-100",
                ChipCornerRadius = new Thickness(25, 25, 25, 25),
                QuestionIdentifier = nameof(EmployeeCount)
            });
            EmpCountRangeChoices.Add(new SignupSurveyChoice
            {
                Text = "101+",
                ChipCornerRadius = new Thickness(25, 25, 25, 25),
                QuestionIdentifier = nameof(EmployeeCount)
            });
        }

        /// <summary>
        /// Two purpose chips. Unlike the count chips, SetSurveyAnswers stores their BackendValue,
        /// so choosing "Just Mine" sends "Personal" and "My Employees" sends "Business".
        /// </summary>
        void InitSignupPurpose()
        {

            SignupPurposeChoices.Add(new SignupSurveyChoice
            {
                Text = "Just Mine",
                BackendValue = "Personal",
                ImageSource = "Employee",
                SelectedImage = "Employee_white",
                UnSelectedImage = "Employee",
                ChipCornerRadius = new Thickness(15, 15, 15, 15)
            });
            SignupPurposeChoices.Add(new SignupSurveyChoice
            {
                Text = "My Employees",
                BackendValue = "Business",
                ImageSource = "admin_group_512_2",
                SelectedImage = "admin_group_512_2_white",
                UnSelectedImage = "admin_group_512_2",
                ChipCornerRadius = new Thickness(15, 15, 15, 15)
            });
        }

        /// <summary>
        /// Loads the account's settings for the owner role, copies them into the view model and
        /// then builds Timezones. Offline, it shows the network alert and loads nothing. A null
        /// result leaves every field as it was. Any exception, including one from an empty auth
        /// list or a null offset list in InitTimezones, is reported to App Center. It then either
        /// closes this modal or opens the contact page, depending on the crash alert's answer, and
        /// the finally block clears IsLoading on every path.
        /// </summary>
        async Task GetAccountSettingsAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    IsLoading = true;
                    long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                    AccountSetting obj = await _accSettingService.GetSettings(accountPID, accountKey, SettingHelper.SessionData.Email, SELLATIXRole.Owner, accountPID);
                    if (obj != null)
                    {
                        UTCOffsets = obj.UTCOffsets;
                        LocalUTCOffsetId = obj.LocalUTCOffset;
                        PunchRoundingId = obj.PunchRounding;
                        _accountMobilePhoneNumber = obj.MobilePhoneNumber;
                        AccountKey = obj.AccountKey;
                        Email = obj.EmailAddress;
                        Password.Value = obj.Password;
                        PayPeriodStartDate = obj.PayPeriodStartDate;
                        PayPeriodType = obj.PayPeriodType;
                        StartDay = obj.PayPeriodStartDayOfWorkWeek;
                        PayPeriodSecondStartDay = obj.PayPeriodSecondStartDay;
                        PayPeriodFirstStartDay = obj.PayPeriodFirstStartDay;
                        PunchRounding = obj.PunchRounding;
                        PayPeriodFirstStartDayOfWorkWeek = obj.PayPeriodFirstStartDayOfWorkWeek;
                        CompanyName = obj.CompanyName;
                        // Without a stored offset, LocalUTCOffset stays null and InitTimezones
                        // keeps the current index.
                        if (obj.LocalUTCOffset != null)
                            LocalUTCOffset = CommonData.GetTimeZoneFromValue(obj.LocalUTCOffset);

                        // Runs after LocalUTCOffset is set, because InitTimezones matches against
                        // it.
                        InitTimezones();
                        IsLoading = false;
                    }
                }
                else
                {
                    IsLoading = false;
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception exp)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exp);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Rebuilds Timezones from UTCOffsets, giving each entry its position as ID and the
        /// offset's list ID as ItemId. For example, the third offset gets ID 2, which becomes the
        /// picker index if its name matches LocalUTCOffset. A null UTCOffsets makes the loop throw,
        /// and the caller catches it.
        /// </summary>
        void InitTimezones()
        {
            Timezones = new ObservableCollection<Timezone>();
            int count = 0;
            foreach (ListItem item in UTCOffsets)
                Timezones.Add(new Timezone { ID = count++, Name = item.DisplayValue, ItemId = item.ID });

            // The names are compared after trimming and lowercasing. When nothing matches,
            // the current index is kept; when more than one matches,
            // SingleOrDefault throws.
            this.TimezoneSelectedIndex = Timezones.SingleOrDefault(t => t.Name?.Trim().ToLower() == LocalUTCOffset?.Trim().ToLower())?.ID ?? this.TimezoneSelectedIndex;
        }

        /// <summary>
        /// Returns true once the settings are sent; false when validation or the save fails.
        /// </summary>
        async Task<bool> SaveSettings()
        {
            try
            {

                // Failing validation returns false without throwing; the callers check it before
                // they create the employee and navigate.
                if (!Validate())
                {

                    // The alert shows a heading line followed by every collected message, one per
                    // line.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."}\n\n{string.Join("\n", _errors)}", "Ok");
                    return false;
                }
                // Copies the chosen chips into EmployeeCount and SignupPurpose before they are
                // sent. A question with no selected chip keeps its earlier value, and the null
                // checks below turn a never-set value into an empty string.
                SetSurveyAnswers();

                if (EmployeeCount.Value == null)
                {
                    EmployeeCount.Value = "";
                }

                if (SignupPurpose.Value == null)
                {
                    SignupPurpose.Value = "";
                }

                // Account and role IDs come from the first auth entry. A non-numeric field makes
                // Convert.ToInt64 throw, which lands in the catch below.
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);

                long employeePID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                long managerPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);

                long additionalAdminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);


                string newEmailAddress = SettingHelper.AccountAuthData[0].UserName;


                // Any pay-period type other than "Monthly" and "Semi-Monthly" replaces StartDay
                // with "PayPeriod"; for example, "Weekly" sends StartDay "PayPeriod" whatever
                // value was loaded.
                if (PayPeriodType != "Monthly" && PayPeriodType != "Semi-Monthly")
                {
                    StartDay = "PayPeriod";
                }

                if (string.IsNullOrWhiteSpace(CompanyName))
                {
                    CompanyName = "";
                }

                // Sends the loaded settings back together with the survey answers. Completing this
                // call without an exception is what makes the method return true.
                AccountSetting obj = await _accSettingService.SaveSettingAsync(accountPID, AccountKey, LocalUTCOffsetId, PayPeriodType,
                    PayPeriodFirstStartDay, PayPeriodSecondStartDay,
                    PayPeriodStartDate, StartDay, PunchRoundingId, "Off", Email,
                    Password.Value, CompanyName, employeePID, managerPID, additionalAdminPID, newEmailAddress,
                    true, false, "", SignupPurpose.Value, EmployeeCount.Value);


                IsLoading = false;
                return true;
            }
            catch (Exception exp)
            {
                // On failure the save button is re-enabled and the user either leaves this modal
                // or is sent to the contact page; false tells the caller to stop.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exp);
                IsSaveEnabled = true;
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
                return false;
            }
        }
        /// <summary>
        /// Saves, creates the owner's employee record if that hasn't been done yet, then opens the
        /// instructions page. Offline, the tap does nothing. IsLoading is set before the save and
        /// cleared in finally on every path.
        /// </summary>
        async Task OnNextClicked()
        {
            if (!App.IsConnected)
            {
                return;
            }

            try
            {
                IsLoading = true;

                // SaveSettings handles its own exceptions, so its result decides whether the
                // employee step and the navigation go ahead.
                if (!await SaveSettings())
                    return;

                // The flag is set only when the record is saved, so a failed attempt is tried
                // again on the next tap; navigation follows either way.
                if (_isEmployeeRoleCreated == false)
                {
                    await AddEmployeeRole();
                }

                App.PushModalPage(new NewAccountInstructionsPage(true, 0));


                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Next Clicked - (On New Account Follow Up Page)");
            }
            catch (Exception exp)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exp);
            }
            finally
            {
                IsLoading = false;
            }

        }
        /// <summary>
        /// Takes the same steps as OnNextClicked and differs only in the analytics event it
        /// records.
        /// </summary>
        async Task OnTryAsEmployeeClicked()
        {
            if (!App.IsConnected)
            {
                return;
            }

            try
            {
                IsLoading = true;

                if (!await SaveSettings())
                    return;

                if (_isEmployeeRoleCreated == false)
                {
                    await AddEmployeeRole();
                }

                App.PushModalPage(new NewAccountInstructionsPage(true, 0));

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Try As Employee Clicked - (On New Account Follow Up Page)");
            }
            catch (Exception exp)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exp);

            }
            finally
            {
                IsLoading = false;
            }

        }
        /// <summary>
        /// Builds an employee record for the signed-in owner from the auth entry and the loaded
        /// settings, then saves it. The names come from splitting the auth user name on spaces: a
        /// value with no spaces becomes the whole first name, and the last name is empty. Returns
        /// false offline, on a failed save or on any exception, which is logged but not shown to
        /// the user.
        /// </summary>
        async Task<bool> AddEmployeeRole()
        {
            if (!App.IsConnected)
            {
                return false;
            }
            try
            {
                Employee newEmployeeCheck = new Employee();
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                long employeePID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                long managerPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                long additionalAdminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                string newEmailAddress = SettingHelper.AccountAuthData[0].UserName;
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                var contactName = SplitContactName(newEmailAddress);

                newEmployeeCheck.EmployeeNumber = "";
                newEmployeeCheck.FirstName = string.IsNullOrWhiteSpace(contactName[0]) ? "" : contactName[0];
                newEmployeeCheck.LastName = string.IsNullOrWhiteSpace(contactName[1]) ? "" : contactName[1];
                newEmployeeCheck.EmailAddress = Email;
                newEmployeeCheck.Password = Password.Value;
                newEmployeeCheck.IsSendEmailInviteChecked = false;
                newEmployeeCheck.IsSendTextInviteChecked = false;
                newEmployeeCheck.EmployeeID = "-1";
                newEmployeeCheck.MobilePhoneNumber = string.IsNullOrWhiteSpace(_accountMobilePhoneNumber) ? "" : _accountMobilePhoneNumber;
                newEmployeeCheck.LocalGMT = LocalUTCOffsetId;
                newEmployeeCheck.DefaultDepartmentID = "0";
                newEmployeeCheck.ManagerID = "0";
                newEmployeeCheck.AllowJobSelection = "Off";
                newEmployeeCheck.EmployeeDepartmentTransfering = "Off";


                bool res = await _employeeService.SaveEmployeeAsync(accountPID, accountKey, newEmployeeCheck, employeePID,
                    managerPID, additionalAdminPID, newEmailAddress, false, false);

                if (res)
                {
                    _isEmployeeRoleCreated = true;
                    // The app settings are refreshed, using the loaded email and password, only
                    // after a successful save.
                    await _authenticationService.RefreshAppSettings(Email, Password.Value);
                }

                return res;
            }
            catch (Exception exp)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exp);
                return false;
            }
        }

        /// <summary>
        /// Splits on single spaces: "one two three" gives first "one" and last "two three", and
        /// "one" gives an empty last name. Consecutive spaces produce empty parts, so "one  two"
        /// gives last " two". A null argument throws.
        /// </summary>
        public static string[] SplitContactName(string contactName)
        {
            //Split the contact name by spaces.
            string[] nameParts = contactName.Split(' ');
            //The first part is the first name, or an empty string if there are no parts.
            string firstName = nameParts.Length == 0 ? "" : nameParts.First();
            //All remaining parts are joined into the last name; a single part gives an empty last name.
            string lastName = nameParts.Length == 1 ? "" : string.Join(" ", nameParts.Skip(1));

            return new string[] { firstName, lastName };
        }
        /// <summary>
        /// Saves, then opens the add-employees page. Unlike Next and Try As Employee, it does not
        /// create the owner's employee record.
        /// </summary>
        async Task GoToInviteEmployeesPage()
        {
            if (!App.IsConnected)
            {
                return;
            }

            try
            {
                IsLoading = true;

                if (!await SaveSettings())
                    return;

                App.PushModalPage(new NewAccountAddEmployeesPage(false));

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Invite Employees clicked - (On New Account Follow Up Page)");
            }
            catch (Exception exp)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exp);

            }
            finally
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Runs every entry's Validate without stopping at the first failure, so messages from all
        /// failing entries are collected, one per entry. The result comes from each entry's IsValid
        /// after the run; with no entries it is true.
        /// </summary>
        public bool Validate()
        {
            _errors.Clear();
            foreach (var entry in _validatableEntries)
            {
                if (!entry.Validate())
                    _errors.Add(entry.Errors.FirstOrDefault());
            }
            return !_validatableEntries.Any(a => !a.IsValid);
        }

        /// <summary>
        /// Reads the first selected chip in each list. Exceptions are logged and swallowed, so a
        /// failure here leaves the answers as they were and the save goes on.
        /// </summary>
        void SetSurveyAnswers()
        {
            try
            {
                SignupSurveyChoice empCountChoice = EmpCountRangeChoices.FirstOrDefault(x => x.IsSelected);
                if (empCountChoice != null)
                {
                    EmployeeCount.Value = empCountChoice.Text;
                }
                SignupSurveyChoice signupPurposeChoice = SignupPurposeChoices.FirstOrDefault(x => x.IsSelected);
                if (signupPurposeChoice != null)
                {
                    SignupPurpose.Value = signupPurposeChoice.BackendValue;
                }
            }
            catch (Exception exp)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exp);
            }
        }

    }

    /// <summary>
    /// Picker item built by InitTimezones: ID is its position in Timezones, ItemId is the source
    /// offset's ID, and Name is its display text.
    /// </summary>
    public class Timezone
    {
        private int _id;
        private string _itemId;
        private string _name;
        public int ID { get => _id; set => _id = value; }
        public string ItemId { get => _itemId; set => _itemId = value; }
        public string Name { get => _name; set => _name = value; }
    }
}
